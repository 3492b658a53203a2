using UnityEngine;

public class AutoDestroyDecal : MonoBehaviour
{
	public float delay;
	public float fuzz;
	public float fadeOutTime;
	public Light light;

	private float initLightIntensity;
	private float wait;  // current amount of time to wait before fading out
	private float timer; // current amount of time since fully visual

	void Start()
	{
		if (light != null)
		{
			initLightIntensity = light.intensity;
		}

        // fuzz may not exceed delay, so the wait range never starts below zero.
        if (delay < 0 || fuzz < 0 || fuzz > delay)
        {
            Debug.LogWarning(string.Format("Invalid variables, must be > 0: delay={0}, fuzz={1}", delay, fuzz));
            // Removes only this component; the decal itself is left in place.
            Destroy(this);
            return;
        }

        if (fadeOutTime < 0)
        {
            Debug.LogWarning("Fade Out Time must be > 0: " + fadeOutTime);
            Destroy(this);
            return;
        }

		// select the time to wait within the specified amount of fuzz time
		wait = Random.Range(delay - fuzz, delay + fuzz);

		// check for presense of Tweenable shader
		if (renderer != null && renderer.material.HasProperty("_Color"))
		{
			// The fade starts after wait, so alpha reaches zero exactly when the object is
			// destroyed.
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 0f, "time", fadeOutTime, "delay", wait, "easetype", iTween.EaseType.linear));
		}

		// E.g. delay=2, fuzz=0.5, fadeOutTime=1: wait falls in 1.5..2.5, so destruction comes
		// 2.5..3.5 s after Start.
		Destroy(gameObject, wait + fadeOutTime);
	}

	void Update()
	{
		if (light != null)
		{
			timer += Time.deltaTime;
			if (timer > wait)
			{
				// Light dims over the same window as the alpha fade. Lerp clamps, so intensity
				// stays at zero past the end.
				light.intensity = Mathf.Lerp(initLightIntensity, 0, (timer - wait) / fadeOutTime);
			}
		}
	}

}
