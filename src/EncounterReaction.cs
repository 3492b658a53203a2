/*
 * Asks the event manager to start the encounter named by encounterName in the current quest
 * whenever this reaction triggers.
 */
using System;

[Serializable]
public sealed class EncounterReaction : GeneratorReaction
{
	public string encounterName;
	
	public static new EncounterReaction Create()
	{
		return CreateInstance<EncounterReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		EventManager.Instance.SendEvent(new StartEncounterRequest(0, evt.quest.id, encounterName));
	}
}
