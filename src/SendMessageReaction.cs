using System;

[Serializable]
public sealed class SendMessageReaction : GeneratorReaction
{
	/// <summary>
	/// The message name to send to the unit.
	/// </summary>
	public string msgName;
	
	/// <summary>
	/// The message param to send to the unit.
	/// </summary>
	public string msgValue;
	
	/// <summary>
	/// Whether to wait for the message to finish before firing further events on it.
	/// </summary>
	public bool waitFinish;
	
	/// <summary>
	/// The script attached to a unit to send the message to.
	/// </summary>
	public string compName;
	
	public static new SendMessageReaction Create()
	{
		return CreateInstance<SendMessageReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		// Get the unit to send the message to
		var generator = evt.quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (generator != null)
		{
			var unitID = generator.unitID;
			
			if (evt.quest.unitData.GetUnitByID(unitID) != null)
			{
				// compName chooses which component on the unit receives the message.
				EventManager.Instance.SendEvent(new SendMessageResponse(0, evt.quest.id, unitID, msgName, msgValue, waitFinish, compName));
			}
		}
	}
}
