/// <summary>
/// State whose action destroys its own unit through the quest; target events lead to attack or
/// pursuit, and a no-target event leads back to idle.
/// </summary>
public class KamikazeState : FSMState {

	public KamikazeState(int unitID) : base(unitID) {
		RegisterTransition<NoTargetFoundEvent>(evt => new IdleState(UnitID));
		RegisterTransition<FindAttackTargetEvent>(evt => new AttackState(UnitID, evt.targetID));
		RegisterTransition<FindPursuitTargetEvent>(evt => new PursuitState(UnitID, evt.targetID));
	}

	public override void StartAction(Quest quest) {
		quest.DestroyUnit(quest.unitData.GetUnitByID(UnitID), -1, true, true);
	}
}
