using UnityEngine;
using Xunit;

namespace TelneRen.Tests
{
	/// <summary>The engine stand-in's maths that hex positions and unit facing rest on.</summary>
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
			Near(new Vector3(90, 40, 0), Quaternion.Euler(90, 40, 0).eulerAngles);
		}

		[Fact]
		public void LookRotationFacesTheGivenDirection()
		{
			Assert.True(Quaternion.LookRotation(Vector3.forward, Vector3.up) == Quaternion.identity);
			Near(new Vector3(0, 45, 0), Quaternion.LookRotation(new Vector3(1, 0, 1)).eulerAngles);
			Near(Vector3.right, Quaternion.LookRotation(Vector3.right) * Vector3.forward);
			Near(Vector3.down, Quaternion.LookRotation(Vector3.down) * Vector3.forward);
		}
	}
}
