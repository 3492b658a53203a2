/*
 * Controls the line of sight flag on a hex generator's hex: at level start it sets the flag to the
 * los field, each trigger flips it, and every change is reported in a LineOfSightResponse.
 */
using System;

[Serializable]
public sealed class LineOfSightReaction : GeneratorReaction
{
	public bool los;
	
	public static new LineOfSightReaction Create()
	{
		return CreateInstance<LineOfSightReaction>();
	}
	
	public override void TriggerLevelStart(LevelStartTriggerEvent evt)
	{
		var generator = evt.quest.generatorData.GetGeneratorByID(generatorID) as HexGenerator;
		if (generator != null)
		{
			var hexID = generator.hexID;
			var hex = evt.quest.hexData.GetHex(hexID);
			hex.los = los;
			
			EventManager.Instance.SendEvent(new LineOfSightResponse(0, evt.quest.id, hexID, hex.los));
		}
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		var generator = quest.generatorData.GetGeneratorByID(generatorID) as HexGenerator;
		if (generator != null)
		{
			var hexID = generator.hexID;
			var hex = quest.hexData.GetHex(hexID);
			// This is a toggle, not a set, so two triggers in a row bring back the starting value.
			hex.los = !hex.los;
			
			EventManager.Instance.SendEvent(new LineOfSightResponse(0, evt.quest.id, hexID, hex.los));
		}
	}
}
