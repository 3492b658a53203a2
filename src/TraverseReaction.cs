/*
 * Controls whether the hex under its hex generator can be crossed. At level start it sets the hex
 * to the configured traversable value, and each later trigger inverts the current value. Both
 * paths send a TraverseResponse with the result, and both do nothing when the generator is not a
 * HexGenerator.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class TraverseReaction : GeneratorReaction
{
	public bool traversable;

	public TraverseReaction()
	{
	}

	public static TraverseReaction Create()
	{
		return ScriptableObject.CreateInstance<TraverseReaction>();
	}

	public override void TriggerLevelStart(LevelStartTriggerEvent evt)
	{
		var hexGenerator = evt.quest.generatorData.GetGeneratorByID(generatorID) as HexGenerator;
		if (hexGenerator != null)
		{
			int hexID = hexGenerator.hexID;
			Hex hex = evt.quest.hexData.GetHex(hexID);
			hex.traversable = traversable;
			EventManager.Instance.SendEvent(new TraverseResponse(0, evt.quest.id, hexID, hex.traversable));
		}
	}

	protected override void Trigger(TriggerEvent evt)
	{
		Quest quest = evt.quest;
		var hexGenerator = quest.generatorData.GetGeneratorByID(generatorID) as HexGenerator;
		if (hexGenerator != null)
		{
			int hexID = hexGenerator.hexID;
			Hex hex = quest.hexData.GetHex(hexID);
			hex.traversable = !hex.traversable;
			EventManager.Instance.SendEvent(new TraverseResponse(0, evt.quest.id, hexID, hex.traversable));
		}
	}
}
