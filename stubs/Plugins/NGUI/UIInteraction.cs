// Stand-in for NGUI 2.x (Tasharen Entertainment's UI kit): the interaction scripts (UIButton,
// UIImageButton, UIButtonMessage, UICheckbox, UISlider, UIPopupList, UIGrid, UIDraggablePanel,
// UIDragPanelContents, UIAnchor). Clicks arrive as NGUI's OnClick message (see UICamera.Notify).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A button. isEnabled switches its collider (when it has one), so a disabled button takes no clicks.
/// </summary>
public class UIButton : MonoBehaviour
{
	bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set { mEnabled = value; if (collider != null) collider.enabled = value; }
	}
}

/// <summary>
/// A button that shows its normal sprite on the target while enabled (its hover and pressed sprites
/// are kept: no pointer hovers or presses here).
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	bool mEnabled = true;

	public bool isEnabled
	{
		get { return mEnabled; }
		set
		{
			mEnabled = value;
			if (collider != null) collider.enabled = value;
			UpdateImage();
		}
	}

	void OnEnable() { UpdateImage(); }

	void UpdateImage()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		if (mEnabled && target != null && !string.IsNullOrEmpty(normalSprite)) target.spriteName = normalSprite;
	}
}

/// <summary>
/// On click, sends functionName (with the button as argument) to target, or to its own object.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A checkbox: Start applies startsChecked (set before Start, isChecked sets startsChecked too);
/// a click toggles it.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (!mStarted) startsChecked = value; mChecked = value; }
	}

	void Start()
	{
		mChecked = startsChecked;
		mStarted = true;
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }
}

/// <summary>
/// A slider: sliderValue (0..1) and the foreground widget that shows it (nothing is drawn).
/// </summary>
public class UISlider : MonoBehaviour
{
	public Transform foreground;
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

/// <summary>
/// A drop-down list (the game only keeps a reference to one).
/// </summary>
public class UIPopupList : MonoBehaviour
{
}

/// <summary>
/// Lays out its active children in name order on a grid of cellWidth x cellHeight cells, left to
/// right and then downwards, maxPerLine to a row (0 = one row).
/// </summary>
[ExecuteInEditMode]
public class UIGrid : MonoBehaviour
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	bool mStarted;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>
	/// Before Start this only asks for a layout in the next Update, as NGUI does.
	/// </summary>
	public void Reposition()
	{
		if (!mStarted) { repositionNow = true; return; }
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		int x = 0, y = 0;
		foreach (Transform t in list.OrderBy(c => c.name, System.StringComparer.Ordinal))
		{
			t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>
/// A panel whose contents can be dragged; ResetPosition scrolls back to where it started.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mStart;
	bool mStarted;

	void Start() { mStarted = true; mStart = transform.localPosition; }

	public void ResetPosition() { if (mStarted) transform.localPosition = mStart; }
}

/// <summary>
/// Forwards drags on its object to draggablePanel.
/// </summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>
/// Keeps its object at a side of the screen (no layout is done: nothing is drawn).
/// </summary>
public class UIAnchor : MonoBehaviour
{
}
