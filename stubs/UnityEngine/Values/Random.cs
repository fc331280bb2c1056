// Stand-in for UnityEngine.Random: static random numbers backed by System.Random (int Range max-exclusive, float Range inclusive).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		static int s_Seed;

		public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); }

		// 0..1, both ends inclusive.
		public static float value => s_Rng.Next(0, 16777217) / 16777216f;

		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
		// min inclusive, max exclusive; equal bounds give min; swapped bounds give (max, min].
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive > minInclusive) return (int)(minInclusive + (long)(s_Rng.NextDouble() * ((long)maxExclusive - minInclusive)));
			if (maxExclusive == minInclusive) return minInclusive;
			return maxExclusive + 1 + (int)(s_Rng.NextDouble() * ((long)minInclusive - maxExclusive));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = (float)(s_Rng.NextDouble() * 2.0 * Math.PI);
				float r = MathF.Sqrt(value);
				return new Vector2(MathF.Cos(angle) * r, MathF.Sin(angle) * r);
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = value * 2f - 1f;
				float angle = (float)(s_Rng.NextDouble() * 2.0 * Math.PI);
				float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
				return new Vector3(MathF.Cos(angle) * r, MathF.Sin(angle) * r, z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
	}
}
