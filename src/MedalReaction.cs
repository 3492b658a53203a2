/*
 * Awards the medal numbered medalID and records it as one bit in the quest's Medals mask.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class MedalReaction : GeneratorReaction
{
	public int medalID;
	
	public static new MedalReaction Create()
	{
		return CreateInstance<MedalReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		// Tests bit medalID, so medalID 2 checks the value 4; a bit already set only logs, and the
		// award still goes ahead.
		if ((quest.Medals & (1 << medalID)) > 0)
		{
			Debug.Log("Error: The player already has picked up that token number");
		}
		
		quest.Medals |= 1 << medalID;
		LevelStatistics.AwardMedal(medalID);
		
		EventManager.Instance.SendEvent(new MedalResponse(0, quest.id, medalID));
	}
}
