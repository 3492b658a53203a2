/*
 * Sends a damage request for the boulder's damage amount to a target unit that is not yet dead.
 */
using UnityEngine;

public class RollingBoulder : MonoBehaviour {
	
	public int boulderDamage = 5;
	
	public void CauseDamage(Unit target){

		if (!target.IsDead) {
			EventManager em = EventManager.Instance;
			em.SendEvent(new DamageUnitRequest(0, 0, -1, target.id, boulderDamage));
		}

	}
}
