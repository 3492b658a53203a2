// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data object outside the scene.
// CreateInstance runs Awake and OnEnable on it, and destroying it OnDisable and OnDestroy, as Unity does.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Created();
			return so;
		}

		internal void Created()
		{
			EngineHost.Callback(this, "Awake");
			EngineHost.Callback(this, "OnEnable");
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			EngineHost.Callback(this, "OnDisable");
			EngineHost.Callback(this, "OnDestroy");
			destroyed = true;
		}
	}
}
