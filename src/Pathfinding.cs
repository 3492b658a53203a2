/*
 * Builds EdgeCost delegates that price a unit's step from hex0 to hex1, returning -1 where the
 * step is blocked. The unit and its starting footprint are looked up once, when the delegate is
 * built, so every step is measured against the position the unit had at that moment. The variants
 * wrap MoveToCost and change how the target hex itself is treated.
 */
using System.Collections.Generic;

public static class Pathfinding
{
	/* Generate Cost Functions */
    
	// A cost function to move a unit to a hex.
	public static EdgeCost MoveToCost(Quest quest, int unitID, int hexID)
	{
		Unit unit = quest.unitData.GetUnitByID(unitID);
		List<Hex> initialFootprint = quest.hexData.GetHexesInHexagon(unit.hexID, unit.footprintSize);
		return (hex0, hex1) =>
		{
			List<Hex> footprint = quest.hexData.GetHexesInHexagon(hex1.id, unit.footprintSize);
			// Hexes the unit already covers are ignored, so only newly entered hexes are checked.
			// Heights are compared with initialFootprint[0], not with hex0.
			footprint.RemoveAll(hex => initialFootprint.Contains(hex));
			foreach (Hex hex in footprint)
			{
				if (hex.empty || !hex.traversable)
				{
					return -1;
				}
				if (quest.hexData.CompareHexHeight(hex, initialFootprint[0]) != 0)
				{
					return -1;
				}
				Unit hexUnit = quest.unitData.FindUnitByHexID(hex.id);
				if (hexUnit == null)
				{
					continue;
				}
				// A unit can be passed if it belongs to the same player and that player is Human,
				// or if it has Stealth active. So an AI ally blocks, while a stealthed enemy does
				// not.
				bool canPassThrough = hexUnit.playerID == unit.playerID;
				canPassThrough &= quest.playerData.GetPlayerByID(hexUnit.playerID).type == Player.Type.Human;
				canPassThrough |= hexUnit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth);
				if (!canPassThrough)
				{
					return -1;
				}
			}
			return 1;
		};
	}
	
	// A cost function to move a unit next to a hex.
	public static EdgeCost MoveNextToCost(Quest quest, int unitID, int hexID)
	{
		EdgeCost baseCost = MoveToCost(quest, unitID, hexID);
		return (hex0, hex1) =>
		{
			// Stepping onto the target hex costs 1, whatever occupies it.
			if (hex1.id == hexID)
			{
				return 1;
			}
			return baseCost(hex0, hex1);
		};
	}
	
	// A cost function to move a unit to interact with an object at a hex.
	public static EdgeCost MoveToInteractCost(Quest quest, int unitID, int hexID)
	{
		EdgeCost baseCost = MoveToCost(quest, unitID, hexID);
		return (hex0, hex1) => {
			if (hex1.id == hexID)
			{
				// Entering the target is blocked when another unit stands on hex0, the hex being
				// left.
				Unit unit = quest.unitData.FindUnitByHexID(hex0.id);
				if (unit != null && unit.id != unitID)
				{
					return -1;
				}
				return 1;
			}
			return baseCost(hex0, hex1);
		};
	}
	
	// A cost function to pursue towards a hex.
	public static EdgeCost PursuitCost(Quest quest, int unitID, int hexID)
	{
		Unit unit = quest.unitData.GetUnitByID(unitID);
		List<Hex> initialFootprint = quest.hexData.GetHexesInHexagon(unit.hexID, unit.footprintSize);
		return (hex0, hex1) => {
			List<Hex> footprint = quest.hexData.GetHexesInHexagon(hex1.id, unit.footprintSize);
			footprint.RemoveAll(hex => initialFootprint.Contains(hex));
			// If any part of the new footprint reaches the target, the step costs 1 before terrain
			// and units are checked.
			if (footprint.Exists(hex => hex.id == hexID))
			{
				return 1;
			}
			foreach (Hex hex in footprint)
			{
				if (hex.empty || !hex.traversable)
				{
					// Obstacles cost unit.pathingQuality instead of -1, so they add cost rather
					// than block the step. A friendly unit costs 2 and ends the check at once.
					return unit.pathingQuality;
				}
				if (quest.hexData.CompareHexHeight(hex, initialFootprint[0]) != 0)
				{
					return unit.pathingQuality;
				}
				Unit hexUnit = quest.unitData.FindUnitByHexID(hex.id);
				if (hexUnit == null)
				{
					continue;
				}
				if (hexUnit.playerID == unit.playerID)
				{
					return 2;
				}
				if (!hexUnit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
				{
					return unit.pathingQuality;
				}
			}
			return 1;
		};
	}
}
