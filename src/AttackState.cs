/*
 * An FSM state in which an AI unit strikes one target, found by id, each time it acts. Its
 * constructor wires the events that move the unit to idle, to a new attack target, to pursuit or
 * to kamikaze.
 */
using UnityEngine;

public class AttackState : FSMState {
    private int targetID = -1;

    public AttackState(int unitID, int targetID) : base(unitID) {
        this.targetID = targetID;

        // Each handler returns a new state object, so a repeated attack event replaces this state
        // even when the target id is the same.
        RegisterTransition<NoTargetFoundEvent>((NoTargetFoundEvent evt) => {
            return new IdleState(UnitID);
        });

        RegisterTransition<FindAttackTargetEvent>((FindAttackTargetEvent evt) => {
            return new AttackState(UnitID, evt.targetID);
        });

        RegisterTransition<FindPursuitTargetEvent>((FindPursuitTargetEvent evt) => {
            return new PursuitState(UnitID, evt.targetID);
        });

        RegisterTransition<FindKamikazeTargetEvent>((FindKamikazeTargetEvent evt) => {
            return new KamikazeState(UnitID);
        });
    }

    public override void StartAction(Quest quest) {
        // The target is looked up by id on every action, so a target no longer in unitData yields
        // null and the attack is skipped.
        Unit target = quest.unitData.GetUnitByID(targetID);
        Unit unit = quest.unitData.GetUnitByID(UnitID);
        if(target != null) {
            quest.AttackUnit(unit, target, unit.damage, string.Empty);
        }
    }
}
