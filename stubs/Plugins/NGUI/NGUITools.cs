// Stand-in for NGUI 2.x (Tasharen Entertainment's UI kit): NGUITools and BetterList<T>, with the
// members the game calls, written from its callers.
using UnityEngine;

/// <summary>
/// NGUI's helper functions.
/// </summary>
static public class NGUITools
{
	static float mVolume = 1f;
	static bool mLoaded;

	/// <summary>
	/// Global volume for NGUI's sounds, kept in PlayerPrefs under "Sound" as NGUI does.
	/// </summary>
	static public float soundVolume
	{
		get
		{
			if (!mLoaded) { mLoaded = true; mVolume = PlayerPrefs.GetFloat("Sound", 1f); }
			return mVolume;
		}
		set
		{
			if (mLoaded && mVolume == value) return;
			mLoaded = true;
			mVolume = value;
			PlayerPrefs.SetFloat("Sound", value);
		}
	}

	/// <summary>
	/// Instantiates the prefab under the parent, with the parent's layer and a reset local transform.
	/// </summary>
	static public GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Destroys the object; a GameObject is unparented first, so its old parent no longer lists it.
	/// </summary>
	static public void Destroy(Object obj)
	{
		if (obj == null) return;
		if (Application.isPlaying)
		{
			GameObject go = obj as GameObject;
			if (go != null) go.transform.parent = null;
			Object.Destroy(obj);
		}
		else Object.DestroyImmediate(obj);
	}

	/// <summary>
	/// Deactivation switches off only the object. Activation switches on the object and, when none
	/// of its children is active (the Unity 3.5 way of deactivating a whole tree), all of them, recursively.
	/// </summary>
	static public void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}
}

/// <summary>
/// NGUI's growable list: buffer holds the items, size how many are used.
/// </summary>
public class BetterList<T>
{
	public T[] buffer = new T[8];
	public int size = 0;

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
		buffer[size++] = item;
	}
}
