/*
 * Marks this condition as one for level-start trigger events; the rest of its behaviour comes from
 * the base condition.
 */
using System;
using LitJson;

[Serializable]
public sealed class LevelStartCondition : GeneratorCondition
{
	public static new LevelStartCondition Create()
	{
		return CreateInstance<LevelStartCondition>();
	}
	
	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(LevelStartTriggerEvent); }
	}
}
