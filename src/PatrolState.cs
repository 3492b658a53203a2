/*
 * Moves an AI unit up to one turn's worth of steps toward its current patrol hex, and switches to
 * attack, pursuit or kamikaze states when those events arrive. StartAction stores the quest that
 * PatrolEdgeCost reads, so the cost function only works during or after that call. The path is
 * first scored so that blocked hexes are costly, then walked step by step. The walk stops early at
 * obstacles or any occupant and reveals a stealthed enemy it finds on the way.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatrolState : FSMState
{
	private Quest quest;
	private int waypointID;
    
    public PatrolState(int unitID) : base (unitID)
	{
		RegisterTransition<FindAttackTargetEvent>(evt => new AttackState(UnitID, evt.targetID));
		RegisterTransition<FindPursuitTargetEvent>(evt => new PursuitState(UnitID, evt.targetID));
		RegisterTransition<FindKamikazeTargetEvent>(evt => new KamikazeState(UnitID));
    }
	
	/// <summary>
	/// Blocked steps get hexGrid.Length as a heavy cost rather than being left out, so StartAction
	/// checks each step again. The waypoint is tested first, so it costs 1 even when it is occupied
	/// or untraversable.
	/// </summary>
	private int PatrolEdgeCost(Hex hex0, Hex hex1) 
	{
		if (hex1.id == waypointID)
		{
			return 1;
		}
		
		if (hex1.empty || !hex1.traversable)
		{
			return quest.hexData.hexGrid.Length;
		}

		if (quest.hexData.CompareHexHeight(hex0, hex1) != 0)
		{
			return quest.hexData.hexGrid.Length;
		}
 

		Unit unit = quest.unitData.FindUnitByHexID(hex1.id);
		if (unit == null)
		{
			return 1;
		}
		
		Unit mover = quest.unitData.GetUnitByID(UnitID);
		
		if (unit.playerID == mover.playerID)
		{
			return quest.hexData.hexGrid.Length;
		}
		
		if (unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
		{
			// this hex is occupied, but by a stealthed enemy
			return 1;
		}
		
		return quest.hexData.hexGrid.Length;
	}

    public override void StartAction(Quest quest)
	{
		this.quest = quest;
		
		Unit unit = quest.unitData.GetUnitByID(UnitID);
		List<Unit> humans = quest.FindUnitsByType(Player.Type.Human);
		
		// give up if patrolRange was set and ALL humans are outside that range
		if (unit.patrolRange >= 0)
		{
			// With no humans, minDistance stays int.MaxValue and the unit never moves; a negative
			// patrolRange skips this check entirely.
			int minDistance = int.MaxValue;
			foreach (Unit human in humans)
			{
				minDistance = System.Math.Min(minDistance, quest.hexData.GetDistance(human.hexID, unit.hexID));
			}
			
			if (minDistance > unit.patrolRange)
			{
				return;
			}
		}
        
        waypointID = unit.PatrolHexID;
		
		// we've reached the last waypoint, for now: just wait...
		if (waypointID == unit.hexID)
		{
			unit.PatrolTargetReached();
			return;
		}

		List<int> path = quest.FindPath(UnitID, waypointID, PatrolEdgeCost, quest.hexData.GetNeighbours);
		if (path == null)
		{
			return;
		}

		// Collects the hexes actually stepped onto, leaving out the start hex, for
		// UnitMoveResponse.
		List<int> processedPath = new List<int>(path.Count);
		EventManager eventManager = EventManager.Instance;
		if (path.Count > 1 && unit.CanMove)
		{
			// Index 0 is the start, so moveRange steps reach index moveRange. Example: moveRange 3
			// on a 10-hex path gives reachLimit 4, the indices 1 to 3.
			int reachLimit = System.Math.Min(unit.moveRange + 1, path.Count);
			Hex prevHex = quest.hexData.GetHex(path[0]);
			
			int targetIndex = 1;
			for (; targetIndex < reachLimit; targetIndex++)
			{
				Hex hex = quest.hexData.GetHex(path[targetIndex]);
				if (hex.empty || !hex.traversable || quest.hexData.CompareHexHeight(prevHex, hex) != 0)
				{
					break;
				}
				
				// The last accepted hex, where the unit halts if this step reveals a stealthed
				// enemy.
				int stopHexID = path[targetIndex - 1];
				Unit target = quest.unitData.FindUnitByHexID(hex.id);
				if (target != null)
				{
					if (unit.playerID != target.playerID && target.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
					{
						target.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
					
						// If the enemy sits on path[1], the unit stays where it is and only the
						// reveal is sent.
						if (targetIndex > 1)
						{	
							if (waypointID == stopHexID)
							{
								unit.PatrolTargetReached();
							}
				    
							quest.unitData.MoveUnit(UnitID, stopHexID);
							eventManager.SendEvent(new UnitMoveResponse(0, quest.id, UnitID, stopHexID, processedPath));
						}
				
						eventManager.SendEvent(new BreakStealthResponse(0, quest.id, UnitID, target.id));
						return;
					}
					else
					{
						// Any other occupant, whether a friend or a visible enemy, ends the walk
						// before its hex.
						break;
					}
				}
				
				processedPath.Add(path[targetIndex]);
			}
			
			if (targetIndex == 1)
			{
				// CanMove can return true (other actions available) but we can't reach our target
				return;
			}
			
			// Example: moveRange 3 on a clear 10-hex path leaves targetIndex at 4, so the unit
			// ends on path[3].
			int lastHexID = path[targetIndex - 1];
		    Unit enemy = quest.unitData.FindUnitByHexID(lastHexID);
			if (enemy != null && unit.playerID != enemy.playerID && enemy.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
			{
				enemy.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			
				if (targetIndex > 1)
				{	
					if (waypointID == lastHexID)
					{
						unit.PatrolTargetReached();
					}
		    
					quest.unitData.MoveUnit(UnitID, lastHexID);
					eventManager.SendEvent(new UnitMoveResponse(0, quest.id, UnitID, lastHexID, processedPath));
				}
	
				eventManager.SendEvent(new BreakStealthResponse(0, quest.id, UnitID, enemy.id));
				return;
			}
	
			// A shorter move leaves the waypoint in place for the next StartAction.
			if (waypointID == lastHexID)
			{
				unit.PatrolTargetReached();
			}

			quest.unitData.MoveUnit(UnitID, lastHexID);
	        eventManager.SendEvent(new UnitMoveResponse(0, quest.id, UnitID, lastHexID, processedPath));
		}		
    }
}
