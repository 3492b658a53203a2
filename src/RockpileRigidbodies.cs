/*
 * Holds the rocks frozen until ExplodeRocks schedules BlowThingsUp after a parsed delay. That call
 * releases the rocks under an explosion force, removes them after 15 seconds and hides the
 * sandpiles.
 */
using UnityEngine;

public class RockpileRigidbodies : MonoBehaviour {

	public Rigidbody[] rockRigidbodies;
	public GameObject[] sandpiles;
	
	void Start () {
		foreach( Rigidbody rb in rockRigidbodies ){
			rb.isKinematic = true;
			rb.useGravity = false;
		}
	}
	
	void ExplodeRocks(string waitSeconds){
		float time;
		if( float.TryParse(waitSeconds, out time) ){
			// Invoke finds the method by its name string, so renaming BlowThingsUp would silently
			// break this call.
			Invoke("BlowThingsUp", time);
		}
	}
	
	void BlowThingsUp(){
		foreach( Rigidbody rb in rockRigidbodies ){
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.AddExplosionForce(3500, transform.position + new Vector3(6, 0, -7), 50, 0);
			Destroy(rb.gameObject, 15.0f);
		}
		
		foreach( GameObject sp in sandpiles ){
			sp.SetActive(false);
		}
		
	}
}
