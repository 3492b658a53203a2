using System.Collections;
using UnityEngine;
using Xunit;

/// <summary>The plug-in stand-ins' behaviour that screens and effects rest on (NGUI, iTween).</summary>
[Collection("Engine")]
public class PluginTests
{
	public class Receiver : MonoBehaviour
	{
		public ArrayList got = new ArrayList();
		void Done(object arg) { got.Add(arg); }
	}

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

		var added = NGUITools.AddChild(b, a);
		Assert.Same(b.transform, added.transform.parent);
		Assert.Equal(Vector3.zero, added.transform.localPosition);
		Assert.Equal(b.layer, added.layer);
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

	[Fact]
	public void TweensReachTheirEndValueAfterTheirDuration()
	{
		EngineHost.Reset();
		var go = new GameObject("label");
		var label = go.AddComponent<UILabel>();
		TweenAlpha.Begin(go, 0.5f, 0f);
		EngineHost.Frames(5);
		Assert.InRange(label.alpha, 0.1f, 0.9f);
		EngineHost.Frames(12);
		Assert.Equal(0f, label.alpha);
		TweenColor.Begin(go, 0f, Color.red);
		Assert.Equal(Color.red, label.color);
	}

	[Fact]
	public void CheckboxClickTogglesUnlessDisabled()
	{
		EngineHost.Reset();
		var go = new GameObject("box");
		var box = go.AddComponent<UICheckbox>();
		box.startsChecked = false;
		EngineHost.Frame();
		Assert.False(box.isChecked);
		UICamera.Notify(go, "OnClick", null);
		Assert.True(box.isChecked);

		var button = go.AddComponent<UIButton>();
		button.isEnabled = false;
		UICamera.Notify(go, "OnClick", null);
		Assert.True(box.isChecked);
	}

	[Fact]
	public void ITweenMoveToArrivesThenCallsOnComplete()
	{
		EngineHost.Reset();
		var go = new GameObject("mover");
		var rec = go.AddComponent<Receiver>();
		iTween.MoveTo(go, iTween.Hash("position", new Vector3(0, 100, 0), "islocal", true, "time", 0.5f,
			"easetype", iTween.EaseType.easeOutSine, "oncomplete", "Done", "oncompleteparams", 7));
		EngineHost.Frames(5);
		Assert.InRange(go.transform.localPosition.y, 1f, 99f);
		Assert.Empty(rec.got);
		EngineHost.Frames(12);
		Assert.Equal(new Vector3(0, 100, 0), go.transform.localPosition);
		Assert.Equal(new object[] { 7 }, rec.got.ToArray());
		Assert.Null(go.GetComponent<iTween>());
	}
}
