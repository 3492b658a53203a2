/// <summary>
/// Chases one unit fixed at construction. Each StartAction looks up targetID and calls
/// quest.MoveTowards toward that unit's current hex, and does nothing if the lookup returns null.
/// NoTargetFoundEvent drops to IdleState, while FindPursuitTargetEvent switches to a fresh
/// PursuitState.
/// </summary>
public class PursuitState : FSMState
{
    private int targetID = -1;    

    public PursuitState(int unitID, int targetID) : base (unitID)
    {
        this.targetID = targetID;

        RegisterTransition<FindAttackTargetEvent>(evt => new AttackState(UnitID, evt.targetID));
		RegisterTransition<FindPursuitTargetEvent>(evt => new PursuitState(UnitID, evt.targetID));
        RegisterTransition<NoTargetFoundEvent>(evt => new IdleState(UnitID));
		RegisterTransition<FindKamikazeTargetEvent>(evt => new KamikazeState(UnitID));
    }

    public override void StartAction(Quest quest)
	{
		Unit target = quest.unitData.GetUnitByID(targetID);
		if (target != null)
		{
			quest.MoveTowards(UnitID, target.hexID, null, null);    
		}
    }
}
