// Stand-in for NGUI 2.x (Tasharen Entertainment's UI kit): UITweener and its TweenAlpha and
// TweenColor. Linear, played once, on real time (so they also run while Time.timeScale is 0).
using UnityEngine;

/// <summary>
/// Base of NGUI's tweens: moves its factor from 0 to 1 over duration seconds, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float mFactor;
	float mLast;
	UIWidget mWidget;

	void OnEnable() { mLast = Time.realtimeSinceStartup; }

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		mFactor = duration > 0f ? mFactor + (now - mLast) / duration : 1f;
		mLast = now;
		if (mFactor < 1f) { Sample(mFactor); return; }
		mFactor = 1f;
		Sample(1f);
		enabled = false;
	}

	protected abstract void Sample(float factor);

	/// <summary>
	/// Starts (or restarts) the object's tween of type T; a duration of 0 or less applies the end
	/// value at once.
	/// </summary>
	static protected T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.mLast = Time.realtimeSinceStartup;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	protected void Finish(float duration)
	{
		if (duration > 0f) return;
		Sample(1f);
		enabled = false;
	}

	/// <summary>The widget on the object, else the first one under it.</summary>
	protected UIWidget Widget()
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
		return mWidget;
	}
}

/// <summary>
/// Fades the alpha of the object's panel or widget.
/// </summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>The alpha of the panel on the object, else of its widget.</summary>
	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) return p.alpha;
			return Widget() != null ? Widget().alpha : 0f;
		}
		set
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) p.alpha = value;
			else if (Widget() != null) Widget().alpha = value;
		}
	}

	protected override void Sample(float factor) { alpha = Mathf.Lerp(from, to, factor); }

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.Finish(duration);
		return comp;
	}
}

/// <summary>
/// Tints the object's widget (its own or the first one under it).
/// </summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get { return Widget() != null ? Widget().color : Color.black; }
		set { if (Widget() != null) Widget().color = value; }
	}

	protected override void Sample(float f)
	{
		color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f,
			from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}

	static public TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.Finish(duration);
		return comp;
	}
}
