/*
 * Plays a unit's visual and sound reactions. StartEffects and OnDeath start and stop the listed
 * particle systems. Enrage turns the unit, then plays a delayed roar and the rage animation. The
 * bull-rush pair attach a particle effect at the anchor and later remove it. Enrage and
 * StopBullRush end only once the queued IdleNormal clip is playing, so a caller yielding on them
 * resumes after the reaction.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public sealed class FrankieBehaviour : MonoBehaviour
{
	public Transform bullRushAnchor;
	public ParticleSystem bullRushEffectPrefab;
	public List<ParticleSystem> playOnAwakeEffects;
	private UnitEntity unitEnt;
	private ParticleSystem bullRushEffect;
	
	public AudioClip enrageSound;
	public float enrageSoundDelay;

	void Awake ()
	{
		// Keeps animating even when no renderer is visible, so queued clips still advance
		// off-screen.
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}
	
	void Start ()
	{
		unitEnt = GetComponent<UnitEntity>();
	}

	void StartEffects ()
	{
		foreach (var e in playOnAwakeEffects)
		{
			if (e != null)
				e.Play(true);
		}
	}

	void OnDeath ()
	{
		foreach (var e in playOnAwakeEffects)
		{
			if (e != null)
				e.Stop(true);
		}
	}

	private IEnumerator Enrage (Vector3 turnTo)
	{
		yield return StartCoroutine(new TurnAction(unitEnt, turnTo, false));
		var audioSource = GetComponent<AudioSource>();
		audioSource.clip = enrageSound;
		audioSource.PlayDelayed(enrageSoundDelay);
		animation.Play("ReactionRage");
		animation.PlayQueued("IdleNormal");
		while (!animation.IsPlaying("IdleNormal")) 
			yield return null;
	}

	private IEnumerator StartBullRush (Vector3 turnTo)
	{
		yield return StartCoroutine(Enrage(turnTo));
		
		if (bullRushEffectPrefab)
		{
			bullRushEffect = (ParticleSystem) Instantiate(bullRushEffectPrefab, bullRushAnchor.position, Quaternion.identity);
			bullRushEffect.transform.parent = bullRushAnchor;
		}
	}
	
	private IEnumerator StopBullRush (bool brokeStealth)
	{
		if (bullRushEffect)
		{
			bullRushEffect.Stop(true);
			// The stopped effect is destroyed one second later so its particles can fade. The
			// field is cleared so a second StopBullRush skips this block.
			Destroy(bullRushEffect.gameObject, 1);
			bullRushEffect = null;
		}
		
		EventManager.Instance.SendEvent(new ScreenShakeEvent(new Vector3(0.5f, 0.5f, 0.5f), 1, 0, 0, false));
		
		if (!brokeStealth)
		{
			animation.Play("ReactionMinor");
			animation.PlayQueued("IdleNormal");
			while (!animation.IsPlaying("IdleNormal")) yield return null;
		}
	}
}
