/*
 * Spawns a copy of the ray effect, parented to origin and placed at its local zero, each time
 * CreateRays is called.
 */
using UnityEngine;

public class BossBattleDeathRays : MonoBehaviour {

	public Transform origin;
	
	public GameObject rayEffect;
	
	void CreateRays(){
		GameObject go = (GameObject) Instantiate(rayEffect);
		go.transform.parent = origin;
		go.transform.localPosition = Vector3.zero;
	}
}
