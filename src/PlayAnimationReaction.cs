using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class PlayAnimationReaction : GeneratorReaction
{
	/// <summary>
	/// Whether to wait for the animation to finish before firing further events.
	/// </summary>
	public bool waitFinish;
	
	/// <summary>
	/// Whether the unit should continually replay the animtions. Applies only to the last animation in the <see cref="animations"/> list.
	/// </summary>
	public bool loopLast;
	
	/// <summary>
	/// The name of the animation to trigger.
	/// </summary>
	[JsonIgnore(JsonIgnoreWhen.Serializing), SerializeField, JsonInclude]
	private string animationName;
	
	/// <summary>
	/// Converts a single animation reaction to the animations list.
	/// </summary>
	private void OnEnable()
	{
		// The Contains check keeps a repeated OnEnable from adding the name twice.
		if (!string.IsNullOrEmpty(animationName))
		{
			if (!animations.Contains(animationName))
			{
				animations.Add(animationName);
			}
		}
	}
	
	/// <summary>
	/// The name of the animations to trigger, played in sequence.
	/// </summary>
	public List<string> animations = new List<string>();
	
	public static new PlayAnimationReaction Create()
	{
		return CreateInstance<PlayAnimationReaction>();
	}
	
	/// <summary>
	/// The base Clone shares the animations list, so it is copied here.
	/// </summary>
	public override GeneratorReaction Clone() {
		var clone = (PlayAnimationReaction)base.Clone();
		clone.animations = new List<string>(animations);
		return clone;
	}
	
	protected override void Trigger(TriggerEvent evt)
	{
		var quest = evt.quest;
		
		// Get the unit to animate
		var generator = quest.generatorData.GetGeneratorByID(generatorID) as UnitGenerator;
		if (generator != null)
		{
			var unitID = generator.unitID;
			
			if (quest.unitData.GetUnitByID(unitID) != null)
			{
				// The animations list is passed by reference.
				EventManager.Instance.SendEvent(new PlayAnimationResponse(0, evt.quest.id, unitID, animations, waitFinish, loopLast));
			}
		}
	}
}
