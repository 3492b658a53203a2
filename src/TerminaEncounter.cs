/*
 * Scripts a boss unit's turns as a state machine stepped from Update. Start finds the boss on
 * terminaHexID and switches off its own FSM. Each Update refills its action points and steps
 * through states until they run out; check states only pick the next state, while every action
 * state spends a full turn's points. When health falls to half in sequence 1, the boss is replaced
 * on the same hex by a unit built from frenzyTemplate and sequence 2 begins, in which it jumps,
 * hides its hex and alternates ranged attacks with fatigue. Visuals go out as SendMessageResponse
 * events aimed at a TerminaBehaviour component.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class TerminaEncounter : Encounter
{
	/// <summary>
	/// Connection fired on the boss's generator at the sequence change, while the old unit still
	/// exists.
	/// </summary>
	public string beginTransformConnection;
	/// <summary>
	/// Template for the replacement unit; its playerID and health are overwritten from the current
	/// boss before use, so the template object itself is changed.
	/// </summary>
	public Unit frenzyTemplate;
	private Unit unit;
	private Unit target;
	private State state;
	/// <summary>
	/// 1 before the transformation, 2 after; it picks the branch taken in FindMeleeTarget,
	/// DoRangedAttack and DoJumpAction.
	/// </summary>
	public int sequence;
	/// <summary>
	/// Start reads unit fields straight after this lookup, so a unit must stand on this hex.
	/// </summary>
	public int terminaHexID = -1;
	public int meleeAttackDamage = 100;

	public static TerminaEncounter Create()
	{
		return ScriptableObject.CreateInstance<TerminaEncounter>();
	}
	
	public override void Start()
	{
		sequence = 1;
		state = State.CheckMelee;
		unit = quest.unitData.FindUnitByHexID(terminaHexID);
		// The encounter drives the unit itself, so its own state machine is switched off.
		unit.fsmEnabled = false;
	}
	
	public override void Update()
	{
		// First see if unit is dead
		if(unit.IsDead)
		{
			IsFinished = true;
			return;
		}
		// Health is cast to float so the ratio keeps its fraction: 50 of 100 gives 0.5 and
		// triggers the change, 51 does not. Setting sequence to 2 makes it happen once.
		if(sequence == 1 && (float)unit.health / (float)unit.maxHealth <= 0.5f)
		{
			sequence = 2;
			EventManager eventManager = EventManager.Instance;
			int oldID = unit.id;
			int hexID = unit.hexID;
						
			// The replacement keeps owner and current health, so a boss at 50 of 100 gives a new
			// unit at 50.
			frenzyTemplate.playerID = unit.playerID;
			frenzyTemplate.health = unit.health;
			
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, oldID, "StopCharging", null, true, "TerminaBehaviour"));
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, oldID, "SaveRotation", null, false, "TerminaBehaviour"));
			quest.generatorData.TriggerOnUnit(oldID, new SystemTriggerEvent(quest), beginTransformConnection);
			quest.unitData.RemoveUnit(oldID);
			eventManager.SendEvent(new DestroyUnitResponse(0, quest.id, oldID, -1, false, false));
			// The new unit gets a new id, so the generator bound to the old id is repointed below
			// to keep its reactions following the boss.
			unit = quest.CreateUnit(hexID, frenzyTemplate);
			unit.scale = new Vector3(1.5f, 1.5f, 1.5f);
			unit.fsmEnabled = false;
			
			UnitGenerator generator = quest.generatorData.GetGeneratorByUnitID(oldID);
			if(generator != null)
			{
				generator.unitID = unit.id;
			}
			
			eventManager.SendEvent(new SpawnUnitResponse(0, quest.id, hexID, hexID, unit, false, true, false));
			
			// Restores the rotation saved from the old unit before it was removed, so the swap
			// keeps the boss's facing.
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "LoadRotation", null, false, "TerminaBehaviour"));
			
			state = State.CheckMelee;
		}
			
		// If actionPointsPerTurn is zero or less the loop never runs; otherwise it ends once an
		// action state has spent the full turn.
		unit.actionPoints = unit.actionPointsPerTurn;
		while (unit.actionPoints > 0)
		{
			switch(state)
			{
			case State.CheckMelee:
				FindMeleeTarget();
				break;
			case State.CheckRanged:
				FindRangedTarget();
				break;
			case State.MeleeAttack:
				DoMeleeAttack();
				break;
			case State.RangedAttack:
				DoRangedAttack();
				break;
			case State.Jumping:
				DoJumpAction();
				break;
			case State.Charging:
				ChargeUp();
				break;
			case State.Fatigued:
				BeFatigued();
				break;
			}
		}
	}
	
	private void FindMeleeTarget()
	{
		// Stop being fatigued first
		EventManager.Instance.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StopFatigued", null, true, "TerminaBehaviour"));

		// Initial thoughts are that we look for targets to melee in
		foreach(Unit u in quest.FindUnitsByType(Player.Type.Human))
		{
			// Only an adjacent human unit, at distance 1, can be meleed; the first one found is
			// taken.
			int distance = quest.hexData.GetDistance(unit.hexID, u.hexID);
			if(distance == 1)
			{
				target = u;
				break;
			}
		}

		if(target != null)
		{
			state = State.MeleeAttack;
		}
		else
		{
			// With nothing adjacent, sequence 1 tries a ranged shot first, while sequence 2 always
			// jumps.
			state = sequence == 1 ? State.CheckRanged : State.Jumping;
		}
	}
	
	private void FindRangedTarget()
	{
		foreach(Unit u in quest.FindUnitsByType(Player.Type.Human))
		{
			// Any human in line of sight is enough here; the unit actually shot is chosen afresh
			// in DoRangedAttack.
			if(quest.hexData.CheckLineOfSight(unit.hexID, u.hexID, null))
			{
				target = u;
				break;
			}
		}

		if(target != null)
		{
			// Charging spends a whole turn, so the shot lands on the boss's next turn.
			state = State.Charging;
		}
		else
		{
			state = State.Jumping;
		}
	}
	
	private void DoMeleeAttack()
	{
		quest.AttackUnit(unit, target, meleeAttackDamage, "MeleeAttack");
		target = null;
		// Melee ends the turn and is followed by a jump.
		unit.actionPoints -= unit.actionPointsPerTurn;
		state = State.Jumping;
	}
	
	private void DoRangedAttack()
	{
		// Send response to pan to unit hit
		// Send response to play shoot animation
		// On complete:
		// Send response to stop shoot animation
		// Apply damage to hit unit
		// Send response to resume camera control
		EventManager eventManager = EventManager.Instance;
		eventManager.SendEvent(new CameraTargetResponse(0, quest.id, unit.id, 0f, 0f));
		eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StopCharging", null, true, "TerminaBehaviour"));
		// In sequence 2 the boss fires from its jump: the hex hidden during the jump becomes
		// visible and walkable again.
		if(sequence == 2)
		{
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "HideShadowEffect", null, true, "TerminaBehaviour"));
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "JumpLand", null, true, "TerminaBehaviour"));
			Hex hex = quest.hexData.GetHex(unit.hexID);
			hex.los = true;
			hex.traversable = true;
			eventManager.SendEvent(new LineOfSightResponse(0, quest.id, hex.id, hex.los));
			eventManager.SendEvent(new TraverseResponse(0, quest.id, hex.id, hex.traversable));
		}

		// First, find the closest Human unit
		Unit closest = null;
		// bestDistance is unused for the first unit because closest is still null; after that a
		// strictly nearer unit wins, so ties keep the earlier one.
		int bestDistance = 0;
		foreach(Unit u in quest.FindUnitsByType(Player.Type.Human))
		{
			int distance = quest.hexData.GetDistance(unit.hexID, u.hexID);
			if(closest == null || distance < bestDistance)
			{
				closest = u;
				bestDistance = distance;
			}
		}

		// Now attack that unit or the hex in front of the unit
		if(closest != null)
		{
			Hex hex = null;
			List<Hex> hexes;
			// The out list holds hexes on the line toward the target; the walk stops at the first
			// living NPC unit, which becomes the target, or at the first raised hex, which takes
			// the shot.
			quest.hexData.CheckLineOfSight(unit.hexID, closest.hexID, out hexes);
			foreach(Hex h in hexes)
			{
				Unit u = quest.unitData.FindUnitByHexID(h.id);
				if(u != null && u.Living)
				{
					Player p = quest.playerData.GetPlayerByID(u.playerID);
					if(p.type == Player.Type.NPC)
					{
						closest = u;
						break;
					}
				}
				
				if(quest.hexData.GetHexHeight(h) > 0)
				{
					hex = h;
					break;
				}
			}

			if(hex != null)
			{
				quest.AttackHex(unit, hex, "RangedAttack");
			}
			else
			{
				// Ranged hits use the unit's own damage, not meleeAttackDamage.
				quest.AttackUnit(unit, closest, unit.damage, "RangedAttack");
			}
		}
		
		// Sequence 1 goes back to melee checks; sequence 2 plays fatigue and loses its next turn
		// in Fatigued.
		if(sequence == 1)
		{
			state = State.CheckMelee;
		}
		else
		{
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StartFatigued", null, true, "TerminaBehaviour"));
			state = State.Fatigued;
		}
		eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 1f, 0f));
		unit.actionPoints -= unit.actionPointsPerTurn;
	}
	
	private void DoJumpAction()
	{
		EventManager eventManager = EventManager.Instance;
		System.Random rng = new System.Random();
		List<Hex> candidateHexes = quest.hexData.GetHexesInHexagon(unit.hexID, unit.visibleRange);
		List<Unit> humanUnits = quest.FindUnitsByType(Player.Type.Human);
		Hex bestHex = null;
		Hex possibleHex = null;
		// Candidates are drawn in random order without repeats. A hex must be flat, free of units,
		// traversable and not empty; one seeing a human becomes possibleHex, and if it is also in
		// the distance band it becomes bestHex. Later qualifying draws overwrite both, so the last
		// one drawn wins.
		while(candidateHexes.Count > 0)
		{
			int index = rng.Next(0, candidateHexes.Count);
			Hex candidate = candidateHexes[index];
			candidateHexes.RemoveAt(index);
			
			bool validHeight = quest.hexData.GetHexHeight(candidate).AlmostEqual(0);
			bool isUnoccupied = quest.unitData.FindUnitByHexID(candidate.id) == null;
			int distanceFromTermina = quest.hexData.GetDistance(unit.hexID, candidate.id);
			// Distances 2 to 5 count; a hex at 1 or 6 can only become possibleHex.
			bool validDistance = distanceFromTermina > 1 && distanceFromTermina < 6;
			if (!(validHeight && isUnoccupied && candidate.traversable && !candidate.empty))
			{
				continue;
			}
			
			foreach (Unit u in humanUnits)
			{
				if (quest.hexData.CheckLineOfSight(candidate.id, u.hexID, null))
				{
					if (validDistance)
					{
						bestHex = candidate;
						break;
					}
					possibleHex = candidate;
				}
			}
		}
		// A hex in the distance band is preferred; with none found, the boss stays put, spends its
		// turn and stays in Jumping.
		bestHex = bestHex ?? possibleHex;
		if (bestHex != null)
		{
			// The teleport responses below read unit.hexID after this move.
			quest.unitData.MoveUnit(unit.id, bestHex.id);
			if(sequence == 1)
			{
				eventManager.SendEvent(new CameraTargetResponse(0, quest.id, unit.id, 0f, 0f));
				eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "JumpUp", null, true, "TerminaBehaviour"));
				eventManager.SendEvent(new UnitTeleportResponse(0, quest.id, unit.id, unit.hexID));
				eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "JumpLand", null, true, "TerminaBehaviour"));
				eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 1.5f, 0f));
				state = State.CheckMelee;
			}
			else
			{
				eventManager.SendEvent(new CameraTargetResponse(0, quest.id, unit.id, 0f, 0f));
				eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "JumpUp", null, true, "TerminaBehaviour"));
				eventManager.SendEvent(new UnitTeleportResponse(0, quest.id, unit.id, unit.hexID));
				eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "ShowShadowEffect", null, true, "TerminaBehaviour"));
				eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 1.5f, 0f));
				// In sequence 2 the boss stays airborne: its landing hex blocks sight and movement
				// until DoRangedAttack restores it.
				Hex hex = quest.hexData.GetHex(unit.hexID);
				hex.los = false;
				hex.traversable = false;
				eventManager.SendEvent(new LineOfSightResponse(0, quest.id, hex.id, hex.los));
				eventManager.SendEvent(new TraverseResponse(0, quest.id, hex.id, hex.traversable));
				state = State.RangedAttack;
			}
		}
		unit.actionPoints -= unit.actionPointsPerTurn;
	}

	private void ChargeUp()
	{
		EventManager eventManager = EventManager.Instance;
		eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StartCharging", null, true, "TerminaBehaviour"));
		// Target is cleared; DoRangedAttack picks the nearest human itself.
		target = null;
		unit.actionPoints -= unit.actionPointsPerTurn;
		state = State.RangedAttack;
	}
	
	private void BeFatigued()
	{
		// Fatigue costs a full turn, then the cycle restarts with a melee check, which sends
		// StopFatigued.
		unit.actionPoints -= unit.actionPointsPerTurn;
		state = State.CheckMelee;
	}
	
	private enum State
	{
		CheckMelee = 0,
		CheckRanged,
		Jumping,
		Charging,
		MeleeAttack,
		RangedAttack,
		Fatigued
	}
}
