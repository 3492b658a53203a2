/*
 * Gives the object a random starting rotation in Awake, from 0 to 360 degrees on each flagged
 * axis, while unflagged axes get Random.Range(0, 0), which is 0.
 */
using UnityEngine;

public class RandomRotationOnStart : MonoBehaviour {

	public bool rotateX = false;
	public bool rotateY = false;
	public bool rotateZ = false;

	void Awake(){
		float randX = 0f;
		float randY = 0f;
		float randZ = 0f;
		
		if(rotateX)
			randX = 360f;
		if(rotateY)
			randY = 360f;
		if(rotateZ)
			randZ = 360f;
	
		this.transform.Rotate(
				Random.Range(0f,randX),
        Random.Range(0f,randY),
        Random.Range(0f,randZ)
     );	
	}
	

	// Update is called once per frame
	void Update () {
	
	}
}
