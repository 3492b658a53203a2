/*
 * Event payloads passed to FSMState.OnTransition. Their exact runtime class selects the handler,
 * and the target events carry the id of the chosen human unit.
 */
using UnityEngine;


public class NoTargetFoundEvent {

}

public class FindAttackTargetEvent {
    public int targetID;

    public FindAttackTargetEvent(int targetID) {
        this.targetID = targetID;
    }
}

public class FindPursuitTargetEvent {
    public int targetID;

    public FindPursuitTargetEvent(int targetID) {
        this.targetID = targetID;
    }
}

public class FindKamikazeTargetEvent {
    public int targetID;

    public FindKamikazeTargetEvent(int targetID) {
        this.targetID = targetID;
    }
}
