// Stand-in for UnityEngine's Random: one shared generator, deterministic from the seed given to InitState.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// The engine hands back its state so that setting it later resumes the same sequence; here the
		// generator is reseeded with the value handed back, which gives the same property.
		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { int s = rng.Next(); rng = new System.Random(s); return s; }
			set { InitState(value); }
		}

		// Both ends included.
		public static float Range(float min, float max) { return min + (max - min) * (rng.Next(0x1000001) / 16777216f); }

		// max excluded (min when they are equal).
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			return min == max ? min : min - rng.Next(min - max);
		}
	}
}
