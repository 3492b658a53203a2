/*
 * Holds one playable scenario's map, props, players, units, generators and English dialog, and
 * applies the game rules to them. The rules include selection indicators, pathfinding, stepwise
 * movement, damage, destruction and the order in which units act. LoadScenario must run first,
 * because almost every other method dereferences hexData, unitData, playerData or generatorData.
 * Rule outcomes are sent through EventManager.Instance.SendEvent as response objects tagged with
 * this quest's id. The four indicator lists and targetHexID are shared state: ClearHexIndicators
 * empties the lists, and the two UpdateHexIndicators methods then refill them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Queue = System.Collections.Queue;

public sealed class Quest {
	// scenario members
	public int id;
	public string mapName;
	public string scenarioName;
	public string questName;

	public HexData hexData;
	public PropData propData;
	public PlayerData playerData;

	// quest members
	public UnitData unitData;
	public LightData lightData;
	public GeneratorData generatorData;
	public EncounterData encounterData;
	public DialogLanguage dialog;
	public ScenarioMetadata scenarioMetadata;

	// metadata
	public int medals;

	// state
	public int targetHexID = -1;
	/// <summary>
	/// Each UpdateHexIndicators call rebuilds these lists. canMove holds hexes within normal move
	/// range, canExtraMove holds hexes reachable only with the bonus ring, and canTrigger and
	/// canAttack hold interaction and attack targets.
	/// </summary>
	public List<int> canMoveHexIDs = new List<int>();
	public List<int> canExtraMoveHexIDs = new List<int>();
	public List<int> canTriggerHexIDs = new List<int>();
	public List<int> canAttackHexIDs = new List<int>();
	/// <summary>
	/// Stays Story until InitAdventureMode switches it to Adventure.
	/// </summary>
	public GameMode gameMode = GameMode.Story;

	public Quest(int id)
	{
		this.id = id;
	}

	/// <summary>
	/// Copies references from the scenario rather than cloning them. questName is not set here.
	/// </summary>
	public void LoadScenario(Scenario scenario)
	{
		mapName = scenario.mapName;
		scenarioName = scenario.name;
		hexData = scenario.hexData;
		propData = scenario.propData;
		playerData = scenario.playerData;
		unitData = scenario.unitData;
		generatorData = scenario.generatorData;
		encounterData = scenario.encounterData;
		lightData = scenario.lightData;
		scenarioMetadata = scenario.metadata;

		// dialog language
		DialogRoot dialogRoot = scenario.dialog;
		// A scenario without dialog gets an empty root built from the map and scenario names, so
		// the steps below always have a root to work on.
		if (dialogRoot == null) {
			dialogRoot = new DialogRoot(mapName, scenarioName);
		}

		dialogRoot.ToCSharpData();

		// Only the "en" entry is used. If it is missing, an empty one is added, so dialog is never
		// left null.
		if (!dialogRoot.languages.ContainsKey("en")) {
			dialogRoot.languages.Add("en", new DialogLanguage());
		}
		this.dialog = dialogRoot.languages["en"];
		// Gives the unit data this quest's hexData reference.
		unitData.hexData = hexData;
	}

	// replace the story units of the human player with the given units
	public void InitAdventureMode(List<AssetUnit> newAssetUnits)
	{
		gameMode = GameMode.Adventure;

		// Each new unit takes its display name from the asset's name and its resource path from
		// the asset's resource.
		List<Unit> newUnits = newAssetUnits.ConvertAll<Unit>(delegate(AssetUnit assetUnit) {
			Unit converted = assetUnit.properties;
			converted.displayName = assetUnit.name;
			converted.resourcePath = assetUnit.resource;
			return converted;
		});

		List<Unit> oldUnits = FindUnitsByType(Player.Type.Human);
		// Only human units flagged isStoryModeOnly are candidates for replacement.
		oldUnits.RemoveAll((Unit u) => !u.isStoryModeOnly);

		// If no unit carries that flag, every human unit becomes a candidate and an error is
		// logged.
		if (oldUnits.Count == 0) {
			Debug.LogError(string.Format("No units are marked as 'Story Mode Only' in {0}, {1} - replacing random units.", mapName, scenarioName));
			oldUnits = FindUnitsByType(Player.Type.Human);
		}

		// Hexes are captured before any unit is removed, so they remain valid spawn anchors later.
		List<int> oldHexIDs = oldUnits.ConvertAll<int>((Unit u) => u.hexID);
		int humanPlayerID = playerData.FindHumanPlayer().id;

		List<Unit> oldMechs = oldUnits.FindAll((Unit m) => m.isAMech);
		List<Unit> newMechs = newUnits.FindAll((Unit m) => m.isAMech);

		// Mechs are paired first. For example, with 3 old mechs and 1 new one, SwapOldForNew swaps
		// one pair and returns the 2 old mechs left over. Those go back into oldUnits and newMechs
		// empties. With 1 old and 3 new, the 2 leftover new mechs carry on to the next stage
		// instead.
		if (newMechs.Count > 0) {
			List<Unit> remaining = null;
			oldUnits.RemoveAll((Unit m) => m.isAMech);
			newUnits.RemoveAll((Unit m) => m.isAMech);

			// swap mechs for mechs first
			if (oldMechs.Count > 0) {
				remaining = SwapOldForNew(oldMechs, newMechs);
				if (oldMechs.Count > newMechs.Count) {
					oldMechs = remaining;
					foreach (Unit oldMech in oldMechs) {
						oldUnits.Add(oldMech);
					}
					newMechs = new List<Unit>();
				}
				else {
					newMechs = remaining;
					oldMechs = new List<Unit>();
				}
			}

			// then swap remaining mechs for units that may be replaced by one
			List<Unit> mechCapableUnits = oldUnits.FindAll((Unit m) => !m.CannotBeMech);
			// Leftover new mechs then replace old units that are allowed to become a mech. Any of
			// those units not used are returned to oldUnits for the ordinary pass below.
			oldUnits.RemoveAll((Unit m) => !m.CannotBeMech);
			remaining = SwapOldForNew(mechCapableUnits, newMechs);
			if (mechCapableUnits.Count > newMechs.Count) {
				mechCapableUnits = remaining;
				foreach (Unit mechCapableUnit in mechCapableUnits) {
					oldUnits.Add(mechCapableUnit);
				}
				newMechs = new List<Unit>();
			}
			else {
				newMechs = remaining;
				mechCapableUnits = new List<Unit>();
			}
		}

		// New units beyond oldUnits.Count find no unit to remove and no generator to inherit. They
		// are placed near the old hexes in round-robin, so 5 new units for 2 old hexes use hex
		// 0,1,0,1,0. An empty oldHexIDs makes the modulo divide by zero.
		for (int i = 0; i < newUnits.Count; i++) {
			// A generator tied to the replaced unit is moved over to the new unit's id, so
			// whatever it triggers keeps working.
			UnitGenerator generator = null;
			if (i < oldUnits.Count) {
				generator = generatorData.GetGeneratorByUnitID(oldUnits[i].id);
				unitData.RemoveUnit(oldUnits[i].id);
			}

			// FindAvailableHex returns the hex itself or one free neighbour. On -1 the new unit is
			// not created.
			int hexID = FindAvailableHex((i < oldUnits.Count) ? oldUnits[i].hexID : oldHexIDs[i % oldHexIDs.Count]);
			if (hexID >= 0) {
				newUnits[i].playerID = humanPlayerID;
				Unit createdUnit = CreateUnit(hexID, newUnits[i]);
				if (createdUnit != null && generator != null) {
					generator.unitID = createdUnit.id;
				}
			}
		}

		// New mechs still unplaced after both swap stages are spawned next to one of the recorded
		// old hexes.
		if (newMechs.Count > 0) {
			foreach (Unit newMech in newMechs) {
				int hexID = FindAvailableHex(oldHexIDs[id % oldHexIDs.Count]);
				if (hexID >= 0) {
					newMech.playerID = humanPlayerID;
					CreateUnit(hexID, newMech);
				}
			}
		}

		dialog.Clear();
	}

	// swaps units pairwise, returns the list that has units left over
	private List<Unit> SwapOldForNew(List<Unit> oldUnits, List<Unit> newUnits)
	{
		// Pairs units by index. Each new unit is placed on its partner's hex and inherits its
		// generator. Both lists are changed in place.
		int humanPlayerID = playerData.FindHumanPlayer().id;

		for (int i = 0; i < oldUnits.Count; i++) {
			if (i < newUnits.Count) {
				UnitGenerator generator = generatorData.GetGeneratorByUnitID(oldUnits[i].id);
				unitData.RemoveUnit(oldUnits[i].id);
				int hexID = oldUnits[i].hexID;
				newUnits[i].playerID = humanPlayerID;
				Unit createdUnit = CreateUnit(hexID, newUnits[i]);
				if (createdUnit != null && generator != null) {
					generator.unitID = createdUnit.id;
				}
				// Matched entries are set to null instead of removed, so indexes stay aligned for
				// the rest of the loop. The RemoveAll calls below then compact both lists.
				newUnits[i] = null;
				oldUnits[i] = null;
			}
		}

		newUnits.RemoveAll((Unit m) => m == null);
		oldUnits.RemoveAll((Unit m) => m == null);

		// A tie, including both lists being empty, returns newUnits. Callers therefore compare the
		// original counts to learn which side the returned list came from.
		if (newUnits.Count >= oldUnits.Count) {
			return newUnits;
		}
		return oldUnits;
	}

	public Quest Clone()
	{
		// Only hexData and unitData are cloned. Players, props, lights, dialog, generators and
		// encounters stay shared with the original. The indicator lists, targetHexID, gameMode,
		// medals, questName's neighbours scenarioMetadata start at their defaults.
		return new Quest(id) {
			questName = questName,
			mapName = mapName,
			scenarioName = scenarioName,
			hexData = hexData.Clone(),
			unitData = unitData.Clone(),
			playerData = playerData,
			propData = propData,
			lightData = lightData,
			dialog = dialog,
			generatorData = generatorData,
			encounterData = encounterData
		};
	}

	public int Medals {
		get { return medals; }
		set { medals = value; }
	}

	// create a new quest unit from a template
	public Unit CreateUnit(int hexID, Unit template)
	{
		// Works on a clone, so one template can spawn many units. Returns null when
		// unitData.AddUnit refuses the unit.
		Unit unit = template.Clone();
		unit.hexID = hexID;

		if (unitData.AddUnit(unit)) {
			if(unit.isAMech) {
				// New mechs start hibernating. UpdateReachableHexes treats a hibernating mech as a
				// hex that non-mechanical units can interact with.
				unit.hibernate = true;
			}
			return unit;
		}

		return null;
	}

	public void ClearHexIndicators()
	{
		// targetHexID is left unchanged here.
		canMoveHexIDs.Clear();
		canExtraMoveHexIDs.Clear();
		canTriggerHexIDs.Clear();
		canAttackHexIDs.Clear();
	}

	public void UpdateHexIndicators(int unitID, int actionPoints)
	{
		// Active stealth moves by its range and gives no bonus. Active defensive stance gives 0
		// and 0, so the unit has no move hexes.
		ClearHexIndicators();

		if (unitID != -1) {
			Unit unit = unitData.GetUnitByID(unitID);
			targetHexID = unit.hexID;

			if (unit.CanMove) {
				int steps, extraSteps;

				SpecialAbility stealthAbility = unit.GetSpecialAbility(SpecialAbility.Type.Stealth);
				SpecialAbility defensiveStance = unit.GetSpecialAbility(SpecialAbility.Type.DefensiveStance);

				if (stealthAbility != null && stealthAbility.active) {
					steps = stealthAbility.range;
					extraSteps = 0;
				}
				else if (defensiveStance != null && defensiveStance.active) {
					steps = extraSteps = 0;
				}
				else {
					steps = unit.moveRange;
					extraSteps = unit.moveBonus;
				}

				// The extra ring exists only with more than one action point, and it is sized
				// steps plus bonus. For example, moveRange 3 and moveBonus 2 with 2 action points
				// give 3 normal rings followed by 5 extra rings. With 1 action point there are no
				// extra rings.
				int maxExtraSteps = (actionPoints > 1) ? steps + extraSteps : 0;

				UpdateReachableHexes(unit, targetHexID, steps, maxExtraSteps);

				Player player = playerData.GetPlayerByID(unit.playerID);

				// For a unit not owned by a human player, targetHexID is cleared once reachability
				// has been computed.
				if (player.type != Player.Type.Human) {
					targetHexID = -1;
				}
			}

			if (unit.CanAttack) {
				// An attack hex needs line of sight and a living, non-hibernating unit owned by a
				// non-human player. Such a hex is removed from canTrigger, so no hex ends up both
				// triggerable and attackable.
				List<Hex> hexes = hexData.GetHexesInHexagon(targetHexID, unit.attackRange);

				foreach (Hex hex in hexes) {
					int hexID = hex.id;

					// unit is reassigned to each occupant in turn, so inside this loop it no
					// longer names the selected unit.
					unit = unitData.FindUnitByHexID(hexID);

					if (unit != null && hexData.CheckLineOfSight(targetHexID, hexID, null)) {
						Player player = playerData.GetPlayerByID(unit.playerID);

						if (player.type != Player.Type.Human && unit.Living && !unit.hibernate) {
							canAttackHexIDs.Add(hexID);
							canTriggerHexIDs.Remove(hexID);
						}
					}
				}
			}
		}
		else {
			targetHexID = -1;
		}
	}

	public void UpdateHexIndicatorsForSpecialAbility(int unitID, int actionPoints, SpecialAbility ability)
	{
		ClearHexIndicators();

		if (unitID != -1) {
			// All hexes within the ability's range are tested. A hibernating occupant counts only
			// if it is a mech.
			Unit unit = unitData.GetUnitByID(unitID);
			int originHexID = unit.hexID;

			List<Hex> hexes = hexData.GetHexesInHexagon(originHexID, ability.range);

			foreach (Hex hex in hexes) {
				int hexID = hex.id;

				Unit targetUnit = unitData.FindUnitByHexID(hexID);

				if (targetUnit != null) {
					Player targetPlayer = playerData.GetPlayerByID(targetUnit.playerID);
					bool isHuman = targetPlayer.type == Player.Type.Human;

					if (targetUnit.Living && (!targetUnit.hibernate || targetUnit.isAMech)) {
						switch (ability.type) {
							case SpecialAbility.Type.Tamper:
								if (!isHuman && targetUnit.tamperable) {
									canTriggerHexIDs.Add(hexID);
								}
								break;
							case SpecialAbility.Type.Repair:
								if (isHuman && targetUnit.repairable && targetUnit.health < targetUnit.maxHealth) {
									canTriggerHexIDs.Add(hexID);
								}
								break;
							case SpecialAbility.Type.Heal:
								// Heal skips the caster itself and mechanical units. Repair
								// instead requires repairable. Both require health below
								// maxHealth.
								if (isHuman && !targetUnit.mechanical && targetUnit.id != unitID && targetUnit.health < targetUnit.maxHealth) {
									canTriggerHexIDs.Add(hexID);
								}
								break;
							case SpecialAbility.Type.DoomSpin:
							case SpecialAbility.Type.LongShot:
							case SpecialAbility.Type.RocketLaunch:
							case SpecialAbility.Type.BazookaLaunch:
							case SpecialAbility.Type.ShieldBash:
							case SpecialAbility.Type.SmokeGrenade:
								if (!isHuman && hexData.CheckLineOfSight(originHexID, hexID, null)) {
									canAttackHexIDs.Add(hexID);
								}
								break;
							case SpecialAbility.Type.DashAndSmash:
								if (!isHuman && hex.los) {
									// The path includes the start hex, so range r allows up to r+1
									// entries. For example, with range 2, a path of start, a, b
									// has 3 entries and is accepted, while a path to an adjacent
									// hex has 2.
									List<int> path = FindPath(unitID, hexID, Pathfinding.MoveToInteractCost(this, unitID, hexID));
									if(path != null && path.Count > 1 && path.Count <= ability.range + 1) {
										canAttackHexIDs.Add(hexID);
									}
								}
								break;
							case SpecialAbility.Type.Decoy:
								break;
							// Any ability not listed here targets every living occupant, whoever
							// owns it.
							default:
								canAttackHexIDs.Add(hexID);
								break;
						}
					}
				}
				else {
					// can decoy even if the unit isn't there
					if (ability.type == SpecialAbility.Type.Decoy && !hex.empty && hex.los && hexData.GetHexHeight(hex) == 0.0f) {
						// Decoy can target only unoccupied hexes that are not empty, are in line
						// of sight and have height 0. On occupied hexes Decoy adds nothing.
						canAttackHexIDs.Add(hexID);
					}
				}
			}
		}
	}

	public int FindAvailableHex(int hexID)
	{
		// Checks only the hex and one ring of traversable neighbours. It returns the first free
		// one, or -1 if all are occupied.
		Unit unit = unitData.FindUnitByHexID(hexID);

		if (unit == null) {
			return hexID;
		}

		List<Hex> neighbours = hexData.GetTraversableNeighbours(hexData.GetHex(hexID));

		foreach (Hex neighbour in neighbours) {
			Unit neighbourUnit = unitData.FindUnitByHexID(neighbour.id);

			if (neighbourUnit == null) {
				return neighbour.id;
			}
		}

		return -1;
	}

	public List<int> FindPath(int unitID, int hexID, EdgeCost cost = null, Neighbours neighbours = null)
	{
		Unit unit = unitData.GetUnitByID(unitID);

		if (unit == null) {
			return null;
		}

		// Returns null if the unit or either hex cannot be found. Without overrides it uses the
		// unit's move cost and traversable neighbours only.
		Hex startHex = hexData.GetHex(unit.hexID);
		Hex targetHex = hexData.GetHex(hexID);

		if (startHex == null || targetHex == null) {
			return null;
		}

		// default pathfinding uses the unit's pathfinding cost and traversibility
		cost = cost ?? Pathfinding.MoveToCost(this, unitID, hexID);
		neighbours = neighbours ?? new Neighbours(hexData.GetTraversableNeighbours);
		Heuristic distanceHeuristic = new Heuristic(hexData.GetDistance);

		List<Hex> path = AStar.Compute(startHex, targetHex, distanceHeuristic, cost, neighbours);
		List<int> ids = new List<int>(path.Count + 1);
		// The start id comes first, so Count - 1 is the number of steps. A path to an adjacent hex
		// has Count 2.
		ids.Add(startHex.id);

		foreach (Hex hex in path) {
			ids.Add(hex.id);
		}

		return ids;
	}

	public bool MoveTowards(int unitID, int hexID, string moveAnim = null, List<float> speedScale = null)
	{
		Unit unit = unitData.GetUnitByID(unitID);
		// Pursuit cost combined with plain GetNeighbours lets the route pass through hexes the
		// unit cannot enter. The loop below stops at the first such hex.
		List<int> path = FindPath(unitID, hexID, Pathfinding.PursuitCost(this, unitID, hexID), new Neighbours(hexData.GetNeighbours));
		List<int> newPath = new List<int>(path.Count);

		EventManager em = EventManager.Instance;

		if (path.Count > 1 && unit.CanMove) {
			List<Hex> initialFootprint = hexData.GetHexesInHexagon(unit.hexID, unit.footprintSize);

			// The final hex is never entered. For example, with moveRange 3 and a 10-entry path,
			// steps is 4 and the unit advances at most 3 hexes. With a 3-entry path, steps is 2
			// and the unit stops at path[1], next to the target.
			int steps = System.Math.Min(unit.moveRange + 1, path.Count - 1);

			int i;
			for (i = 1; i < steps; i++) {
				// Only hexes newly covered by the footprint are tested. Each must be non-empty,
				// traversable and at the same height as the first hex of the starting footprint.
				List<Hex> newFootprint = hexData.GetHexesInHexagon(path[i], unit.footprintSize);
				newFootprint.RemoveAll(delegate(Hex hex) {
					return initialFootprint.Contains(hex);
				});
				bool isBlocked = false;

				foreach (Hex hex in newFootprint) {
					if (hex.empty || !hex.traversable || hexData.CompareHexHeight(initialFootprint[0], hex) != 0) {
						isBlocked = true;
						break;
					}

					int pathPreviousHexID = path[i - 1];

					Unit otherUnit = unitData.FindUnitByHexID(hex.id);
					if (otherUnit != null) {
						// Walking into a hidden enemy reveals it. The mover stops on the previous
						// hex if it has advanced at all, and the method returns whether it moved.
						if (unit.playerID != otherUnit.playerID && otherUnit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth)) {
							otherUnit.ToggleSpecialAbility(SpecialAbility.Type.Stealth);

							if (i > 1) {
								unitData.MoveUnit(unitID, pathPreviousHexID);
								em.SendEvent(new UnitMoveResponse(0, id, unitID, pathPreviousHexID, newPath, moveAnim, speedScale)); // id = questID
							}

							em.SendEvent(new BreakStealthResponse(0, id, unitID, otherUnit.id)); // id = questID

							return (i > 1);
						}

						isBlocked = true;
						break;
					}
				}

				if (isBlocked) {
					break;
				}

				newPath.Add(path[i]);
			}

			// i is either the first blocked index or steps, so path[i - 1] is the last hex
			// accepted. newPath holds exactly the hexes after the start. If i stays 1, nothing
			// moves and the method returns false.
			if (i > 1) {
				int pathLastHexID = path[i - 1];
				unitData.MoveUnit(unitID, pathLastHexID);
				em.SendEvent(new UnitMoveResponse(0, id, unitID, pathLastHexID, newPath, moveAnim, speedScale)); // id = questID

				return true;
			}
		}

		return false;
	}

	public void ResetActionPoints(int playerID)
	{
		// Only units that CanAct are refilled. All other units keep their current action points.
		List<Unit> units = unitData.FindSortedUnitsByPlayerID(playerID);

		foreach (Unit unit in units) {
			if (unit.CanAct) {
				unit.actionPoints = unit.actionPointsPerTurn;
			}
		}
	}

	public Unit FindNextUnit(int playerID)
	{
		// Returns the first unit in sorted order that has action points and is awake.
		List<Unit> units = unitData.FindSortedUnitsByPlayerID(playerID);

		foreach (Unit unit in units) {
			if (unit.actionPoints > 0 && !unit.hibernate) {
				return unit;
			}
		}

		return null;
	}

	public Unit FindNextUnit(int playerID, Unit lastUnit)
	{
		// Searches after lastUnit, then tries units[0], then does a full scan. For example, if the
		// units are A, B and C, lastUnit is C and only B can act, both earlier steps fail and the
		// full scan returns B. If lastUnit is not in the list, the first step finds nothing.
		List<Unit> units = unitData.FindSortedUnitsByPlayerID(playerID);

		Unit nextUnit = null;
		bool foundLastUnit = false;

		foreach (Unit unit in units) {
			if (foundLastUnit && unit.actionPoints > 0 && !unit.hibernate) {
				nextUnit = unit;
				break;
			}
			else if (unit.id == lastUnit.id) {
				foundLastUnit = true;
			}
		}

		if (nextUnit == null) {
			Unit firstUnit = units[0];
			if (firstUnit != null && firstUnit.actionPoints > 0 && !firstUnit.hibernate) {
				nextUnit = firstUnit;
			}
		}

		// wraps around again
		if (nextUnit == null) {
			nextUnit = FindNextUnit(playerID);
		}

		return nextUnit;
	}

	public bool HasPlayableUnits(int playerID)
	{
		List<Unit> units = unitData.FindSortedUnitsByPlayerID(playerID);

		foreach (Unit unit in units) {
			// A temporarily hibernating unit counts as playable even while it hibernates.
			if ((unit.CanAct && !unit.hibernate) || 
				(unit.hibernate && unit.temporaryHibernate)) {
				return true;
			}
		}

		return false;
	}

	public List<Unit> FindUnitsByType(Player.Type type)
	{
		List<Unit> units = new List<Unit>();
		// Concatenates each player's sorted units in the order GetPlayersByType returns the
		// players.
		List<Player> players = playerData.GetPlayersByType(type);

		foreach (Player player in players) {
			units.AddRange(unitData.FindSortedUnitsByPlayerID(player.id));
		}

		return units;
	}

	public void AttackUnit(Unit attacker, Unit target, int damage, string attackName = "")
	{
		EventManager em = EventManager.Instance;

		int attackerID = attacker.id;
		int targetID = target.id;

		// The attacker's stealth breaks unless stealthLock is set. Its defensive stance always
		// ends.
		if (attacker.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !attacker.stealthLock) {
			attacker.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			em.SendEvent(new ToggleStealthResponse(0, id, attackerID, false)); // id = questID
		}

		if (attacker.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance)) {
			attacker.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance);
			em.SendEvent(new ToggleDefensiveStanceResponse(0, id, attackerID, false)); // id = questID
		}

		if (target.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance)) {
			// Defensive stance takes a quarter of the damage, and the cast truncates the result.
			// For example, 10 health and 5 damage give 8.75, which becomes 8. DamageUnit rounds
			// instead and would give 9.
			target.health = (int)System.Math.Max(0.0f, target.health - (damage * 0.25f));
		}
		else {
			target.health = System.Math.Max(0, target.health - damage);
		}
		// The response carries the target's health after damage, and it is sent before any stealth
		// change or destruction events.
		em.SendEvent(new UnitAttackResponse(0, id, attackerID, targetID, target.health, attackName)); // id = questID

		// The target's own stealthLock keeps its stealth, as in DamageUnit.
		if (target.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !target.stealthLock) {
			target.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			em.SendEvent(new ToggleStealthResponse(0, id, targetID, false)); // id = questID
		}

		if (target.IsDead) {
			DestroyUnit(target, attacker.id, false, true);
		}

		// hax
		if (attacker.PrefabName.IndexOf("grenader", StringComparison.OrdinalIgnoreCase) >= 0) {
			List<Hex> hexes = hexData.GetNeighbours(target.hexID);

			foreach (Hex hex in hexes) {
				Unit otherTarget = unitData.FindUnitByHexID(hex.id);
				if (otherTarget != null && otherTarget.Living && !otherTarget.hibernate && attacker.playerID != otherTarget.playerID) {
					DamageUnit(otherTarget, damage, attackerID, true, true);
				}
			}
		}
	}

	public void AttackUnit(Unit attacker, Unit target)
	{
		// Uses the attacker's base damage and an empty attack name.
		AttackUnit(attacker, target, attacker.damage);
	}

	public void AttackHex(Unit attacker, Hex hex, string attackName = "")
	{
		EventManager em = EventManager.Instance;

		if (attacker.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !attacker.stealthLock) {
			attacker.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			em.SendEvent(new ToggleStealthResponse(0, id, attacker.id, false)); // id = questID
		}

		if (attacker.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance)) {
			attacker.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance);
			em.SendEvent(new ToggleDefensiveStanceResponse(0, id, attacker.id, false)); // id = questID
		}

		// No damage is applied here. Only the attacker's stealth and stance are updated before the
		// hex attack is announced.
		em.SendEvent(new HexAttackResponse(0, id, attacker.id, hex.id, attackName));
	}

	public void DamageUnit(Unit target, int damage, int attackerID = -1, bool playDeathAnim = false, bool sendOnDeath = true)
	{
		// A null or already dead target is ignored, so repeated damage never destroys a unit
		// twice.
		if (target == null || target.IsDead) {
			return;
		}
		
		EventManager em = EventManager.Instance;

		if (target.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance)) {
			target.health = (int)System.Math.Max(0.0f, Mathf.Round(target.health - (damage * 0.25f)));
		}
		else {
			target.health = System.Math.Max(0, target.health - damage);
		}

		if (target.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !target.stealthLock) {
			target.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			em.SendEvent(new ToggleStealthResponse(0, id, target.id, false)); // id = questID
		}
		
		if (target.IsDead) {
			// A surviving unit gets a DamageUnitResponse. A killed unit gets only the destroy
			// events from DestroyUnit.
			DestroyUnit(target, attackerID, playDeathAnim, sendOnDeath);
		}
		else {
			em.SendEvent(new DamageUnitResponse(0, id, attackerID, target.id, damage));
		}
	}

	public void DestroyUnit(Unit unit, int attackerID, bool playDeathAnim = false, bool sendOnDeath = true)
	{
		unit.health = 0;
		
		EventManager em = EventManager.Instance;

		// The destroy response is sent before any removal happens.
		em.SendEvent(new DestroyUnitResponse(0, id, unit.id, attackerID, playDeathAnim, sendOnDeath));

		// mech car logic
		if(unit.isAMech && !unit.hibernate) {
			Unit driver = unitData.GetUnitByMechID(unit.id);
			em.SendEvent(new ExitMechRequest(0, id, driver.id, true)); // must eject, signal the car robot to die after
		}
		else {
			unitData.RemoveUnit(unit.id);
		}

		// The generator is triggered before it is removed, because its lookup is by unit id.
		generatorData.TriggerOnUnit(unit.id, new UnitDestroyTriggerEvent(this, unit)); // destroy event

		generatorData.RemoveGeneratorByUnitID(unit.id, false);
	}

	private void UpdateReachableHexes(Unit unit, int hexID, int steps, int extraSteps)
	{
		// Expands ring by ring. For example, with steps 3 and extraSteps 5, rings 1 to 3 fill
		// stepSet and rings 4 to 8 fill extraStepSet.
		HashSet<Hex> stepSet = new HashSet<Hex>();
		HashSet<Hex> extraStepSet = new HashSet<Hex>();

		Hex startHex = hexData.GetHex(hexID);
		HashSet<Hex> hexesToCheck = new HashSet<Hex>();
		hexesToCheck.Add(startHex);

		// do a full iteration first
		while ((steps > 0) || (extraSteps > 0)) {
			// Each frontier is the ring just found. Subtracting the earlier sets keeps the search
			// from going back over hexes already visited.
			hexesToCheck = FindTraversableNeighbours(unit, hexesToCheck);

			if (steps > 0) {
				hexesToCheck.ExceptWith(stepSet);
				stepSet.UnionWith(hexesToCheck);
				--steps;
			}
			else if (extraSteps > 0) {
				hexesToCheck.ExceptWith(stepSet);
				hexesToCheck.ExceptWith(extraStepSet);
				extraStepSet.UnionWith(hexesToCheck);
				--extraSteps;
			}
		}

		// The start hex is not in stepSet during the search, so ring 2 can re-add it. Removing it
		// here keeps the unit's own hex out of the move lists.
		stepSet.Remove(startHex);
		extraStepSet.Remove(startHex);

		// add only adjacent occuptied hexes for each hex in stepSet
		HashSet<Hex> hexesToRemove = new HashSet<Hex>();
		// Friendly units can be walked through but cannot be stopped on. Hexes occupied by a unit
		// or holding an interactive generator are dropped from the reachable set.
		foreach (Hex hex in stepSet) {
			hexID = hex.id;
			if (unitData.FindUnitByHexID(hexID) == null) {
				Generator generator = generatorData.GetGeneratorByHexID(hexID);
				if (generator == null || !generator.Interactive) {
					canMoveHexIDs.Add(hexID);
				} else {
					hexesToRemove.Add(hex);
				}
			}
			else {
				hexesToRemove.Add(hex);
			}
		}
		stepSet.ExceptWith(hexesToRemove);

		// add only adjacent occuptied hexes for each hex in extraStepSet
		hexesToRemove = new HashSet<Hex>();
		foreach (Hex hex in extraStepSet) {
			hexID = hex.id;
			if (unitData.FindUnitByHexID(hexID) == null) {
				Generator generator = generatorData.GetGeneratorByHexID(hexID);
				if (generator == null || !generator.Interactive) {
					canExtraMoveHexIDs.Add(hexID);
				} else {
					hexesToRemove.Add(hex);
				}
			}
			else {
				hexesToRemove.Add(hex);
			}
		}
		extraStepSet.ExceptWith(hexesToRemove);

		// safety? -- failsafe could return no reachable hexes
		stepSet.Add(startHex);

		// unite all sets for neighbour finding
		hexesToCheck = new HashSet<Hex>(stepSet);
		// Interaction candidates are all reachable hexes plus their traversable neighbours,
		// whether occupied or not.
		hexesToCheck.UnionWith(extraStepSet);
		hexesToCheck.UnionWith(FindNeighbours(stepSet));
		hexesToCheck.UnionWith(FindNeighbours(extraStepSet));

		foreach (Hex hex in hexesToCheck) {
			hexID = hex.id;
			// An interactive generator counts for a unit that is not a mech. A hibernating mech
			// counts for a unit that is neither a mech nor mechanical. A candidate within distance
			// 1 is accepted without pathfinding; any farther one needs a path of more than one
			// entry.
			Generator generator = generatorData.GetGeneratorByHexID(hexID);
			Unit otherUnit = unitData.FindUnitByHexID(hexID);

			if ((generator != null && generator.Interactive && !unit.isAMech) ||
				(otherUnit != null && otherUnit.isAMech && otherUnit.hibernate && !unit.isAMech && !unit.mechanical)) { // info on unit

				// first check distance because it's faster than costing
				if (hexData.GetDistance(hex.id, unit.hexID) <= 1) {
					canTriggerHexIDs.Add(hexID);
				}
				else {
					List<int> path = FindPath(unit.id, hexID, Pathfinding.MoveToInteractCost(this, unit.id, hexID));
					if (path.Count > 1) { // if more than one hex
						canTriggerHexIDs.Add(hexID);
					}
				}
			}

			// A webbed unit keeps no trigger hex except its own.
			if (unit.web > 0 && hexID != unit.hexID) {
				canTriggerHexIDs.Remove(hexID);
			}
		}
	}

	private HashSet<Hex> FindTraversableNeighbours(Unit unit, HashSet<Hex> hexes)
	{
		// Neighbours occupied by the unit's own player pass, while enemy-occupied ones block. The
		// input hexes are excluded from the result.
		HashSet<Hex> neighbours = new HashSet<Hex>();

		foreach (Hex hex in hexes) {
			List<Hex> newNeighbours = hexData.GetTraversableNeighbours(hex);

			foreach (Hex newNeighbour in newNeighbours) {
				Unit otherUnit = unitData.FindUnitByHexID(newNeighbour.id);

				if (otherUnit == null || otherUnit.playerID == unit.playerID) {
					neighbours.Add(newNeighbour);
				}
			}
		}

		neighbours.ExceptWith(hexes);

		return neighbours;
	}

	private HashSet<Hex> FindNeighbours(HashSet<Hex> hexes)
	{
		// Ignores occupancy, unlike FindTraversableNeighbours, and excludes the input hexes.
		HashSet<Hex> neighbours = new HashSet<Hex>();

		foreach (Hex hex in hexes) {
			List<Hex> newNeighbours = hexData.GetTraversableNeighbours(hex);
			neighbours.UnionWith(newNeighbours);
		}

		neighbours.ExceptWith(hexes);

		return neighbours;
	}
}
