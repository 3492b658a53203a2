using System;

[Serializable]
public sealed class RewardXPReaction : GeneratorReaction
{
	/// <summary>
	/// The amount of XP to reward the player.
	/// </summary>
	public int xp;
	
	public static new RewardXPReaction Create()
	{
		return CreateInstance<RewardXPReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		// The XP is not tied to any quest or unit.
		EventManager.Instance.SendEvent(new RewardXPResponse(xp));
	}
}
