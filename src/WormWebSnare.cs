/*
 * Spawns the unweb effect prefab at the anchor's world position when PlayUnwebEffect is called.
 */
using UnityEngine;

public sealed class WormWebSnare : MonoBehaviour {
	
	public GameObject unwebEffectPrefab;
	public Transform unwebEffectAnchor;
	
	void PlayUnwebEffect() {
		Instantiate(unwebEffectPrefab, unwebEffectAnchor.transform.position, Quaternion.identity);
	}
}
