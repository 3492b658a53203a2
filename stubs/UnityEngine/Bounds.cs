// Stand-in for the Unity engine (UnityEngine): Bounds, an axis-aligned box (center and extents).
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			extents = (max - min) * 0.5f;
			center = min + extents;
		}

		/// <summary>Grows the box to include the point (a fresh Bounds() starts as the origin point, as in Unity).</summary>
		public void Encapsulate(Vector3 point) { SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point)); }
		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		/// <summary>The world box around this local box carried through an affine matrix.</summary>
		internal Bounds Transformed(Matrix4x4 m)
		{
			Vector3 e = extents;
			return new Bounds
			{
				center = m.MultiplyPoint3x4(center),
				extents = new Vector3(Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
					Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
					Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z)
			};
		}

		public override string ToString() { return "Center: " + center + ", Extents: " + extents; }
	}
}
