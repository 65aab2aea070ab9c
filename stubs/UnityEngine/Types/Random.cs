// Stand-in for Unity's UnityEngine.Random: seeded with a fixed value (again at each engine reset), so headless runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		const int Seed = 20240101;
		static System.Random rng = new System.Random(Seed);

		static Random()
		{
			EngineLoop.Resetting += () => rng = new System.Random(Seed);
		}

		/// <summary>An int in [min, max); max itself is never returned. With max &lt; min the range is (max, min].</summary>
		public static int Range(int min, int max)
		{
			if (max == min) return min;
			if (max < min) return rng.Next(max + 1, min + 1);
			return rng.Next(min, max);
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (float)rng.NextDouble() * (max - min);
		}

		/// <summary>A point spread evenly over the disc of radius 1.</summary>
		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = rng.NextDouble() * 2.0 * Math.PI;
				double radius = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}
}
