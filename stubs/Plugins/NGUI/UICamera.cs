// Stand-in for NGUI 2.x (Tasharen Entertainment's UI kit): UICamera, the event camera. No screen
// raycasts are made: the host names the object and calls Notify, e.g. Notify(go, "OnClick", null).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a camera as one that draws and delivers events to NGUI widgets.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();

	/// <summary>The object under the mouse (set by an OnHover(true) notification).</summary>
	static public GameObject hoveredObject;

	/// <summary>The camera of the first live UICamera.</summary>
	static public Camera mainCamera
	{
		get
		{
			foreach (UICamera uc in mList) if (uc != null && uc.camera != null) return uc.camera;
			return null;
		}
	}

	void Awake() { mList.Add(this); }

	void OnDestroy() { mList.Remove(this); }

	/// <summary>
	/// The UICamera whose camera draws the given layer, or null.
	/// </summary>
	static public UICamera FindCameraForLayer(int layer)
	{
		foreach (UICamera uc in mList)
			if (uc != null && uc.camera != null && (uc.camera.cullingMask & (1 << layer)) != 0) return uc;
		return null;
	}

	/// <summary>
	/// Sends an NGUI event (OnClick, OnHover, OnPress...) to the object. As NGUI's raycast misses a
	/// disabled button's collider, a click, press or hover on a disabled UIButton/UIImageButton is
	/// not delivered.
	/// </summary>
	static public void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		if (funcName == "OnClick" || funcName == "OnPress" || funcName == "OnHover")
		{
			UIButton b = go.GetComponent<UIButton>();
			UIImageButton ib = go.GetComponent<UIImageButton>();
			if ((b != null && !b.isEnabled) || (ib != null && !ib.isEnabled)) return;
		}
		if (funcName == "OnHover") hoveredObject = (obj is bool && (bool)obj) ? go : null;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
