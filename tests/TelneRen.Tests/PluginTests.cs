using UnityEngine;
using Xunit;

/// <summary>The NGUI stand-in's behaviour that screens rest on.</summary>
public class PluginTests
{
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	[Fact]
	public void SetActiveActivatesAWholeInactiveTreeButDeactivatesOnlyTheRoot()
	{
		EngineHost.Reset();
		var root = new GameObject("root");
		var a = Child(root, "a", false);
		var a1 = Child(a, "a1", false);
		root.SetActive(false);
		NGUITools.SetActive(root, true);
		Assert.True(a.activeSelf && a1.activeSelf);

		NGUITools.SetActive(root, false);
		Assert.False(root.activeSelf);
		Assert.True(a.activeSelf);

		// A child left active means the tree uses nested active state: other children stay off.
		var b = Child(root, "b", false);
		NGUITools.SetActive(root, true);
		Assert.True(root.activeSelf);
		Assert.False(b.activeSelf);
	}

	[Fact]
	public void GridLaysOutActiveChildrenInNameOrder()
	{
		EngineHost.Reset();
		var go = new GameObject("grid");
		var grid = go.AddComponent<UIGrid>();
		grid.cellWidth = 10; grid.cellHeight = 20; grid.maxPerLine = 2;
		var c = Child(go, "c"); var a = Child(go, "a"); var hidden = Child(go, "0", false); var b = Child(go, "b");
		hidden.transform.localPosition = new Vector3(5, 5, 0);
		grid.Reposition(); // before Start: deferred
		EngineHost.Frame();
		Assert.Equal(new Vector3(0, 0, 0), a.transform.localPosition);
		Assert.Equal(new Vector3(10, 0, 0), b.transform.localPosition);
		Assert.Equal(new Vector3(0, -20, 0), c.transform.localPosition);
		Assert.Equal(new Vector3(5, 5, 0), hidden.transform.localPosition);

		var d = Child(go, "aa");
		grid.repositionNow = true;
		EngineHost.Frame();
		Assert.Equal(new Vector3(10, 0, 0), d.transform.localPosition);
		Assert.Equal(new Vector3(10, -20, 0), c.transform.localPosition);
	}
}
