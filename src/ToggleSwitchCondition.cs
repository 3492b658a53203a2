/*
 * Flips its stored state on each toggle event and writes the new value into the event before
 * passing it on. With autoResetState the stored state drops back to false, so every toggle reports
 * true.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class ToggleSwitchCondition : GeneratorCondition
{
	public bool state;

	public bool autoResetState;

	public ToggleSwitchCondition()
	{
	}

	public static ToggleSwitchCondition Create()
	{
		return ScriptableObject.CreateInstance<ToggleSwitchCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(ToggleSwitchTriggerEvent); }
	}

	[JsonIgnore]
	public override bool Passive
	{
		get { return !enabled; }
	}

	public override void Trigger(TriggerEvent evt)
	{
		var toggleEvent = (ToggleSwitchTriggerEvent)evt;
		state = !state;
		toggleEvent.state = state;
		if (autoResetState)
		{
			state = false;
		}
		base.Trigger(evt);
	}
}
