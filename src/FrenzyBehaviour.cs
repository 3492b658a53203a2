/*
 * Shows a charging pose, looping sound and particle effect for a unit. The charging flag guards
 * StartCharging and StopCharging, so repeated calls do nothing. StartCharging plays AttackNormal
 * at half speed and pauses it. StopCharging plays it backwards into IdleNormal. OnDamage replays
 * the windup while charging.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public sealed class FrenzyBehaviour : MonoBehaviour
{
	public AudioClip	chargingSFX;
	public ParticleSystem chargingPrefab;
	public Transform chargingAnchor;
	private AudioSource audioSource;
	private ParticleSystem effect;
	private bool charging = false;

	void Awake ()
	{
		// Adds its own looping source with Game defaults: minimum distance 6 and no doppler.
		audioSource = gameObject.AddComponent<AudioSource>();		
		audioSource.clip = chargingSFX;
		audioSource.loop = true;
		AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
		
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	private IEnumerator StartCharging ()
	{
		if (!charging)
		{
			charging = true;
			
			effect = ((ParticleSystem)Instantiate(chargingPrefab));
			effect.transform.position = chargingAnchor.position;
			effect.transform.parent = chargingAnchor;
			audioSource.Play ();
			
			var state = animation["AttackNormal"];
			state.speed = 0.5f;
			animation.Play("AttackNormal");
			yield return new WaitForSeconds(1f);
			// Disabling the state after one second pauses its time, so the pose stays partway
			// through the windup.
			state.enabled = false;
		}
	}
	
	private IEnumerator StopCharging ()
	{
		if (charging)
		{
			charging = false;
			
			effect.Stop(true);
			Destroy(effect.gameObject, 2);
			effect = null;
			audioSource.Stop ();
			
			var state = animation["AttackNormal"];
			// Speed -1 with the state re-enabled plays the clip backwards from its paused time.
			// Speed goes back to 1 only after IdleNormal starts.
			state.speed = -1;
			state.enabled = true;
			animation.Play("AttackNormal");
			animation.PlayQueued("IdleNormal");
			while (!animation.IsPlaying("IdleNormal")) yield return null;
			state.speed = 1;
		}
	}

	private IEnumerator OnDamage ()
	{
		if (charging)
		{
			while (!animation.IsPlaying("IdleNormal")) yield return null;
			
			var state = animation["AttackNormal"];
			state.enabled = true;
			// Restarts from time 0 at normal speed, then pauses again after half a second.
			state.time = 0;
			state.speed = 1;
			animation.Play("AttackNormal");
			yield return new WaitForSeconds(0.5f);
			state.enabled = false;
		}
	}

	void OnDeath ()
	{
		StartCoroutine(StopCharging());
	}
}
