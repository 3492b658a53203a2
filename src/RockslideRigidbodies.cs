using UnityEngine;
using System.Collections;

public class RockslideRigidbodies : MonoBehaviour {

	// All the little rocks that litter the ground
	public Rigidbody[] allRigidbodies;
	
	// Big rocks and tall rocks that make it tip over
	public Rigidbody[] heavyRigidbodies;
	
	/// <summary>
	/// Rocks sleep so they stay still until the slide begins.
	/// </summary>
	void Start () {
		foreach( Rigidbody rb in allRigidbodies ){
			rb.Sleep();
		}
	}
	
	/// <summary>
	/// Amount arrives as text. It is added to each heavy rock's mass and scales a push along (-1,
	/// 1, 2).
	/// </summary>
	IEnumerator Rockslide(string amount){
		float boost;
		if( float.TryParse(amount, out boost) ){
			
			// Waits for a physics step so the forces are applied inside the simulation.
			yield return new WaitForFixedUpdate();
			
			foreach( Rigidbody rb in heavyRigidbodies ){
				rb.mass += boost;
				rb.AddForce(new Vector3(-1, 1, 2) * boost);
			}
			
			// Every rock is woken so the light ones react to the heavy ones.
			foreach( Rigidbody rb in allRigidbodies ){
				rb.WakeUp();
			}
		}
	}
}
