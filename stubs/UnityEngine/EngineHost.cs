// Stand-in for the Unity engine (UnityEngine): the host side of the player loop. Only the player
// and tests call it. Frame() runs one frame in Unity's order: Start for new components, Update,
// coroutines, Invokes, LateUpdate, end-of-frame coroutines, then the destroys and level loads
// that were asked for during the frame. Script callbacks are called by reflection; an exception
// inside one is logged with Debug.LogException and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static float FrameTime = 1f / 30f;
		public static bool IsPlaying { get; set; } = true;
		public static Transform RaycastTarget;
		public static Vector3 RaycastPoint;
		public static string PlayerPrefsFile = "PlayerPrefs.txt";

		internal class PendingInvoke
		{
			internal MonoBehaviour target;
			internal string method;
			internal double due;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static double time, realtime, levelLoadTime;
		internal static float deltaTime;
		internal static int frame;
		internal static string pendingLevel;
		internal static bool pendingAdditive;
		internal static AsyncOperation pendingOp;

		/// <summary>Live root objects in creation order.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && go.transform.parent == null)
						yield return go;
			}
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		public static void Frame()
		{
			frame++;
			// Time moves by the fixed FrameTime scaled by timeScale each frame, unlike Unity,
			// whose deltaTime is the measured length of the last frame; at the default 1/30 s and
			// a timeScale of 0.5, each frame adds about 0.0167 s.
			deltaTime = FrameTime * Time.timeScale;
			time += deltaTime;
			// Unscaled time also advances by FrameTime rather than by wall-clock time as Unity's
			// real-time clock does, so it stands still between Frame calls.
			realtime += FrameTime;
			Input.NextFrame();
			RunStarts();
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.onEnabled && !mb.destroyed)
					Callback(mb, "Update");
			RunCoroutines(false);
			foreach (PendingInvoke inv in invokes.ToArray())
			{
				if (inv.due > time + 1e-6 || !invokes.Contains(inv))
					continue;
				invokes.Remove(inv);
				if (!inv.target.destroyed && !TryCall(inv.target, inv.method, null, false, out _))
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
			}
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.onEnabled && !mb.destroyed)
					Callback(mb, "LateUpdate");
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
				if (d.Value <= time + 1e-6)
				{
					pendingDestroy.Remove(d);
					Object.DestroyImmediate(d.Key);
				}
			if (pendingLevel != null)
				FinishLevelLoad();
		}

		/// <summary>Destroys every object now and clears coroutines, invokes, time, input, the raycast
		/// target, prefs cache and the loaded level.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					Object.DestroyImmediate(go);
			objects.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			time = realtime = levelLoadTime = 0;
			deltaTime = 0f;
			frame = 0;
			Time.timeScale = 1f;
			Input.Clear();
			RaycastTarget = null;
			RaycastPoint = Vector3.zero;
			pendingLevel = null;
			pendingOp = null;
			Application.loadedLevel = "";
			PlayerPrefs.Unload();
		}

		public static void PressKey(KeyCode key) { Input.pendingKeys.Add(key); }

		public static void ClickMouse(Vector3 screenPosition, int button = 0)
		{
			Input.mouse = screenPosition;
			Input.pendingButtons.Add(button);
		}

		// ---- callbacks ----

		/// <summary>Whether the behaviour gets callbacks: always in play mode, in edit mode only
		/// with [ExecuteInEditMode].</summary>
		internal static bool GetsCallbacks(Object target)
		{
			return IsPlaying || !(target is MonoBehaviour) || target.GetType().IsDefined(typeof(ExecuteInEditMode), false);
		}

		internal static void Callback(Object target, string method)
		{
			if (GetsCallbacks(target) && TryCall(target, method, null, false, out object r) && r is IEnumerator e && target is MonoBehaviour mb)
				mb.StartCoroutine(e);
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();

		/// <summary>The script method of that name (any visibility, most derived first), preferring
		/// the one that takes an argument when there is one.</summary>
		static MethodInfo FindMethod(Type type, string name, bool hasArg)
		{
			(Type, string, bool) key = (type, name, hasArg);
			MethodInfo best;
			if (methods.TryGetValue(key, out best))
				return best;
			for (Type t = type; best == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int paramCount = m.Name == name && !m.IsGenericMethodDefinition ? m.GetParameters().Length : 9;
					if (paramCount == (hasArg ? 1 : 0))
					{
						best = m;
						break;
					}
					if (paramCount <= 1 && best == null)
						best = m;
				}
			methods[key] = best;
			return best;
		}

		/// <summary>Calls the named method; false when the object has none. Exceptions are logged.</summary>
		internal static bool TryCall(object target, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			MethodInfo m = FindMethod(target.GetType(), name, hasArg);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static bool Call(object target, string name, object arg, bool hasArg)
		{
			object result;
			bool found = TryCall(target, name, arg, hasArg, out result);
			if (result is IEnumerator e && target is MonoBehaviour mb)
				mb.StartCoroutine(e);
			return found;
		}

		/// <summary>The enabled scripts on live objects, in creation order (a snapshot).</summary>
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.Live)
					foreach (Component c in go.components)
						if (c is MonoBehaviour mb && mb.onEnabled)
							list.Add(mb);
			return list;
		}

		static void RunStarts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (MonoBehaviour mb in Behaviours())
					if (!mb.started && mb.onEnabled && !mb.destroyed)
					{
						mb.started = again = true;
						Callback(mb, "Start");
					}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits on.</summary>
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				bool more;
				try
				{
					more = c.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.routine.Current;
				if (y is IEnumerator nested && !(y is Coroutine))
					y = StartCoroutine(c.owner, nested);
				c.wait = y;
				c.waitFrame = frame;
				if (y is WaitForSeconds w)
					c.resumeAt = time + w.seconds;
				if (!(y is Coroutine child) || !child.done)
					return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine w in coroutines.ToArray())
				if (w.wait == c && !w.done)
					Step(w);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string method = null)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, owner) && (method == null || c.method == method))
				{
					c.done = true;
					coroutines.Remove(c);
				}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done)
					continue;
				object w = c.wait;
				bool ready;
				if (endOfFrame)
					ready = w is WaitForEndOfFrame;
				else if (w is WaitForEndOfFrame || w is Coroutine)
					ready = false;
				else if (c.waitFrame >= frame)
					ready = false;
				else if (w is WaitForSeconds)
					ready = time + 1e-6 >= c.resumeAt;
				else if (w is AsyncOperation op)
					ready = op.done;
				else
					ready = !(w is WWW www) || www.isDone;
				if (ready)
					Step(c);
			}
		}

		// ---- levels ----

		internal static AsyncOperation LoadLevel(string name, bool additive)
		{
			Debug.Log("LoadLevel " + name);
			pendingLevel = name;
			pendingAdditive = additive;
			return pendingOp = new AsyncOperation();
		}

		/// <summary>
		/// Unlike Unity, no scene content is created here: a load only destroys the old root
		/// objects (unless additive), records the level name and load time, and marks the operation
		/// done.
		/// </summary>
		static void FinishLevelLoad()
		{
			if (!pendingAdditive)
			{
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad)
						Object.DestroyImmediate(go);
				Application.loadedLevel = pendingLevel;
				levelLoadTime = time;
			}
			pendingOp.done = true;
			pendingLevel = null;
		}
	}
}
