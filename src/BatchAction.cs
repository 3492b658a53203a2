/*
 * Runs a list of Actions one after another as a single IEnumerator. Only the current action is
 * stepped, and the batch moves to the next one when the current one reports it is done. The Append
 * overloads wrap callbacks, enumerators and named coroutines into Actions. The Wait helpers append
 * waiting steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BatchAction : IEnumerator
{
    List<Action> actions = new List<Action>();
    /// <summary>
    /// A value of -1 means the batch has not started. A value equal to actions.Count means it has
    /// finished.
    /// </summary>
    Int32 activeActionID = -1;

    public BatchAction ()
    {
    }
    
    #region IEnumerator implementation
    
    public void Reset ()
    {
        foreach (Action action in actions)
        {
            action.Reset ();
        }
        
        // Also resets every action, so the whole batch can start over from the first action.
        activeActionID = -1;
    }
    
    public Boolean MoveNext ()
    {
        if (activeActionID == -1)
        {
            activeActionID++;
        }
        
        if (activeActionID == actions.Count)
        {
            return false;
        }
        
        if (actions[activeActionID].MoveNext ())
        {
            return true;
        }
        // When an action finishes, this call moves to the next one and returns true if one exists,
        // but does not step it yet; that action starts on the following call. With no actions, the
        // first call returns false.
        activeActionID++;
        
        return activeActionID < actions.Count;
    }
    
    public System.Object Current
    {
        get
        {
            if (0 <= activeActionID && activeActionID < actions.Count)
            {
                return actions[activeActionID].Current;
            }
            return null;
        }
    }
    
    #endregion

    public void Append(Action action)
    {
        actions.Add (action);
    }

    public void Append(IEnumerator enumerator)
	{
		Append(new Action(enumerator));
	}

	public void Append(Action.ActionFunction function)
	{
		Append (new Action (function));
	}

    public void Append (MonoBehaviour behaviour, String msgName, System.Object msgValue = null)
    {
        Append (new Action(behaviour, msgName, msgValue));
    }

    public void WaitForSeconds(Single seconds, Boolean block = false)
    {
        if (block)
        {
            // With block set, the wait is bracketed by a block event and an unblock event. Each is
            // sent only when the batch reaches that step.
            Append(() => EventManager.Instance.SendEvent(new BlockActionFinishEvent()));
            Append(Action.WaitSeconds(seconds));
            Append(() => EventManager.Instance.SendEvent(new UnblockActionFinishEvent()));
        } else
        {
            Append(Action.WaitSeconds(seconds));
        }
    }

    public void WaitForFixedUpdate ()
    {
        Append (Action.WaitFixedUpdate ());
    }

    public void WaitForEndOfFrame ()
    {
        Append (Action.WaitEndOfFrame ());
    }

    public void WaitForAnimation (Animation anim, String name)
    {
        Append (Action.WaitAnimation (anim, name));
    }
}
