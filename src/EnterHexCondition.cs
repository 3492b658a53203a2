/*
 * Marks this condition as one for enter-hex trigger events; the rest of its behaviour comes from
 * the base condition.
 */
using System;
using LitJson;

[Serializable]
public sealed class EnterHexCondition : GeneratorCondition
{
	public static new EnterHexCondition Create()
	{
		return CreateInstance<EnterHexCondition>();
	}
	
	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(EnterHexTriggerEvent); }
	}
}
