/*
 * Animates a number shown on a UILabel or a UISlider on the same object, tinting and scaling the
 * widget along the way. Assigning TargetValue starts a tween from wherever the value is now.
 * Assigning CurrentValue jumps straight there and stops any tween. Once TransitionTime has passed,
 * Update snaps to the target and restores the original color and scale.
 */
using UnityEngine;

public class UIValueEffect : MonoBehaviour
{
	public AnimationCurve ValueOverTime;
	public AnimationCurve ScaleOverTime;
	public AnimationCurve ColorOverTime;

	public Color IncreaseColor = Color.green;
	public Color DecreaseColor = Color.red;
	public float TransitionTime = 1f;
	public string format = "N0";

    public float CurrentValue {
        get { return currentValue; }
        set { ResetValue(value); }
    }

    public float TargetValue {
        get { return targetValue; }
        set { SetValue(value); }
    }

    private float startValue;
    private float currentValue;
    private float valueDelta;
    private float targetValue;

	private bool inTransition;
	private float startTime;

	private Vector3 originalScale;
	private Color originalColor;

	private UILabel label;
	private UISlider slider;
	public float SliderMax = 1f;

	// Use this for initialization
	void Awake ()
	{
		label = GetComponent<UILabel>();
		slider = GetComponent<UISlider>();

		if(label != null)
		{
			originalColor = label.color;
		}
		else
		{
			// Without a label, a UISlider is expected here, and its foreground widget's color is
			// the one tinted.
			originalColor = slider.foreground.GetComponent<UIWidget>().color;
		}

		originalScale = this.transform.localScale;
	}

	private void SetValue(float value)
	{
		// Starting from currentValue lets a new target cut into a running tween: if a tween from 0
		// to 100 is at 40 when 60 is set, the new tween runs from 40 with valueDelta 20.
		startValue = currentValue;
		targetValue = value;

        // Real time is used, so the tween runs at the same speed whatever Time.timeScale is.
        startTime = Time.realtimeSinceStartup;
		valueDelta = targetValue - startValue;
		inTransition = true;
	}

	private void ResetValue(float value)
	{
		startValue = value;
		targetValue = value;
		currentValue = value;
		inTransition = false;
		UpdateValue();
	}

    void Update()
    {
		if(!inTransition) return;

        float elapsed = Time.realtimeSinceStartup - startTime;
		// progress is normalized time from 0 to 1; e.g. 0.5 s into a 1 s transition gives 0.5.
		float progress = elapsed / TransitionTime;
		
		// current value
		currentValue = startValue + ValueOverTime.Evaluate(progress) * valueDelta;

		// color
		float colorBlend = ColorOverTime.Evaluate(progress);
		// Blends from the original color toward the increase or decrease color by the curve value
		// colorBlend.
		Color orig = originalColor * (1 - colorBlend);
		// A positive delta picks IncreaseColor; a zero or negative delta picks DecreaseColor.
		Color tween = ((valueDelta > 0)?IncreaseColor:DecreaseColor) * colorBlend;
		SetWidgetColor(orig + tween);

		// scale
		this.transform.localScale = originalScale * ScaleOverTime.Evaluate(progress);

		// end tween
		if(elapsed > TransitionTime)
		{
			inTransition = false;
			currentValue = targetValue;
			this.transform.localScale = originalScale;
			SetWidgetColor(originalColor);
		}

		UpdateValue();
    }

	private void SetWidgetColor(Color color)
	{
		if(label != null)
		{
			label.color = color;
		}
		else
		{
			slider.foreground.GetComponent<UIWidget>().color = color;
		}
	}

	private void UpdateValue()
	{
		if(label != null)
		{
			label.text = currentValue.ToString(format);
		}

		if(slider != null)
		{
			// The slider shows the value as a fraction of SliderMax; e.g. 30 with SliderMax 100
			// gives 0.3.
			slider.sliderValue = currentValue/SliderMax;
		}
	}
}
