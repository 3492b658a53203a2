// Stand-in for the Unity engine (UnityEngine): GameObject, a named node with a Transform and
// components. AddComponent honours [RequireComponent]; activation runs Awake/OnEnable/OnDisable as
// Unity does; Find searches the active scene objects by name or "a/b/c" path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, inScene, keepOnLoad;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		/// <summary>A GameObject that is in the scene (registered, gets callbacks) or a template asset.</summary>
		internal GameObject(string name, bool scene)
		{
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			components.Add(t);
			if (scene)
			{
				inScene = true;
				EngineHost.objects.Add(this);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return tagValue; }
			// Any string is accepted as a tag in this stub, unlike Unity, which throws a
			// UnityException when the tag is not defined in the tag manager.
			set { tagValue = value; }
		}

		/// <summary>
		/// Any int is stored as the layer in this stub, unlike Unity, which logs an error for a
		/// layer outside 0..31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activeFlag; } }

		internal bool activeInHierarchy
		{
			get
			{
				Transform p = transform.parent;
				return activeFlag && (p == null || p.gameObject.activeInHierarchy);
			}
		}

		/// <summary>Active in the scene: the objects that get callbacks.</summary>
		internal bool Live { get { return inScene && !destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (value == activeFlag)
				return;
			bool wasLive = Live;
			activeFlag = value;
			if (Live && !wasLive)
				Activate();
			else if (wasLive && !Live)
				Deactivate();
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// ---- components ----

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { req.m_Type0, req.m_Type1 })
					if (need != null && !need.IsAbstract && GetComponent(need) == null)
						AddComponent(need);
			Component c = Attach(componentType);
			if (Live && c is MonoBehaviour mb)
				mb.Wake();
			return c;
		}

		/// <summary>Creates the component without running any callback.</summary>
		internal Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in components)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, includeInactive, list);
		}

		// ---- finding ----

		/// <summary>The first active scene object with that name, or at that path ("a/b/c" matches
		/// the end of the hierarchy; a leading '/' anchors it at a root).</summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != parts[i])
						break;
				}
				if (i < 0 && (!rooted || t.parent == null))
					return go;
			}
			return null;
		}

		// ---- messages ----

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(new[] { this }, methodName, value, options);
		}

		internal static void Deliver(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed)
							received |= EngineHost.Call(c, methodName, value, value != null);
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- lifecycle ----

		/// <summary>Puts a template-built hierarchy into the scene and activates it.</summary>
		internal void EnterScene()
		{
			foreach (Transform t in GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.inScene = true;
				EngineHost.objects.Add(t.gameObject);
			}
			if (Live)
				Activate();
		}

		internal void Activate()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && Live && !c.destroyed)
					mb.Wake();
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.Live)
					child.gameObject.Activate();
		}

		internal void Deactivate()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb)
				{
					mb.Disable();
					EngineHost.StopCoroutines(mb);
				}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeFlag)
					child.gameObject.Deactivate();
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			if (Live)
				Deactivate();
			transform.SetParentRaw(null);
			DestroyTree();
		}

		void DestroyTree()
		{
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray())
				c.DestroyNow();
			destroyed = true;
			EngineHost.objects.Remove(this);
		}
	}
}
