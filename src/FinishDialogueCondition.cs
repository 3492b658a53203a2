/*
 * Waits for the end of a named dialogue sequence, passing only finish-dialogue trigger events
 * whose sequence name matches sequenceName.
 */
using System;
using LitJson;

[Serializable]
public sealed class FinishDialogueCondition : GeneratorCondition
{
	/// <summary>
	/// The name of the sequence to wait for.
	/// </summary>
	public string sequenceName;
	
	public static new FinishDialogueCondition Create()
	{
		return CreateInstance<FinishDialogueCondition>();
	}
	
	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(FinishDialogueTriggerEvent); }
	}
	
	public override bool CanTrigger(TriggerEvent evt)
	{
		var dialogueEvent = evt as FinishDialogueTriggerEvent;
		// Other event types and other sequences return false before the base unit filter and
		// Active checks run.
		if(dialogueEvent != null && dialogueEvent.sequenceName == sequenceName)
		{
			return base.CanTrigger(evt);
		}
		else
		{
			return false;
		}
	}
}
