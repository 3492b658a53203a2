/*
 * Destroys its own GameObject a set delay after a damage notification finds the entity's unit
 * still marked living but with health at or below zero.
 */
using UnityEngine;
using System.Collections;

public class BossBattleDelayedDestroy : MonoBehaviour {

	UnitEntity ent;
	Unit unit;
	public float delayTime = 1.5f;
	
	void Start(){

		ent = GetComponent<UnitEntity>();
		if( ent == null ){
			Debug.LogWarning("Can't find UnitEntity on " + gameObject.name);
		}
		unit = ent.Unit;
		
	}
	
	public void OnDamage(){
		
		
		if( ent != null && unit.Living && unit.health <= 0 ){
			StartCoroutine(DelayedDestroy(delayTime));
		}
	}
	
	IEnumerator DelayedDestroy(float waitTime){
		yield return new WaitForSeconds(waitTime);
		Destroy(gameObject);
	}
	
	
}
