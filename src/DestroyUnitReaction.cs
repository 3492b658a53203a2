/*
 * Destroys the unit behind this reaction's unit generator when triggered, passing the death
 * animation and death message flags straight to the quest's destroy call.
 */
using System;

[Serializable]
public class DestroyUnitReaction : GeneratorReaction
{
	public bool playDeathAnimation = true;
	public bool sendOnDeathMessage = true;
	
	public static new DestroyUnitReaction Create()
	{
		return CreateInstance<DestroyUnitReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		var generator = quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		
		// Hex generators and units already gone leave the reaction with no effect.
		if (generator != null)
		{
			var unit = quest.unitData.GetUnitByID(generator.unitID);
			
			if (unit != null)
			{
				quest.DestroyUnit(unit, -1, playDeathAnimation, sendOnDeathMessage);
			}
		}
	}
}
