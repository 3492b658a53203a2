/*
 * On death, waits delay seconds, then spawns the effect at the object's position plus offset,
 * parented to the object so it follows.
 */
using System.Collections;
using UnityEngine;

public sealed class OnDeathPlayEffect : MonoBehaviour {
	public float delay = 0.0f;
	public Vector3 offset = Vector3.zero;
	public GameObject effect = null;

	public void OnDeath() {
		StartCoroutine(PlayEffect());
	}

	private IEnumerator PlayEffect() {
		yield return new WaitForSeconds(delay);
		GameObject obj = (GameObject)Object.Instantiate(effect);
		obj.transform.position = transform.position + offset;
		obj.transform.parent = transform;
	}
}
