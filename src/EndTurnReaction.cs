/*
 * Requests the end of the human player's turn when triggered.
 */
using System;

[Serializable]
public sealed class EndTurnReaction : GeneratorReaction
{
	/// <summary>
	/// Creates a new script instance.
	/// </summary>
	public static new EndTurnReaction Create()
	{
		return CreateInstance<EndTurnReaction>();
	}
	
	/// <inheritdoc/>
	protected override void Trigger(TriggerEvent evt)
	{
		// The request always names the human player found in the quest's player data, whichever
		// unit activated the reaction.
		var humanPlayerID = evt.quest.playerData.FindHumanPlayer().id;
		var quest = evt.quest;
		EventManager.Instance.SendEvent(new FinishTurnRequest(0, quest.id, humanPlayerID));
	}
}
