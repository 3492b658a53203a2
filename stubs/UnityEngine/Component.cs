// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour. Script
// callbacks (Awake, OnEnable, Start, Update, ...) are found by name and called by reflection, as
// Unity does; coroutines and Invoke are run by the player loop in EngineHost.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		internal override string GetName() { return go != null ? go.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (go != null)
				go.name = value;
			else
				base.SetName(value);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		/// <summary>By class name (simple or full), as Unity's string overload.</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in go.components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			go.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> all = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent)
				all.Add(t.gameObject);
			GameObject.Deliver(all, methodName, value, options);
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			if (this is MonoBehaviour mb)
			{
				mb.Disable();
				if (mb.awoken)
					EngineHost.Callback(mb, "OnDestroy");
				EngineHost.StopCoroutines(mb);
				EngineHost.invokes.RemoveAll(i => i.target == mb);
			}
			go?.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag)
					return;
				enabledFlag = value;
				if (this is MonoBehaviour mb && mb.awoken && go.Live)
				{
					if (value)
						mb.Enable();
					else
						mb.Disable();
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnabled, started;

		/// <summary>Awake (once) and OnEnable, when the object is active in the scene.</summary>
		internal void Wake()
		{
			if (!awoken && EngineHost.GetsCallbacks(this))
			{
				awoken = true;
				EngineHost.Callback(this, "Awake");
			}
			if (enabledFlag && !destroyed && go.Live)
				Enable();
		}

		internal void Enable()
		{
			if (!onEnabled && awoken)
			{
				onEnabled = true;
				EngineHost.Callback(this, "OnEnable");
			}
		}

		internal void Disable()
		{
			if (onEnabled)
			{
				onEnabled = false;
				EngineHost.Callback(this, "OnDisable");
			}
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!go.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine);
		}

		/// <summary>Calls the named method (with the value if it takes one) and runs what it returns.</summary>
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			object result;
			if (!EngineHost.TryCall(this, methodName, value, value != null, out result))
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			Coroutine c = result is IEnumerator e ? StartCoroutine(e) : null;
			if (c != null)
				c.method = methodName;
			return c;
		}

		/// <summary>Stops this behaviour's coroutines that were started by that method name.</summary>
		public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }

		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }

		public void Invoke(string methodName, float time)
		{
			EngineHost.invokes.Add(new EngineHost.PendingInvoke { target = this, method = methodName, due = Time.time + time });
		}
	}
}
