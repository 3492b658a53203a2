/*
 * Routes event objects to typed listeners through one lazily created shared instance. AddListener
 * wraps each typed listener in an object-taking delegate and adds it to a per-type chain.
 * SendEvent invokes the chain for the event's type. RemoveListener subtracts the same wrapper
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager
{
	#region Public types
	public delegate void EventListener<T>(T evt);
	#endregion

	#region Members
	private static EventManager instance;

	private Dictionary<Type, ListenerDelegate> eventListeners = new Dictionary<Type, ListenerDelegate>();
	/// <summary>
	/// Keeps each listener's own wrapper, because only that exact delegate can be subtracted from
	/// the chain later.
	/// </summary>
	private Dictionary<Delegate, ListenerDelegate> listenerDelegates = new Dictionary<Delegate, ListenerDelegate>();
	#endregion

	#region Properties
	public static EventManager Instance { 
		get {
			if (instance == null)
			{
				instance = new EventManager();
			}
			return instance;
		}
	}
	#endregion

	#region Private types
	private delegate void ListenerDelegate(object evt);
	#endregion

	#region Behaviour
	public EventManager()
	{

	}

	public void AddListener<T>(EventListener<T> listener)
	{
		// A listener equal to one already registered is ignored, so it is never called twice per
		// event.
		if (!listenerDelegates.ContainsKey(listener))
		{
			ListenerDelegate internalDelegate = (object evt) => listener((T)evt);
			ListenerDelegate existingDelegates;

			if (eventListeners.TryGetValue(typeof(T), out existingDelegates))
			{
				existingDelegates += internalDelegate;
				eventListeners[typeof(T)] = existingDelegates;
			}
			else
			{
				eventListeners[typeof(T)] = internalDelegate;
			}

			listenerDelegates[listener] = internalDelegate;
		}
	}

	public void RemoveListener<T>(EventListener<T> listener)
	{
		ListenerDelegate internalDelegate;

		if (listenerDelegates.TryGetValue(listener, out internalDelegate))
		{
			ListenerDelegate existingDelegates;

			if (eventListeners.TryGetValue(typeof(T), out existingDelegates))
			{
				existingDelegates -= internalDelegate;
				if (existingDelegates != null)
				{
					eventListeners[typeof(T)] = existingDelegates;
				}
				else
				{
					// Dropping an empty chain means SendEvent finds no entry for that type.
					eventListeners.Remove(typeof(T));
				}
			}

			listenerDelegates.Remove(listener);
		}
	}

	public void SendEvent(object evt)
	{
		ListenerDelegate listener;

		// The lookup uses the exact runtime type, so a subclass event does not reach base-type
		// listeners.
		if (eventListeners.TryGetValue(evt.GetType(), out listener))
		{
			listener(evt);
		}
	}
	#endregion
}
