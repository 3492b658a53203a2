/*
 * Drives the finite-state AI of one player's units each turn and keeps one FSMState per unit id
 * between calls. Trigger counts down stun and web, then picks the best visible human for each free
 * unit. It feeds the matching event to the unit's current state, keeps the returned state if there
 * is one, and lets the state act once per action point. A unit the FSM does not track yet starts
 * in IdleState.
 */
using System.Collections.Generic;

public class FSMManager {
    private Dictionary<int, FSMState> unitStates = new Dictionary<int, FSMState>();

    public FSMManager(Quest quest) {
        // Only units of AI players are seeded here; other units still get an IdleState in Trigger
        // when they reach the action loop.
        List<Unit> units = quest.FindUnitsByType(Player.Type.AI);
        foreach(Unit u in units) {
            unitStates[u.id] = new IdleState(u.id);
        }        
    }

    /// <summary>
    /// userID is used only as the recipient of the stun-end response. player selects the units,
    /// which are processed in the order FindSortedUnitsByPlayerID returns.
    /// </summary>
    public void Trigger(int userID, Quest quest, Player player) {
        EventManager em = EventManager.Instance;

        List<Unit> units = quest.unitData.FindSortedUnitsByPlayerID(player.id);
        foreach(Unit unit in units) {
            if(unit.stun > 0) {
                // Stun counts down once per call. For example, stun 2 becomes 1 with no event; on
                // the next call it reaches 0 and the un-stun response is sent. Because the check
                // below tests stun == 0, the unit may act in that same call.
                if(--unit.stun == 0) {
                    em.SendEvent(new ToggleStunResponse(userID, quest.id, unit.id, false));
                }
            }

            if(unit.fsmEnabled && !unit.IsDead && !unit.hibernate && unit.stun == 0) {
                // The human list is fetched once per unit and reused for every action point.
                List<Unit> humanUnits = quest.FindUnitsByType(Player.Type.Human);

                if(unit.CanAct) {
                    FSMState state;
                    if(!unitStates.TryGetValue(unit.id, out state)) {
                        state = new IdleState(unit.id);
                        unitStates[unit.id] = state;
                    }

                    // The bound is read again on each pass, and a unit killed mid-turn stops at
                    // once.
                    for(int i = 0; i < unit.actionPoints; ++i) {
                        if(unit.IsDead) {
                            break;
                        }

                        // A webbed unit spends the whole action point shaking off one web level
                        // and does not act. For example, web 2 sends OnUnwebMinor on the first
                        // point and OnUnweb on the second.
                        if(unit.web > 0) {
                            if(--unit.web == 0) {
                                em.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "OnUnweb", null, false, null));
                            } else {
                                em.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "OnUnwebMinor", null, false, null));
                            }
                        } else {
                            if(unit.CanSee && unit.CanAttack) {
                                // For observers, a stealthed human can be targeted only within
                                // observerRange. Other units get range 0, so for them a stealthed
                                // human counts only at distance 0.
                                int testRange = unit.Observer ? unit.observerRange : 0;

                                Unit targetUnit = null;
                                int targetDistance = 0;
                                int currentPriority = 0;

                                foreach(Unit human in humanUnits) {
                                    int distance = quest.hexData.GetDistance(unit.hexID, human.hexID);
                                    bool los = quest.hexData.CheckLineOfSight(unit.hexID, human.hexID);
                                    if(los) {
                                        // A human replaces the current target if it has a higher
                                        // aiPriority, or the same aiPriority and is closer.
                                        if(targetUnit == null || human.aiPriority > currentPriority ||
                                            (human.aiPriority == currentPriority && distance < targetDistance)) {
                                            // Hibernating mechs and out-of-range stealthed humans
                                            // are filtered after the priority test, so a rejected
                                            // human leaves currentPriority unchanged. For example,
                                            // a stealthed out-of-range priority-2 human followed
                                            // by a priority-1 human picks the priority-1 one.
                                            if(!human.isAMech || (human.isAMech && !human.hibernate)) {
                                                if(!human.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) || distance <= testRange) {
                                                    targetUnit = human;
                                                    targetDistance = distance;
                                                    currentPriority = human.aiPriority;
                                                }
                                            }
                                        }
                                    }
                                }

                                if(targetUnit != null) {
                                    // Handle state transitions
                                    if(unit.CanAttack && targetDistance <= unit.attackRange) {
                                        // attack the target if we can attack it

                                        FSMState newState = null;
                                        // Kamikaze units request a kamikaze state and all other
                                        // units an attack state; both events carry the target id.
                                        if(unit.kamikaze) {
                                            newState = state.OnTransition(new FindKamikazeTargetEvent(targetUnit.id));
                                        } else {
                                            newState = state.OnTransition(new FindAttackTargetEvent(targetUnit.id));
                                        }
                                        // A null result means the current state has no handler for
                                        // this event, so the unit keeps its state.
                                        if(newState != null) {
                                            state = newState;
                                            unitStates[unit.id] = state;
                                        }
                                    } else if(unit.CanSee && unit.CanMove && targetDistance <= unit.visibleRange) {
                                        // pursue the target if we can move
                                        FSMState newState = state.OnTransition(new FindPursuitTargetEvent(targetUnit.id));
                                        if(newState != null) {
                                            state = newState;
                                            unitStates[unit.id] = state;
                                        }
                                    } else {
                                        // Reached when a target was chosen but is neither in
                                        // attack range nor pursuable, for example because it is
                                        // beyond visibleRange or the unit cannot move.
                                        FSMState newState = state.OnTransition(new NoTargetFoundEvent());
                                        if(newState != null) {
                                            state = newState;
                                            unitStates[unit.id] = state;
                                        }
                                    }
                                } else {
                                    FSMState newState = state.OnTransition(new NoTargetFoundEvent());
                                    if(newState != null) {
                                        state = newState;
                                        unitStates[unit.id] = state;
                                    }
                                }
                            }

                            // Runs on every unwebbed action point, even when the unit cannot see
                            // or attack. In that case the previous state acts again unchanged.
                            state.StartAction(quest);
                        }
                    }
                }
            }
        }
    }
}
