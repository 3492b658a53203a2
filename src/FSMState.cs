/*
 * Base AI state that keeps transition handlers keyed by event type. Subclasses register typed
 * lambdas, and OnTransition dispatches an event to the handler for its exact runtime type,
 * returning the next state or null.
 */
using System;
using System.Collections.Generic;

public class FSMState {
    public delegate FSMState FSMStateTransition<T>(T evt);

    private delegate FSMState TransitionDelegate(object evt);

    private int unitID = -1;
    Dictionary<Type, TransitionDelegate> fsmStateTransitions = new Dictionary<Type, TransitionDelegate>();

    public FSMState(int unitID) {
        this.unitID = unitID;
    }

    public int UnitID {
        get { return unitID; }
    }

    public FSMState OnTransition(object evt) {
        TransitionDelegate transit;

        // The lookup uses the exact type, so a subclass of an event does not match a handler
        // registered for its base class.
        if(fsmStateTransitions.TryGetValue(evt.GetType(), out transit)) {
            return transit(evt);
        } else {
            return null;
        }
    }

    public virtual void StartAction(Quest quest) {

    }

    protected void RegisterTransition<T>(FSMStateTransition<T> transit) {
        // Wrapping the typed handler in an object-taking delegate lets handlers of different T
        // share one dictionary. Registering the same T again replaces the earlier handler.
        fsmStateTransitions[typeof(T)] = (object evt) => {
            return transit((T)evt);
        };
    }

    protected void UnregisterTransition<T>() {
        fsmStateTransitions.Remove(typeof(T));
    }
}
