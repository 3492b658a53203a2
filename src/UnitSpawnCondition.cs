/*
 * A generator condition that answers to UnitSpawnTriggerEvent events, such as the ones
 * SpawnUnitReaction fires, with no checks of its own.
 */
using System;
using LitJson;
using UnityEngine;

[Serializable]
public sealed class UnitSpawnCondition : GeneratorCondition
{
	public UnitSpawnCondition()
	{
	}

	public static UnitSpawnCondition Create()
	{
		return ScriptableObject.CreateInstance<UnitSpawnCondition>();
	}

	[JsonIgnore]
	public override Type EventType
	{
		get { return typeof(UnitSpawnTriggerEvent); }
	}
}
