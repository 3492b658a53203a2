/*
 * Restores the activating unit to its maximum health and reports the new value.
 */
using System;

[Serializable]
public class HealUnitReaction : GeneratorReaction
{
	public static new HealUnitReaction Create()
	{
		return CreateInstance<HealUnitReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var unit = evt.quest.unitData.GetUnitByID(evt.activatorID);
		
		// Missing, dead or mechanical units are skipped, and then no response is sent.
		if (unit != null && unit.Living && !unit.mechanical)
		{
			unit.health = unit.maxHealth;
			
			EventManager.Instance.SendEvent(new HealUnitResponse(0, evt.quest.id, evt.activatorID, unit.health));
		}
	}
}
