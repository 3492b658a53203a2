/*
 * Scripted behaviour for one unit taken off the generic FSM, cycling between finding the nearest
 * human, moving toward it, melee, charging and a blast. Update refills action points and runs
 * state handlers until the points are spent or an iteration cap is reached. The first charge also
 * triggers the generator connection named by firstChargeConnection on this unit.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class FrenzyEncounter : Encounter {
    private enum State { Idle, Charging, Moving, MeleeAttack, BlastAttack }

    public int frenziedHexID = -1;
    public int meleeAttackDamage = 100;
    public string firstChargeConnection = "__SYSTEM_NULL";

    private Unit unit = null;
    private Unit target = null;

    private State state = State.Idle;
    private bool firstChargeState = true;

    public static FrenzyEncounter Create() {
        return ScriptableObject.CreateInstance<FrenzyEncounter>();
    }

    public override void Start() {
        state = State.Idle;

        unit = quest.unitData.FindUnitByHexID(frenziedHexID);
        unit.fsmEnabled = false; // prevent FSM from touching Frenzy
    }

    public override void Update() {
        if(unit.IsDead) {
            IsFinished = true;
            return;
        }

        unit.actionPoints = unit.actionPointsPerTurn;
        int iterations = 0;
        // The cap of twice the points per turn ends the turn even when handlers spend nothing, as
        // with a failed move or no humans. With 3 points per turn, at most 6 handler calls run.
        while(unit.actionPoints > 0 && iterations < unit.actionPointsPerTurn * 2) {
            iterations++;
            switch(state) {
                case State.Idle:
                    FindTarget();
                    break;
                case State.Moving:
                    MoveToTarget();
                    break;
                case State.Charging:
                    ChargeUp();
                    break;
                case State.MeleeAttack:
                    DoMeleeAttack();
                    break;
                case State.BlastAttack:
                    DoBlastAttack();
                    break;
                default:
                    break;
            }
        }
    }

    private void FindTarget() {
        Unit nearestHuman = null;
        int distance = 0;
        foreach(Unit human in quest.FindUnitsByType(Player.Type.Human)) {
            int d = quest.hexData.GetDistance(unit.hexID, human.hexID);
            if(nearestHuman == null || d < distance) {
                nearestHuman = human;
                distance = d;
            }
        }

        if(nearestHuman != null) {
            // An adjacent human with 2 or more points left leads to a charge, which leaves target
            // unchanged. With fewer points the unit melees the adjacent human instead.
            if(distance == 1) {
                if(unit.actionPoints >= 2) {
                    state = State.Charging;
                } else {
                    // The adjacent human becomes the melee target.
                    target = nearestHuman;
                    state = State.MeleeAttack;
                }
            } else {
                target = nearestHuman;
                state = State.Moving;
            }
        }
    }

    private void MoveToTarget() {
        // Only a successful move spends a point and returns to Idle to pick the nearest human
        // again; a failed move is retried on the next iteration.
        if(quest.MoveTowards(unit.id, target.hexID)) {
            unit.actionPoints--;
            state = State.Idle;
        }
    }

    private void ChargeUp() {
        state = State.BlastAttack;
        // Charging costs 2 points and leads into the blast on the next handler call, which costs 2
        // more.
        unit.actionPoints -= 2;

        EventManager em = EventManager.Instance;
        em.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StartCharging", null, true, "FrenzyBehaviour"));

        if(firstChargeState) {
            firstChargeState = false;
            // Runs once per encounter instance, on its first charge.
            quest.generatorData.TriggerOnUnit(unit.id, new SystemTriggerEvent(quest), firstChargeConnection);
        }
    }

    private void DoMeleeAttack() {
        quest.AttackUnit(unit, target, meleeAttackDamage, "AttackMelee");
        unit.actionPoints--;

        // A melee hit is followed by charging.
        state = State.Charging;
    }

    private void DoBlastAttack() {
        Unit blastTarget = null;
        int distance = 0;

        foreach(Unit human in quest.FindUnitsByType(Player.Type.Human)) {
            int d = quest.hexData.GetDistance(unit.hexID, human.hexID);
            // The blast picks the nearest human again at fire time rather than using target.
            if(blastTarget == null || d < distance) {
                blastTarget = human;
                distance = d;
            }
        }

        EventManager em = EventManager.Instance;
        em.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "StopCharging", null, true, "FrenzyBehaviour"));

        if(blastTarget != null) {
            List<Hex> possibilities;
            quest.hexData.CheckLineOfSight(unit.hexID, blastTarget.hexID, out possibilities);
            // The first living unit of an NPC player among the hexes returned by the line-of-sight
            // check takes the blast instead of the human.
            foreach(Hex hex in possibilities) {
                Unit hit = quest.unitData.FindUnitByHexID(hex.id);
                if(hit != null && hit.Living && quest.playerData.GetPlayerByID(hit.playerID).type == Player.Type.NPC) {
                    blastTarget = hit;
                    break;
                }
            }
            quest.AttackUnit(unit, blastTarget, unit.damage, "BlastAttack");
        }

        state = State.Idle;
        // Points may go negative here, which ends the Update loop.
        unit.actionPoints -= 2;
    }
}
