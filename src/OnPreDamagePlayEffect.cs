/*
 * On pre-damage, waits delay seconds, then spawns effectPrefab at the anchor's position and
 * rotation, parenting it to the anchor only when parentEffectToAnchor is set.
 */
using System.Collections;
using UnityEngine;

public sealed class OnPreDamagePlayEffect : MonoBehaviour {
	public GameObject effectPrefab = null;
	public Transform anchor = null;
	public float delay = 0f;
	public bool parentEffectToAnchor = false;

	private IEnumerator OnPreDamage() {
		yield return new WaitForSeconds(delay);
		GameObject effect = (GameObject)Object.Instantiate(effectPrefab, anchor.position, anchor.rotation);
		if (parentEffectToAnchor) {
			effect.transform.parent = anchor;
		}
	}
}
