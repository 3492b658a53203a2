using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>The engine stand-in's maths that hex positions, unit facing and cameras rest on.</summary>
	public class MathTests
	{
		static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
		{
			Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
		}

		[Fact]
		public void TrsMovesPointsAndItsInverseMovesThemBack()
		{
			Matrix4x4 m = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), new Vector3(2, 2, 2));
			Near(new Vector3(1, 2, 1), m.MultiplyPoint3x4(Vector3.right));
			Near(new Vector3(0, 0, -2), m.MultiplyVector(Vector3.right));
			Near(Vector3.right, m.inverse.MultiplyPoint3x4(new Vector3(1, 2, 1)));
			Near(new Vector3(5, 6, 7), (m * m.inverse).MultiplyPoint(new Vector3(5, 6, 7)));
		}

		[Fact]
		public void EulerFollowsUnityAxesOrderAndRoundTrips()
		{
			Near(Vector3.right, Quaternion.Euler(0, 90, 0) * Vector3.forward);
			Near(Vector3.down, Quaternion.Euler(90, 0, 0) * Vector3.forward);
			// z is applied first, then x, then y
			Near(Vector3.up, Quaternion.Euler(0, 90, 90) * Vector3.right);
			Near(new Vector3(30, 45, 60), Quaternion.Euler(30, 45, 60).eulerAngles);
			Near(new Vector3(330, 200, 10), Quaternion.Euler(-30, 200, 10).eulerAngles);
			Quaternion q = Quaternion.Euler(10, 300, 170);
			Assert.True(Quaternion.Euler(q.eulerAngles) == q);
			Near(new Vector3(90, 40, 0), Quaternion.Euler(90, 40, 0).eulerAngles);
		}

		[Fact]
		public void LookRotationAndComposition()
		{
			Assert.True(Quaternion.LookRotation(Vector3.forward, Vector3.up) == Quaternion.identity);
			Near(new Vector3(0, 45, 0), Quaternion.LookRotation(new Vector3(1, 0, 1)).eulerAngles);
			Near(Vector3.right, Quaternion.LookRotation(Vector3.right) * Vector3.forward);
			Near(Vector3.down, Quaternion.LookRotation(Vector3.down) * Vector3.forward);
			Quaternion a = Quaternion.Euler(0, 90, 0), b = Quaternion.Euler(90, 0, 0);
			Vector3 v = new Vector3(1, 2, 3);
			Near(a * (b * v), (a * b) * v);
			Assert.True(Quaternion.Inverse(a) * a == Quaternion.identity);
			Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, a), 2);
			Assert.Equal(30f, Quaternion.Angle(Quaternion.identity, Quaternion.RotateTowards(Quaternion.identity, a, 30)), 2);
			Assert.True(Quaternion.RotateTowards(Quaternion.identity, a, 120) == a);
		}

		[Fact]
		public void AnimationCurveInterpolatesBetweenKeysAndClampsOutside()
		{
			AnimationCurve line = AnimationCurve.Linear(0, 0, 2, 4);
			Assert.Equal(2f, line.Evaluate(1), 4);
			Assert.Equal(0f, line.Evaluate(-1), 4);
			Assert.Equal(4f, line.Evaluate(3), 4);
			AnimationCurve ease = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			Assert.Equal(0.15625f, ease.Evaluate(0.25f), 4);
			AnimationCurve slope = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 0, -1, -1));
			Assert.Equal(0.25f, slope.Evaluate(0.5f), 4);
		}

		[Fact]
		public void CameraProjectsPointsAndItsRaysHitThemAgain()
		{
			EngineHost.Reset();
			GameObject go = new GameObject("Cam");
			go.tag = "MainCamera";
			Camera cam = go.AddComponent<Camera>();
			go.transform.position = new Vector3(0, 10, -10);
			go.transform.rotation = Quaternion.LookRotation(new Vector3(0, -10, 10));
			Assert.Same(cam, Camera.main);

			Vector3 centre = cam.WorldToScreenPoint(Vector3.zero);
			Near(new Vector3(Screen.width / 2f, Screen.height / 2f, Mathf.Sqrt(200)), centre);
			Vector3 p = new Vector3(3, 1, 2), s = cam.WorldToScreenPoint(p);
			Ray ray = cam.ScreenPointToRay(s);
			Near(p, ray.origin + ray.direction * Vector3.Distance(ray.origin, p));

			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
			Assert.True(GeometryUtility.TestPlanesAABB(planes, new Bounds(p, Vector3.one)));
			Assert.False(GeometryUtility.TestPlanesAABB(planes, new Bounds(new Vector3(0, 20, -20), Vector3.one)));
			EngineHost.Reset();
		}
	}
}
