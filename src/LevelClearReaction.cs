/*
 * Sends a quest success request for the current quest whenever this reaction triggers.
 */
using System;

[Serializable]
public class LevelClearReaction : GeneratorReaction
{
	public static new LevelClearReaction Create()
	{
		return CreateInstance<LevelClearReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		EventManager.Instance.SendEvent(new QuestSuccessRequest(0, evt.quest.id));
	}
}
