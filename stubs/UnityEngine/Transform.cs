// Stand-in for the Unity engine (UnityEngine): Transform, the hierarchy and the local/world pose.
// World values come from the parent chain's TRS matrices; setting a world value stores the local
// one through the exact inverse of each parent's TRS.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 localPos = Vector3.zero, localScl = Vector3.one;
		Quaternion localRot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		internal Matrix4x4 LocalToWorld
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(localPos, localRot, localScl);
				return parentTransform == null ? m : parentTransform.LocalToWorld * m;
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.LocalToWorld.MultiplyPoint3x4(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 LossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.LossyScale, localScl); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 p = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// ---- hierarchy ----

		/// <summary>Setting the parent keeps the world position, rotation and (as far as it can) scale.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (ReferenceEquals(value, parentTransform))
					return;
				Vector3 pos = position, scale = LossyScale;
				Quaternion rot = rotation;
				bool wasLive = go.Live;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				if (value != null)
				{
					Vector3 ps = value.LossyScale;
					localScl = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else
					localScl = scale;
				if (go.Live && !wasLive)
					go.Activate();
				else if (wasLive && !go.Live)
					go.Deactivate();
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if ((object)parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = p;
			if ((object)p != null)
				p.children.Add(this);
		}

		internal Transform Root()
		{
			Transform t = this;
			while (t.parentTransform != null)
				t = t.parentTransform;
			return t;
		}

		public int childCount { get { return children.Count; } }

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Enumerates a copy of the children taken at the start, so reparenting children inside a
		/// foreach doesn't change the loop, while Unity's enumerator reads the live child list by
		/// index.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>A child by name, or a descendant by "a/b/c" path (inactive ones too).</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		// ---- moves ----

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position = position + (relativeTo == Space.World ? translation : rotation * translation);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position = position + (relativeTo != null ? relativeTo.rotation * translation : translation);
		}

		internal override void DestroyNow() { destroyed = true; }
	}
}
