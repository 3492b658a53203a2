using System;
using UnityEngine;

[Serializable]
public sealed class ScreenShakeReaction : GeneratorReaction
{
	/// <summary>
	/// The amount to shake the screen.
	/// </summary>
	public Vector3 amount;
	
	/// <summary>
	/// The duration of the screen shake <b>in seconds</b>.
	/// </summary>
	public float duration;
	
	/// <summary>
	/// The time to wait <b>in seconds</b> before performing the shake.
	/// </summary>
	public float startDelay;
	
	/// <summary>
	/// The time to wait <b>in seconds</b> after the shake before allowing the reaction to fire again.
	/// </summary>
	public float endDelay;
	
	/// <summary>
	/// Whether to wait for the entire shake to finish before firing further events.
	/// </summary>
	public bool waitFinish;
	
	public static new ScreenShakeReaction Create()
	{
		return CreateInstance<ScreenShakeReaction>();
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		// All timing values are passed through unchanged.
		EventManager.Instance.SendEvent(new ScreenShakeResponse(0, evt.quest.id, amount, duration, startDelay, endDelay, waitFinish));
	}
}
