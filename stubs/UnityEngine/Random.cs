// Stand-in for the Unity engine (UnityEngine): Random, one generator for the whole game.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		/// <summary>A float in 0..1, both ends included.</summary>
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		/// <summary>min..max, both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>min included, max excluded; min when they are equal (from above when max &lt; min, as Unity).</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
				return rng.Next(min, max);
			return min > max ? min - rng.Next(0, min - max) : min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double r = Math.Sqrt(rng.NextDouble()), a = rng.NextDouble() * 2.0 * Math.PI;
				return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = rng.NextDouble() * 2.0 - 1.0, a = rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
			}
		}

		/// <summary>A uniformly distributed rotation (Shoemake's method).</summary>
		public static Quaternion rotation
		{
			get
			{
				double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2.0 * Math.PI, u3 = rng.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
