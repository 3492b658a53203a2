/*
 * Makes an object look unstable with two endless coroutines started in Start. One repeatedly waits
 * a random time, shakes the rotation by a random amount, and snaps back to the rotation captured
 * at Start. The other grows and shrinks the scale by breatheAmount in a fixed rhythm after a
 * random initial delay.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class UnstableEffect : MonoBehaviour
{
	public Vector3 shakeAmount;
	public float shakeInterval;
	public float shakeDuration;
	
	public Vector3 breatheAmount;
	public float breatheInterval;

	private Quaternion originalRotation;

	private void Start()
	{
		originalRotation = transform.rotation;
		StartCoroutine(ShakeEffect());
		StartCoroutine(BreatheEffect());
	}

	private IEnumerator ShakeEffect()
	{
		while (true)
		{
			// Each random value lies between half and double its setting; shakeInterval 2 gives a
			// wait of 1 to 4 seconds.
			float wait = UnityEngine.Random.Range(shakeInterval / 2f, shakeInterval * 2f);
			yield return new WaitForSeconds(wait);

			float duration = UnityEngine.Random.Range(shakeDuration / 2f, shakeDuration * 2f);
			float x = UnityEngine.Random.Range(shakeAmount.x / 2f, shakeAmount.x * 2f);
			float y = UnityEngine.Random.Range(shakeAmount.y / 2f, shakeAmount.y * 2f);
			float z = UnityEngine.Random.Range(shakeAmount.z / 2f, shakeAmount.z * 2f);
			Vector3 amount = new Vector3(x, y, z);

			iTween.ShakeRotation(gameObject,
				iTween.Hash("amount", amount,
					"islocal", true,
					"time", duration));

			// After a third of the shake the rotation is reset to originalRotation, then the loop
			// waits the remaining two thirds, so each shake occupies duration seconds.
			yield return new WaitForSeconds(duration/3f);
			transform.rotation = originalRotation;
			yield return new WaitForSeconds(duration-duration/3f);
		}
	}

	private IEnumerator BreatheEffect()
	{
		// wait for random amount of time to stagger animations
		yield return new WaitForSeconds(UnityEngine.Random.Range(0, breatheInterval));
		
		while (true)
		{
			yield return new WaitForSeconds(breatheInterval / 2f);
			
			// Grow and shrink add equal and opposite amounts over half an interval each, so one
			// full loop lasts breatheInterval and leaves the scale where it began once both tweens
			// finish.
			iTween.ScaleAdd(gameObject,
				iTween.Hash("amount", breatheAmount,
					"time", breatheInterval / 2f));
			
			yield return new WaitForSeconds(breatheInterval / 2f);
			
			iTween.ScaleAdd(gameObject,
				iTween.Hash("amount", breatheAmount * -1,
					"time", breatheInterval / 2f));
		}
		
	}
}
