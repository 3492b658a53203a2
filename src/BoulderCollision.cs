/*
 * Forwards trigger entries on this child collider to the parent's RollingBoulder, damaging each
 * entering UnitEntity whose Unit is set.
 */
using UnityEngine;

public class BoulderCollision : MonoBehaviour {
	
	RollingBoulder boulder;
	
	// Use this for initialization
	void Start () {
		boulder = transform.parent.GetComponent<RollingBoulder>();
	}
	
	void OnTriggerEnter(Collider other) {
		UnitEntity unitEntity = other.GetComponent<UnitEntity>();
		if (unitEntity && unitEntity.Unit != null) {
			boulder.CauseDamage (unitEntity.Unit);
		}
	}
}
