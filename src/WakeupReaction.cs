/*
 * Sets the hibernation of the unit tied to its unit generator. At level start the unit is always
 * put into hibernation and given the configured temporaryHibernate flag. A later trigger sets
 * hibernation to the opposite of awake, except for mechs. Each change sends a WakeupResponse, and
 * a missing generator or unit leads to no action.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class WakeupReaction : GeneratorReaction
{
	public bool temporaryHibernate;

	public bool awake = true;

	public WakeupReaction()
	{
	}

	public static WakeupReaction Create()
	{
		return ScriptableObject.CreateInstance<WakeupReaction>();
	}

	public override void TriggerLevelStart(LevelStartTriggerEvent evt)
	{
		var unitGenerator = evt.quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (unitGenerator != null)
		{
			int unitID = unitGenerator.unitID;
			Unit unit = evt.quest.unitData.GetUnitByID(unitID);
			if (unit != null)
			{
				unit.temporaryHibernate = temporaryHibernate;
				unit.hibernate = true;
				EventManager.Instance.SendEvent(new WakeupResponse(0, evt.quest.id, unitID, unit.hibernate));
			}
		}
	}

	protected override void Trigger(TriggerEvent evt)
	{
		Quest quest = evt.quest;
		var unitGenerator = evt.quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (unitGenerator != null)
		{
			int unitID = unitGenerator.unitID;
			Unit unit = quest.unitData.GetUnitByID(unitID);
			// A mech keeps its current state, and no response is sent for it.
			if (unit != null && unit.isAMech)
			{
				return;
			}
			if (unit != null)
			{
				unit.hibernate = !awake;
				EventManager.Instance.SendEvent(new WakeupResponse(0, quest.id, unitID, unit.hibernate));
			}
		}
	}
}
