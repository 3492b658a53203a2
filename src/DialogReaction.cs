using System;

[Serializable]
public sealed class DialogReaction : GeneratorReaction
{
	/// <summary>
	/// The name of the sequence to fire.
	/// </summary>
	public string sequenceName;
	
	/// <summary>
	/// The time <b>in seconds</b> before the sequence is shown.
	/// </summary>
	public float timeBeforeSequence;
	
	public static new DialogReaction Create()
	{
		return CreateInstance<DialogReaction>();
	}
	
	/// <summary>
	/// Does nothing if any unit named in the sequence is missing, so a sequence never shows with
	/// absent speakers.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		if (evt.quest.dialog.ContainsKey(sequenceName))
		{
			var seq = evt.quest.dialog[sequenceName];
			
			foreach (var node in seq)
			{
				if (evt.quest.unitData.GetUnitByID(node.unitID) == null)
				{
					// Don't trigger the dialog sequence, because a unit in it hasn't been initialized yet
					return;
				}
			}
			
			EventManager.Instance.SendEvent(new DialogResponse(sequenceName, timeBeforeSequence));
		}
		else
		{
			// Just in case
			EventManager.Instance.SendEvent(new FinishDialogueEvent(sequenceName));
		}
	}
}
