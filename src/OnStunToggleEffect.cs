using System.Collections;
using UnityEngine;

public sealed class OnStunToggleEffect : MonoBehaviour {
	public float delay = 0.0f;
	public Vector3 offset = Vector3.zero;
	public GameObject effect = null;
	private GameObject activeEffect = null;
	private bool effectPending = false;

	public void OnStun() {
		// Each stun message flips the effect: one already shown or pending is removed, otherwise one is
		// created after delay.
		if (effectPending) {
			StopCoroutine("CreateEffect");
			effectPending = false;
		} else if (activeEffect != null) {
			Destroy(activeEffect);
		} else {
		  effectPending = true;
		  StartCoroutine("CreateEffect");
		}
	}

	private IEnumerator CreateEffect() {
		yield return new WaitForSeconds(delay);
		effectPending = false;
		activeEffect = (GameObject)Object.Instantiate(effect);
		activeEffect.transform.position = transform.position + offset;
		activeEffect.transform.parent = transform;
	}
}
