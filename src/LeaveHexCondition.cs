/*
 * Marks this condition as one for leave-hex trigger events; the rest of its behaviour comes from
 * the base condition.
 */
using System;
using LitJson;

[Serializable]
public sealed class LeaveHexCondition : GeneratorCondition
{
	public static new LeaveHexCondition Create()
	{
		return CreateInstance<LeaveHexCondition>();
	}
	
	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(LeaveHexTriggerEvent); }
	}
}
