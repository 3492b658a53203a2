// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object. A destroyed
// object compares equal to null and tests false, as in Unity; Instantiate clones a GameObject
// hierarchy with its components and remaps references that point inside the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object)other;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		// ---- destruction ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || !Destroyable(obj))
				return;
			if (!EngineHost.IsPlaying)
			{
				Debug.LogError("Destroy may not be called from edit mode! Use DestroyImmediate instead.");
				return;
			}
			EngineHost.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj) && Destroyable(obj))
				obj.DestroyNow();
		}

		static bool Destroyable(Object obj)
		{
			if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			return !(obj is Transform);
		}

		/// <summary>Runs OnDisable/OnDestroy and marks the object destroyed (overridden per kind).</summary>
		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.Root().gameObject.keepOnLoad = true;
		}

		// ---- finding ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Active scene GameObjects and their components of the type (no assets).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		// ---- cloning ----

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (srcGo == null)
			{
				// a ScriptableObject gets its serialized fields copied, as a script component does
				Object copy = original is ScriptableObject ? (Object)Activator.CreateInstance(original.GetType(), true) : (Object)original.MemberwiseClone();
				if (copy is ScriptableObject)
					CopyFields(original, copy, map, 0);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so)
					so.Created();
				return copy;
			}
			GameObject root = CloneTree(srcGo.transform, map).gameObject;
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map, 0);
			root.name = srcGo.name + "(Clone)";
			// the clone is a root, placed where asked or where the original is in the world
			root.transform.localPosition = position ?? srcGo.transform.position;
			root.transform.localRotation = position.HasValue ? rotation : srcGo.transform.rotation;
			root.EnterScene();
			return map[original];
		}

		static Transform CloneTree(Transform src, Dictionary<Object, Object> map)
		{
			GameObject srcGo = src.gameObject;
			GameObject copyGo = new GameObject(srcGo.name, false);
			copyGo.tag = srcGo.tag;
			copyGo.layer = srcGo.layer;
			copyGo.activeFlag = srcGo.activeFlag;
			copyGo.hideFlags = srcGo.hideFlags;
			Transform t = copyGo.transform;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			map[srcGo] = copyGo;
			map[src] = t;
			foreach (Component c in srcGo.components)
			{
				if (c is Transform)
					continue;
				Component copyComp = copyGo.Attach(c.GetType());
				map[c] = copyComp;
				if (c is Behaviour b)
					((Behaviour)copyComp).enabledFlag = b.enabledFlag;
			}
			foreach (Transform child in src.children)
				CloneTree(child, map).SetParentRaw(t);
			return t;
		}

		/// <summary>Copies what Unity would: every field of engine components; the serialized fields
		/// (public or [SerializeField], not [NonSerialized]) of scripts, deep for arrays,
		/// lists and [Serializable] classes. References into the cloned hierarchy go to the clones.</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral)
						continue;
					object v = f.GetValue(src);
					if (engineType)
					{
						Object o = v as Object;
						f.SetValue(dst, o != null && map.TryGetValue(o, out Object m) ? m : v);
						continue;
					}
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						continue;
					object copy;
					if (CopyValue(v, f.FieldType, map, depth, out copy))
						f.SetValue(dst, copy);
				}
			}
		}

		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = v;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (v != null && map.TryGetValue((Object)v, out Object m))
					copy = m;
				return true;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
				return true;
			// A null value is not copied, so the clone keeps whatever its constructor and field
			// initializers gave. In Unity, the serializer instead gives a null serialized array,
			// list or [Serializable] class field a new empty instance in the clone.
			if (v == null || depth > 7)
				return false;
			Type elem = type.IsArray && type.GetArrayRank() == 1 ? type.GetElementType()
				: type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (elem != null)
			{
				IList src = (IList)v;
				IList dst = type.IsArray ? Array.CreateInstance(elem, src.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < src.Count; i++)
				{
					object e;
					if (!CopyValue(src[i], elem, map, depth + 1, out e))
						e = src[i];
					if (type.IsArray)
						dst[i] = e;
					else
						dst.Add(e);
				}
				copy = dst;
				return true;
			}
			Type rt = v.GetType();
			if (rt.Assembly == typeof(Object).Assembly)
				return true;
			if (!rt.IsDefined(typeof(SerializableAttribute), false) || rt.Assembly == typeof(object).Assembly || (rt.Namespace ?? "").StartsWith("System") || rt.GetConstructor(Type.EmptyTypes) == null || typeof(Delegate).IsAssignableFrom(rt))
				return false;
			copy = Activator.CreateInstance(rt);
			CopyFields(v, copy, map, depth + 1);
			return true;
		}
	}
}
