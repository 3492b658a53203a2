// Stand-in for the Unity engine (UnityEngine): GeometryUtility, frustum planes from the camera's matrices.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// <summary>The six planes (left, right, bottom, top, near, far) of the camera's view, normals pointing inside.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			return new Plane[]
			{
				MakePlane(r3, r0, 1f), MakePlane(r3, r0, -1f), MakePlane(r3, r1, 1f),
				MakePlane(r3, r1, -1f), MakePlane(r3, r2, 1f), MakePlane(r3, r2, -1f)
			};
		}

		static Plane MakePlane(Vector4 w, Vector4 r, float sign)
		{
			Vector3 n = new Vector3(w.x + sign * r.x, w.y + sign * r.y, w.z + sign * r.z);
			float len = n.magnitude;
			return new Plane { normal = n / len, distance = (w.w + sign * r.w) / len };
		}

		/// <summary>False when the box lies wholly behind one of the planes.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
				Vector3 far = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y), c.z + (n.z >= 0f ? e.z : -e.z));
				if (p.GetDistanceToPoint(far) < 0f)
					return false;
			}
			return true;
		}
	}
}
