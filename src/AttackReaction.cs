/*
 * Turns a trigger into an attack request: if this reaction's generator is a unit generator whose
 * unit still exists, and some unit stands on targetHexID, a UnitAttackRequest naming both units
 * goes out through the EventManager singleton.
 */
using UnityEngine;

[System.Serializable]
public sealed class AttackReaction : GeneratorReaction
{
	public int targetHexID = -1;
	public string attackName = string.Empty;
	
	public static AttackReaction Create()
	{
		return ScriptableObject.CreateInstance<AttackReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		Quest q = evt.quest;
		UnitData unitData = q.unitData;
		GeneratorData generatorData = q.generatorData;

		EventManager eventManager = EventManager.Instance;
		
		// The cast gives null for hex generators or a missing generator, so only unit generators
		// can attack.
		UnitGenerator unitGenerator = generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if(unitGenerator != null)
		{
			int unitID = unitGenerator.unitID;
			Unit attackerUnit = unitData.GetUnitByID(unitID);
			if(attackerUnit != null)
			{
				// Expects a unit on targetHexID; with none, no attack is requested.
				var targetUnit = unitData.FindUnitByHexID(targetHexID);
				if(targetUnit != null)
				{
					eventManager.SendEvent(new UnitAttackRequest(0, q.id, unitID, targetUnit.id));
				}
			}
		}
	}
}
