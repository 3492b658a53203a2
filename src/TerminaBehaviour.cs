/*
 * Runs the visual and sound coroutines for a unit that charges, jumps out of sight and lands, and
 * becomes fatigued. One AudioSource, added in Start with Unit defaults, plays every sound, so each
 * new clip replaces the one playing. The charging and fatigued flags turn repeated start or stop
 * calls into no-ops. Most steps wait for IdleNormal before changing animation.
 */
using System.Collections;
using UnityEngine;

public sealed class TerminaBehaviour : MonoBehaviour
{
	public AudioClip chargingSFX;
	public AudioClip jumpingSFX;
	public AudioClip landingSFX;
	public ParticleSystem chargingEffectPrefab;
	public ParticleSystem jumpEffectPrefab;
	public GameObject shadowEffectPrefab;
	public Transform chargingAnchor;
	private AudioSource audioSource;
	private ParticleSystem chargingEffect;
	private GameObject shadowEffect;
	private bool charging = false;
	private bool fatigued = false;
	/// <summary>
	/// Static, so the rotation saved by any instance is the one every instance restores.
	/// </summary>
	private static Quaternion previousRotation;

	void Start ()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Unit);
	}

	private IEnumerator StartCharging ()
	{
		if (!charging)
		{
			charging = true;

			while (!animation.IsPlaying("IdleNormal")) yield return null;
			
			audioSource.clip = chargingSFX;
			audioSource.loop = true;
			audioSource.Play ();
			
			// The effect spawns at the anchor and is parented to it so it follows the anchor's
			// movement.
			chargingEffect = (ParticleSystem)Instantiate(chargingEffectPrefab, chargingAnchor.transform.position, Quaternion.identity);
			chargingEffect.transform.parent = chargingAnchor;
			animation.Play("AttackChargeIn");
			animation.PlayQueued("AttackChargeLoop");
			while (!animation.IsPlaying("AttackChargeLoop")) yield return null;
		}
	}
	
	private IEnumerator StopCharging ()
	{
		if (charging)
		{
			charging = false;
			chargingEffect.Stop(true);
			Destroy(chargingEffect.gameObject, 2);
			chargingEffect = null;
			animation.Play("AttackChargeOut");
			animation.PlayQueued("IdleNormal");
			audioSource.Stop ();
			// Looping is cleared so later one-shot clips on the shared source play only once.
			audioSource.loop = false;
		}
		// Not an iterator: the whole body runs as soon as the method is called, and no enumerator
		// is returned.
		return null;
	}

	private IEnumerator ShowShadowEffect ()
	{
		var pos = transform.position;
		pos.y += 0.1f;
		shadowEffect = (GameObject)Instantiate(shadowEffectPrefab, pos, Quaternion.identity);
		yield return null;
	}
	
	private IEnumerator HideShadowEffect ()
	{
		Destroy(shadowEffect);
		shadowEffect = null;
		yield return null;
	}
	
	private IEnumerator JumpUp ()
	{
		// AlwaysAnimate is set for the jump and restored to BasedOnRenderers in JumpLand, so
		// animation keeps running while the object is hidden.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
		while (!animation.IsPlaying("IdleNormal")) yield return null;
		animation.Play("JumpUp");
		audioSource.clip = jumpingSFX;
		audioSource.Play();
		yield return new WaitForSeconds(0.5f);
		
		var pos = transform.position;
		pos.y += 0.1f;

		Instantiate(jumpEffectPrefab, pos, Quaternion.identity);
		while (animation.isPlaying) yield return null;
		// Hides the unit only once no clip at all is playing, not just JumpUp.
		gameObject.SetVisible(false);
		yield return new WaitForSeconds(0.5f);
	}
	
	private IEnumerator JumpLand ()
	{
		yield return new WaitForSeconds(0.5f);
		gameObject.SetVisible(true);
		animation.Play("JumpLand");
		animation.PlayQueued("IdleNormal");
		yield return new WaitForSeconds(0.1f);
		
		Instantiate(jumpEffectPrefab, transform.position, Quaternion.identity);
		audioSource.clip = landingSFX;
		audioSource.Play();
		while (!animation.IsPlaying("IdleNormal")) yield return null;
		animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	private IEnumerator StartFatigued ()
	{
		if (!fatigued)
		{
			fatigued = true;
			
			// The same OnStun message is sent on start and on stop. Only the fatigued flag tells
			// the two apart here.
			SendMessage("OnStun");
			yield return null;
		}
	}
	
	private IEnumerator StopFatigued ()
	{
		if (fatigued)
		{
			fatigued = false;
			
			SendMessage("OnStun");
			yield return null;
		}
	}

	private IEnumerator OnDamage ()
	{
		if (charging)
		{
			while (!animation.IsPlaying("IdleNormal")) yield return null;
			
			animation.Play("AttackChargeIn");
			animation.PlayQueued("AttackChargeLoop");
		}
	}
	
	private IEnumerator JumpLandSound(string waitTime)
	{
		float delaySeconds;
		
		// A value that does not parse as a float plays no sound. For example, "0.4" waits 0.4
		// seconds before playing landingSFX.
		if (float.TryParse(waitTime, out delaySeconds))
		{
			yield return new WaitForSeconds(delaySeconds);
			
			audioSource.clip = landingSFX;
			audioSource.Play();
		}
	}
	
	private void SaveRotation()
	{
		previousRotation = this.transform.rotation;
	}
	
	private void LoadRotation()
	{
		this.transform.rotation = previousRotation;
	}
}
