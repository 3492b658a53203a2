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
		Transform parentT;
		Vector3 lp = Vector3.zero, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		internal Matrix4x4 LocalToWorld
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return parentT == null ? m : parentT.LocalToWorld * m;
			}
		}

		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.LocalToWorld.MultiplyPoint3x4(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 LossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.LossyScale, ls); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 InverseTransformPoint(Vector3 world)
		{
			Vector3 p = parentT == null ? world : parentT.InverseTransformPoint(world);
			Vector3 v = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// ---- hierarchy ----

		/// <summary>Setting the parent keeps the world position, rotation and (as far as it can) scale.</summary>
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (ReferenceEquals(value, parentT))
					return;
				Vector3 pos = position, scale = LossyScale;
				Quaternion rot = rotation;
				bool was = go.Live;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
				if (value != null)
				{
					Vector3 ps = value.LossyScale;
					ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				}
				else
					ls = scale;
				if (go.Live && !was)
					go.Activate();
				else if (was && !go.Live)
					go.Deactivate();
			}
		}

		internal void SetParentRaw(Transform p)
		{
			if ((object)parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null)
				p.children.Add(this);
		}

		internal Transform Root()
		{
			Transform t = this;
			while (t.parentT != null)
				t = t.parentT;
			return t;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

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

		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }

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
