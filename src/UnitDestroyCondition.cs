/*
 * A generator condition that answers to UnitDestroyTriggerEvent events and adds no checks or state
 * of its own.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class UnitDestroyCondition : GeneratorCondition
{
	public UnitDestroyCondition()
	{
	}

	public static UnitDestroyCondition Create()
	{
		return ScriptableObject.CreateInstance<UnitDestroyCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(UnitDestroyTriggerEvent); }
	}
}
