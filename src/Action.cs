/*
 * Wraps several kinds of coroutine work behind one IEnumerator so they can be run or chained the
 * same way: a nested enumerator, a plain callback, an animation, an audio clip, or a named
 * coroutine on a behaviour. Each constructor only stores an iterator from the matching
 * CreateRoutine. None of that work starts until the first MoveNext, so callbacks, animation
 * playback and audio loading happen when the runner first steps the action, not when it is built.
 * The static Wait helpers return small enumerators that can be wrapped the same way.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Action : IEnumerator
{
    public delegate void ActionFunction();

    IEnumerator routine;

    public Action(IEnumerator enumerator)
    {
        routine = CreateRoutine(enumerator);
    }

    public Action(ActionFunction function)
    {
        routine = CreateRoutine(function);
    }

    public Action (Animation anim, String name, Boolean crossFade, Boolean queued, Boolean waitFinish)
    {
        routine = CreateRoutine (anim, name, crossFade, queued, waitFinish);
    }

    public Action(AudioSource audio, String resourcePath, Boolean waitFinish)
    {
        routine = CreateRoutine(audio, resourcePath, waitFinish);
    }

    public Action (MonoBehaviour behaviour, String msgName, System.Object msgValue = null)
    {
        routine = CreateRoutine(behaviour, msgName, msgValue);
    }

    public static IEnumerator WaitSeconds (Single seconds)
    {
        yield return new WaitForSeconds (seconds);
    }

    public static IEnumerator WaitAnimation (Animation anim, String name)
    {
        while (anim.IsPlaying(name))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Ends as soon as unitEnt evaluates false or its isSpawning flag clears, checking once per
    /// frame.
    /// </summary>
    public static IEnumerator WaitSpawn (UnitEntity unitEnt)
    {
        while (unitEnt && unitEnt.isSpawning)
        {
            yield return null;
        }
    }

    public static IEnumerator WaitFixedUpdate ()
    {
        yield return new WaitForFixedUpdate ();
    }

    public static IEnumerator WaitEndOfFrame ()
    {
        yield return new WaitForEndOfFrame ();
    }

    #region IEnumerator implementation

    public void Reset ()
    {
        if (routine != null)
        {
            routine.Reset ();
        }
    }

    /// <summary>
    /// Returns false both when no routine exists and when the routine has run out.
    /// </summary>
    public Boolean MoveNext ()
    {
        if (routine != null && routine.MoveNext ())
        {
            return true;
        }
        return false;
    }

    public System.Object Current
    {
        get
        {
            if (routine != null)
            {
                return routine.Current;
            }
            return null;
        }
    }

    #endregion

    /// <summary>
    /// Forwards each value the inner enumerator yields, so a runner sees its WaitForSeconds or
    /// similar objects unchanged. A null enumerator ends at once.
    /// </summary>
    IEnumerator CreateRoutine(IEnumerator enumerator)
    {
        while (enumerator != null && enumerator.MoveNext ())
        {
            yield return enumerator.Current;
        }
    }

    /// <summary>
    /// The callback runs on the first step, which then yields null once. The second step ends the
    /// action.
    /// </summary>
    IEnumerator CreateRoutine(ActionFunction function)
    {
        function();

        yield return null;
    }

    IEnumerator CreateRoutine (Animation anim, String name, Boolean crossFade, Boolean queued, Boolean waitFinish)
    {
        if (anim != null)
        {
            if (anim[name] != null)
            {
                if (queued)
                {
                    if (crossFade)
                    {
                        // Cross-fades only when the clip state's time is at least 0.3. For
                        // example, time 0.1 gives a 0 second fade, an immediate switch, and time
                        // 0.5 gives 0.3 seconds.
                        var crossFadeTime = anim[name].time < 0.3f ? 0f : 0.3f;
                        anim.CrossFadeQueued(name, crossFadeTime);
                    } else
                    {
                        anim.PlayQueued(name);
                    }
                } else
                {
                    if (crossFade)
                    {
                        var crossFadeTime = anim[name].time < 0.3f ? 0f : 0.3f;
                        anim.CrossFade(name, crossFadeTime);
                    } else
                    {
                        anim.Play(name);
                    }
                }

                // First waits for the clip to start, which a queued clip may not have done yet,
                // and then for it to stop. Without the first loop, a queued clip that had not
                // started would end the wait immediately.
                if (waitFinish)
                {
                    while (!anim.IsPlaying (name))
                    {
                        yield return null;
                    }
                    while (anim.IsPlaying (name))
                    {
                        yield return null;
                    }
                }
            } else
            {
                // A missing clip name only logs a warning, and the action then finishes without
                // waiting.
                Debug.LogWarning ("Animation " + anim + "[" + name + "] does not exist");
            }
        }
    }

    IEnumerator CreateRoutine(AudioSource audio, String resourcePath, Boolean waitFinish)
    {
        Debug.Log("Loading audio... " + resourcePath);
        // The clip is loaded through TelneRenCache on the first step and replaces whatever clip
        // the source held.
        audio.clip = TelneRenCache.Load<AudioClip>(resourcePath);
        audio.Play();
        if (waitFinish)
        {
            while (audio.isPlaying)
            {
                yield return null;
            }
        }
    }

    IEnumerator CreateRoutine(MonoBehaviour behaviour, String msgName, System.Object msgValue)
    {
        // Yielding the Coroutine returned by StartCoroutine lets a Unity runner hold this action
        // until that named coroutine finishes.
        yield return behaviour.StartCoroutine (msgName, msgValue);
    }
}
