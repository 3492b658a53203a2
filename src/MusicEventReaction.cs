/*
 * Sends a music event response carrying musicEventID for the current quest each time this reaction
 * triggers.
 */
using System;

[Serializable]
public class MusicEventReaction : GeneratorReaction
{
	public int musicEventID;
	
	public static new MusicEventReaction Create()
	{
		return CreateInstance<MusicEventReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		EventManager.Instance.SendEvent(new MusicEventResponse(0, evt.quest.id, musicEventID));
	}
}
