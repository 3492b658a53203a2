/*
 * Passes only for animation-finished events whose animation name matches the configured anim
 * exactly and case-sensitively, and only when the base condition also passes.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class UnitFinishAnimationCondition : GeneratorCondition
{
	public string anim;

	public UnitFinishAnimationCondition()
	{
	}

	public static UnitFinishAnimationCondition Create()
	{
		return ScriptableObject.CreateInstance<UnitFinishAnimationCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(UnitFinishAnimationTriggerEvent); }
	}

	public override bool CanTrigger(TriggerEvent evt)
	{
		// Any other event type fails the as-cast, so the condition returns false.
		var animationEvent = evt as UnitFinishAnimationTriggerEvent;
		return animationEvent != null && animationEvent.anim == anim && base.CanTrigger(evt);
	}
}
