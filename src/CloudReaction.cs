using System;
using System.Collections.Generic;

/// <summary>
/// Base for clouds that spread from a generator's hex or unit and weaken each turn. Subclasses set
/// type in OnEnable and supply AddCloud and RemoveCloud.
/// </summary>
public abstract class CloudReaction : GeneratorReaction
{
	/// <summary>
	/// The type of cloud (Smoke, Poison, etc).
	/// </summary>
	protected CloudType type;
	
	/// <summary>
	/// The range (in hexes) this cloud will travel from the center.
	/// </summary>
	public int range = 3;
	
	/// <summary>
	/// The strength of the cloud at its center. It drops by 1 per hex of distance (never below 1) and by 1 each turn.
	/// </summary>
	public int maxStrength = 3;
	
	/// <summary>
	/// The clouds on the map. The key is a hexID, and the value is the strength of the cloud in that hex.
	/// </summary>
	protected Dictionary<int, int> clouds = new Dictionary<int, int>();
	
	// Exact effects of cloud.
	protected abstract void AddCloud(Hex hex, Quest quest);
	protected abstract void RemoveCloud(Hex hex, Quest quest);
	
	/// <summary>
	/// Each turn: fire every live cloud hex, then lower every strength by 1. A hex that reaches 0
	/// has its effects removed and is kept at strength 0 until the next turn, when it drops out.
	/// </summary>
	public override void TriggerTurnStart(TurnStartTriggerEvent evt)
	{
		var events = EventManager.Instance;
		var quest = evt.quest;
		var genData = quest.generatorData;
		
		// Trigger events on all hexes the cloud is still affecting.
		foreach (var hexID in clouds.Keys)
		{
			var strength = clouds[hexID];
			if (strength > 0)
			{
				// The connection name is per type and per hex, so only reactions wired to this
				// cloud on this hex respond.
				genData.TriggerOnHex(hexID, new SystemTriggerEvent(quest), ConnectionName(hexID));
			}
		}
		
		// Reduce the strength of each cloud, and remove them if they no longer exist.
		var nextClouds = new Dictionary<int, int>();
		foreach (var hexID in clouds.Keys)
		{
			// We can't change the values in a collection while iterating over it, so we copy the collection to a new one.
			var newStrength = clouds[hexID] - 1;
			// A strength of 0 is kept for one more turn; only negative values are dropped from the
			// map.
			if (newStrength >= 0)
			{
				nextClouds[hexID] = newStrength;
			}
			
			// Remove the cloud effects
			if (newStrength <= 0)
			{
				RemoveCloud(quest.hexData.GetHex(hexID), quest);
			}
		}
		// The new map replaces the old one only after both loops, so the first loop never sees a
		// changed collection.
		clouds = nextClouds;
		
		events.SendEvent(new CloudResponse(0, quest.id, type, clouds));
	}
	
	/// <summary>
	/// Spreads a cloud over every level, walkable, sight-passing hex within range. Example: with
	/// maxStrength 3, the centre gets 3, distance 1 gets 2, and distance 2 or more gets 1.
	/// </summary>
	protected override void Trigger(TriggerEvent evt)
	{
		var events = EventManager.Instance;
		var quest = evt.quest;
		var unitData = quest.unitData;
		var hexData = quest.hexData;
		var gens = quest.generatorData;
		
		// The hex the cloud is coming from.
		var hexID = -1;
		var gen = gens.GetGeneratorByID(generatorID);
		if (gen is HexGenerator)
		{
			// Any generator that is not a HexGenerator is cast to UnitGenerator here.
			hexID = ((HexGenerator)gen).hexID;
		}
		else
		{
			// The unit or hex this cloud is coming from.
			var unit = unitData.GetUnitByID(((UnitGenerator)gen).unitID) ?? (evt is UnitDestroyTriggerEvent ? ((UnitDestroyTriggerEvent)evt).unit : null);
			if (unit != null)
			{
				hexID = unit.hexID;
			}
		}
		
		// hexID stays -1 when no unit was found, and then nothing spreads and no response is sent.
		if (hexID >= 0)
		{
			var mapHex = hexData.GetHex(hexID);
			foreach (var hex in hexData.GetHexesInHexagon(hexID, range))
			{
				// Only hexes at the same height as the source are covered, so clouds never spill
				// up or down cliffs.
				if (!hex.empty && hex.traversable && hex.los && hexData.CompareHexHeight(hex, mapHex) == 0)
				{
					var strength = Math.Max(1, maxStrength - hexData.GetDistance(hexID, hex.id));
					// Re-triggering overwrites the strength of hexes already covered rather than
					// adding to it.
					clouds[hex.id] = strength;
					AddCloud(hex, quest);
				}
			}
			
			events.SendEvent(new CloudResponse(0, quest.id, type, clouds));
		}
	}
	
	/// <summary>
	/// Builds the per-hex connection name that AddCloud and TriggerTurnStart both use; the two must
	/// match.
	/// </summary>
	protected string ConnectionName(int hexID)
	{
		return string.Format("__SYSTEM__{0}Cloud_{1}", type, hexID);
	}
}
