/*
 * Copies the configured lifespan into the particle system's start lifetime whenever SetLifespan1
 * runs.
 */
using UnityEngine;

public class DustStormAdjustLifetime : MonoBehaviour {
	
	public ParticleSystem particleSystem;
	public float lifespan1;
	
	void SetLifespan1() {
		particleSystem.startLifetime = lifespan1;	
	}	
	
}
