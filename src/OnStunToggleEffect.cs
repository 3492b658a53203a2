using System.Collections;
using UnityEngine;

public sealed class OnStunToggleEffect : MonoBehaviour {
	public float delay = 0.0f;
	public Vector3 offset = Vector3.zero;
	public GameObject effect = null;
	private GameObject activeEffect = null;

	public void OnStun() {
		// Each stun message flips the effect: one already shown is removed, otherwise one is
		// created after delay.
		if (activeEffect != null) {
			Destroy(activeEffect);
		} else {
		  StartCoroutine(CreateEffect());
		}
	}

	private IEnumerator CreateEffect() {
		yield return new WaitForSeconds(delay);
		activeEffect = (GameObject)Object.Instantiate(effect);
		activeEffect.transform.position = transform.position + offset;
		activeEffect.transform.parent = transform;
	}
}
