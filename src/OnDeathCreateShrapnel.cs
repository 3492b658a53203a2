/*
 * On death, scatters a random number of unique and filler shrapnel prefabs around the object,
 * pushed out by the explosion force from ExplosionBaseEffect. It then hides its own renderers,
 * waits for the base class effect and destroys itself. Awake only logs count settings that do not
 * fit together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class OnDeathCreateShrapnel : ExplosionBaseEffect {
	public List<GameObject> uniqueShrapnelObjects = null;
	public List<GameObject> fillerShrapnelObjects = null;
	public int minUniqueShrapnel = 0;
	public int maxUniqueShrapnel = 0;
	public int minFillerShrapnel = 0;
	public int maxFillerShrapnel = 0;

	void Awake() {
		if (minUniqueShrapnel > maxUniqueShrapnel) {
			Debug.LogError(string.Format("Min Unique Shrapnel {0} > Max Unique Shrapnel {1}", minUniqueShrapnel, maxUniqueShrapnel));
		}
		if (minFillerShrapnel > maxFillerShrapnel) {
			Debug.LogError(string.Format("Min Filler Shrapnel {0} > Max Filler Shrapnel {1}", minFillerShrapnel, maxFillerShrapnel));
		}
		if (maxUniqueShrapnel > uniqueShrapnelObjects.Count) {
			Debug.LogWarning(string.Format("Max Unique Shrapnel {0} > the number of unique shrapnel objects {1}", maxUniqueShrapnel, uniqueShrapnelObjects.Count));
		}
	}

	IEnumerator OnDeath() {
		// The integer Random.Range excludes its maximum, so min 1 and max 3 give 1 or 2, and equal
		// bounds give exactly min.
		int numUniqueShrapnel = UnityEngine.Random.Range(minUniqueShrapnel, maxUniqueShrapnel);
		int numFillerShrapnel = UnityEngine.Random.Range(minFillerShrapnel, maxFillerShrapnel);
		// Picks are removed from this copy, so each unique prefab spawns at most once per death.
		List<GameObject> uniques = new List<GameObject>(uniqueShrapnelObjects);

		for (int i = 0; i < numUniqueShrapnel; ++i) {
			int id = UnityEngine.Random.Range(0, uniques.Count);
			GameObject prefab = uniques[id];
			uniques.RemoveAt(id);
			Spawn(prefab);
		}
		for (int i = 0; i < numFillerShrapnel; ++i) {
			int id = UnityEngine.Random.Range(0, fillerShrapnelObjects.Count);
			Spawn(fillerShrapnelObjects[id]);
		}
		
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
			renderer.enabled = false;
		}
		yield return StartCoroutine(PlayEffect());
		Destroy(gameObject);
	}

	void Spawn(GameObject prefab) {
		// Each piece starts at a random point on a sphere of explosionRadius around the offset
		// centre and is pushed away from that centre.
		Vector3 origin = transform.position + explosionOriginOffset + (Random.onUnitSphere * explosionRadius);
		GameObject shrapnel = (GameObject) Object.Instantiate(prefab, origin, Random.rotation);
		shrapnel.rigidbody.AddExplosionForce(explosionForce, (transform.position + explosionOriginOffset), explosionRadius, upwardsModifier);
	}
}
