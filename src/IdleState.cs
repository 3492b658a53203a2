/// <summary>
/// Idle state of a unit's state machine: target events lead to attack, pursuit or kamikaze states.
/// Its first StartAction adds a no-target transition to patrol when the unit can patrol.
/// </summary>
public class IdleState : FSMState {
	private bool init;

	public IdleState(int unitID) : base(unitID) {
		RegisterTransition<FindAttackTargetEvent>(evt => new AttackState(UnitID, evt.targetID));
		RegisterTransition<FindPursuitTargetEvent>(evt => new PursuitState(UnitID, evt.targetID));
		RegisterTransition<FindKamikazeTargetEvent>(evt => new KamikazeState(UnitID));
	}

	public override void StartAction(Quest quest) {
		if (!init) {
			init = true;
			var unit = quest.unitData.GetUnitByID(UnitID);
			if (unit.CanPatrol) {
				RegisterTransition<NoTargetFoundEvent>(evt => new PatrolState(UnitID));
			}
		}
	}
}
