/*
 * Parses a degree string and, if it is valid, waits on a TurnAction that rotates this unit by that
 * many degrees.
 */
using UnityEngine;
using System.Collections;

public class ManualRotation : MonoBehaviour {
	
	UnitEntity unitEnt;
	
	void Start(){
		unitEnt = GetComponent<UnitEntity>();
	}
	
	IEnumerator ManualRotate(string turnTo){
		float turnToF;
		if( float.TryParse(turnTo, out turnToF) ){
			yield return StartCoroutine(new TurnAction(unitEnt, turnToF));
		}
	}
}
