using System;

[Serializable]
public class PlaySoundReaction : GeneratorReaction
{
	/// <summary>
	/// The name of the resource path to play.
	/// </summary>
	public string resourcePath;

	/// <summary>
	/// Whether to wait for the sound to finish before firing further events.
	/// </summary>
	public bool waitFinish;
	
	public static new PlaySoundReaction Create()
	{
		return CreateInstance<PlaySoundReaction>();
	}
	
	/// <summary>
	/// Plays at the generator's hex, or on its unit if the unit exists. Other generator types do
	/// nothing.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		var gen = quest.generatorData.GetGeneratorByID(generatorID);

		if(gen is HexGenerator)
		{
			var hexID = ((HexGenerator)gen).hexID;
			EventManager.Instance.SendEvent(new HexPlaySoundResponse(0, evt.quest.id, hexID, resourcePath, waitFinish));
		}
		else if(gen is UnitGenerator)
		{
			var unitID = ((UnitGenerator)gen).unitID;
			if (quest.unitData.GetUnitByID(unitID) != null)
			{
				EventManager.Instance.SendEvent(new UnitPlaySoundResponse(0, evt.quest.id, unitID, resourcePath, waitFinish));
			}
		}
	}
}
