using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class TurnStartCondition : GeneratorCondition
{
	public int interval;

	public int times;

	int counter;

	public TurnStartCondition()
	{
	}

	public static TurnStartCondition Create()
	{
		return ScriptableObject.CreateInstance<TurnStartCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(TurnStartTriggerEvent); }
	}

	protected override void Reset()
	{
		counter = 0;
		base.Reset();
	}

	public override bool CanTrigger(TriggerEvent evt)
	{
		// This counts every turn-start check and passes on multiples of interval until times have
		// passed. With interval 2 and times 3, counts 2, 4 and 6 pass; the last one triggers it.
		counter++;
		return (counter/interval <= times && counter%interval == 0) && base.CanTrigger(evt);
	}

	public override void Trigger(TriggerEvent evt)
	{
		if (counter/interval >= times)
		{
			base.Trigger(evt);
		}
	}
}
