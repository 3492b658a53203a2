/*
 * Spawns copies of a template unit on free hexes near the hex of its generator. Each call spawns
 * at most turnSpawns units, and the reaction spawns at most totalSpawns over its life. leftSpawns
 * stays -1 until the first Trigger loads it from totalSpawns. Turn-start calls then draw on the
 * same budget, and Reset sets it back to -1. Each spawn may bind a clone of unitGenerator to the
 * new unit, sends a SpawnUnitResponse, and fires spawn events on the hex and the unit.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class SpawnUnitReaction : GeneratorReaction
{
	public UnitGenerator unitGenerator;

	public int turnSpawns = 1;

	public int totalSpawns = 1;

	public Unit template = new Unit();

	/// <summary>
	/// While this is -1, SpawnUnits clamps min(-1, turnSpawns) up to 0, so a turn start before the
	/// first Trigger spawns nothing.
	/// </summary>
	int leftSpawns = -1;

	public SpawnUnitReaction()
	{
	}

	public static SpawnUnitReaction Create()
	{
		return ScriptableObject.CreateInstance<SpawnUnitReaction>();
	}

	public override void TriggerTurnStart(TurnStartTriggerEvent evt)
	{
		SpawnUnits(evt);
	}

	protected override void Trigger(TriggerEvent evt)
	{
		if (leftSpawns < 0)
		{
			leftSpawns = totalSpawns;
		}
		SpawnUnits(evt);
	}

	protected override void Reset()
	{
		leftSpawns = -1;
	}

	public override GeneratorReaction Clone()
	{
		var spawnUnitReaction = (SpawnUnitReaction)base.Clone();
		spawnUnitReaction.template = template.Clone();
		spawnUnitReaction.unitGenerator = unitGenerator != null ? (UnitGenerator)unitGenerator.Clone() : null;
		return spawnUnitReaction;
	}

	void SpawnUnits(TriggerEvent evt)
	{
		Quest quest = evt.quest;
		GeneratorData generatorData = quest.generatorData;
		var hexGenerator = (HexGenerator)generatorData.GetGeneratorByID(this.generatorID);
		int originHexID = hexGenerator.hexID;
		// With leftSpawns 5 and turnSpawns 2 this gives 2 spawns; with leftSpawns 1 it gives 1.
		int spawnCount = Math.Max(0, Math.Min(leftSpawns, turnSpawns));
		for (int i = 0; i < spawnCount; i++)
		{
			int spawnHexID = quest.FindAvailableHex(originHexID);
			if (spawnHexID >= 0)
			{
				leftSpawns--;
				Unit generatorHexUnit = quest.unitData.FindUnitByHexID(hexGenerator.hexID);
				if (generatorHexUnit != null)
				{
					// When the unit on the generator hex has a prefab name without "spawn" or
					// "hatch" (case-insensitive), the next search starts from the hex just used,
					// and the response reports that hex as the origin.
					bool reportsSpawnHex = generatorHexUnit.PrefabName.IndexOf("spawn", StringComparison.OrdinalIgnoreCase) < 0;
					reportsSpawnHex &= generatorHexUnit.PrefabName.IndexOf("hatch", StringComparison.OrdinalIgnoreCase) < 0;
					if (reportsSpawnHex)
					{
						originHexID = spawnHexID;
					}
				}

				Unit unit = quest.CreateUnit(spawnHexID, template);
				if (unitGenerator != null)
				{
					// Each new unit gets its own clone, bound to that unit's id.
					var clonedUnitGenerator = (UnitGenerator)unitGenerator.Clone();
					clonedUnitGenerator.unitID = unit.id;
					generatorData.AddGenerator(clonedUnitGenerator, true);
				}

				EventManager.Instance.SendEvent(new SpawnUnitResponse(0, quest.id, spawnHexID, originHexID, template, false, true, false));
				generatorData.TriggerOnHex(spawnHexID, new UnitSpawnTriggerEvent(quest, unit), null);
				generatorData.TriggerOnUnit(unit.id, new UnitSpawnTriggerEvent(quest, unit), null);
			}
			else
			{
				// No free hex was found, so the loop stops and the unused spawns stay in
				// leftSpawns for a later call.
				break;
			}
		}
	}
}
