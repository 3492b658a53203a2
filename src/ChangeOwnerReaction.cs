/*
 * Hands the unit of a unit generator to player ownerID, updating the quest's unit data first and
 * then announcing it with a ChangeOwnerResponse; other generators and missing units are ignored.
 */
using UnityEngine;

[System.Serializable]
public class ChangeOwnerReaction : GeneratorReaction
{
	public int ownerID;

	public static ChangeOwnerReaction Create()
	{
		return ScriptableObject.CreateInstance<ChangeOwnerReaction>();
	}

	protected override void Trigger(TriggerEvent evt)
	{
		UnitGenerator unitGenerator = evt.quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if(unitGenerator != null)
		{
			int unitID = unitGenerator.unitID;
			Unit unit = evt.quest.unitData.GetUnitByID(unitID);
			if(unit != null)
			{
				evt.quest.unitData.UpdateUnitPlayerID(unitID, ownerID);
				EventManager.Instance.SendEvent(new ChangeOwnerResponse(0, evt.quest.id, unitID, ownerID));
			}
		}
	}
}
