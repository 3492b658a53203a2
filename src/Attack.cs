using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Attack : MonoBehaviour
{
	public string attackName;
	public string animationName;
	public float animationSpeed = 1.0f;
	public AudioClip soundEffect;
	public float soundDelay;
	public GameObject bulletPrefab;
	public ParticleSystem muzzleFlash;

	public Vector3 bulletOffset;

	protected List<Target> targets;
	protected AudioSource audioSource;

	/// <summary>
	/// Subclasses supply the attack as a coroutine; targets is filled only by Setup and stays null
	/// until Setup is called.
	/// </summary>
	public abstract IEnumerator Run();

	protected virtual void Awake()
	{
		if (!string.IsNullOrEmpty(animationName) && animation != null)
		{
			// Multiplies the state's current speed, so a factor of 2 on a state already at 1.5
			// gives 3.
			animation[animationName].speed *= animationSpeed;
		}

		// Each Attack component adds its own AudioSource, so several attacks on one object do not
		// share a source.
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.clip = soundEffect;
		AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);

		if (soundEffect == null)
		{
			Debug.LogWarning("Attack script on " + gameObject.name + " does not have an attack sound effect set");
		}
	}

	public void Setup(GameObject targetObj)
	{
		Setup(new List<GameObject>() { targetObj });
	}

	public void Setup(List<GameObject> targetObjs)
	{
		// Each call builds a new list, so a later Setup discards earlier targets instead of adding
		// to them.
		targets = new List<Target>();
		foreach (GameObject targetObj in targetObjs)
		{
			Target target = targetObj.GetComponent<Target>();
			if (target == null)
			{
				Debug.LogWarning("Target unit does not have a <Target> component, adding one to " + targetObj.name);
				// Objects without a Target get one added, so no entry in targets is null.
				target = targetObj.AddComponent<Target>();
			}
			targets.Add(target);
		}
	}
}
