/*
 * Animates a floating text label over its lifetime. Vertical speed, scale and alpha follow curves
 * sampled at the fraction of the lifetime elapsed, the label faces the main camera, and it
 * destroys itself once the lifetime has passed.
 */
using UnityEngine;

public class TextFloatup : MonoBehaviour {

	public string TextPrefix;
	public string TextPostfix;
	public float TextLifetime;
	public AnimationCurve YVelocityOverTime;
	public AnimationCurve ScaleOverTime;
	public AnimationCurve AlphaOverTime;

	private float startTime;
	private TextMesh textMesh;
	
	public bool FadeAlphaOnMobile = true;

	string text;
	public string Text
	{
		get { return text; }
		set
		{
			// Fetches the TextMesh on first use, so the setter works even before Awake has cached
			// it.
			if (textMesh == null)
				textMesh = GetComponent<TextMesh>();
			
			textMesh.text = TextPrefix + value + TextPostfix;
			text = value;
		}
	}
		
	void Awake()
	{
		if (textMesh == null)
			textMesh = GetComponent<TextMesh>();
	}
	
	void Start()
	{
		startTime = Time.time;
	}
	
	void Update()
	{
		float age = Time.time - startTime;
		// For example, TextLifetime 2 and age 0.5 give 0.25; on the frame the label is destroyed,
		// the curves are sampled above 1.
		float lifePercent = age / TextLifetime;
		float yVelocity = YVelocityOverTime.Evaluate(lifePercent);
		float alpha = 1;
		
		alpha = AlphaOverTime.Evaluate(lifePercent);
		float scale = ScaleOverTime.Evaluate(lifePercent);
		
		// The curve gives a velocity, so it is scaled by deltaTime to get this frame's movement.
		transform.Translate(0, yVelocity * Time.deltaTime, 0);
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, alpha);
		transform.localScale = Vector3.one * scale;
		
		if (age > TextLifetime)
			Destroy(gameObject);
	}
	
	/// <summary>
	/// Rotation is set after Update, so the label copies the camera's orientation every frame.
	/// </summary>
	void LateUpdate()
	{
		if (Camera.main != null)
			transform.rotation = Camera.main.transform.rotation; 
	}
}
