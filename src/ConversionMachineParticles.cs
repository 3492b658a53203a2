/*
 * Activates the assigned particle effect object when StartConversionMachineParticles is called.
 */
using UnityEngine;

public class ConversionMachineParticles : MonoBehaviour {

	public GameObject particleEffect;
	
	// Send message from animation.
	void StartConversionMachineParticles(){
		particleEffect.SetActive(true);
	}

}
