using UnityEngine;

/// <summary>
/// Shows a weapon trail while the playWith animation plays, after waiting delay seconds, and fades
/// it out when the clip stops.
/// </summary>
public class TrailAttackAddOn : MonoBehaviour
{
	public WeaponTrail weaponTrail;
	public AnimationClip playWith;
	
	public float delay = 0;
	public float duration;
	public float fadeIn;
	public float fadeOut;
	
	public float trailWidth;
	
	private bool playing = false;
	private float wait = 0;
	private float delayTimer = 0;
	private float frameStep = 0.33f;
	private float animationIncrement = 0.003f;
	
	void Start ()
	{
		if (weaponTrail != null)
			weaponTrail.height = trailWidth;
	}
	
	void LateUpdate()
	{
		// The step is capped at 0.066 s so a long frame does not add a huge run of trail points.
		frameStep = Mathf.Clamp(Time.deltaTime * Time.timeScale, 0, 0.066f);
		
		//Check if playWith animation is starting
		if (this.animation.IsPlaying(playWith.name) && !playing)
		{
			if (delayTimer >= delay)
			{
				delayTimer = 0;
				playing = true;
				weaponTrail.StartTrail(duration, fadeIn);
			}
			else
			{
				delayTimer += Time.deltaTime;
			}
		}
		
		//Check if playWith animation has stopped
		if (!this.animation.IsPlaying(playWith.name) && playing)
		{
			weaponTrail.FadeOut(fadeOut);
			playing = false;
		}
		
		//Skip if dt is 0
		if (playing && frameStep > 0)
		{ 
			//Itterate trail through interjected points
			while (wait < frameStep)
			{
				wait += animationIncrement;
				
				//If WeaponTrail is still going, itterate to give point location data
				if (weaponTrail.time > 0)
					weaponTrail.Itterate(Time.time - frameStep + wait);
			}
			
			//Reset wait timer
			wait -= frameStep;
			
			//While weapon trail still has an emitter, update it
			if (weaponTrail.time > 0)
				weaponTrail.UpdateTrail(Time.time, frameStep);
			else
				weaponTrail.ClearTrail();
		}
	}
}
