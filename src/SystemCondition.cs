/*
 * A generator condition keyed to SystemTriggerEvent that adds no checks or state of its own.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class SystemCondition : GeneratorCondition
{
	public SystemCondition()
	{
	}

	public static SystemCondition Create()
	{
		return ScriptableObject.CreateInstance<SystemCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(SystemTriggerEvent); }
	}
}
