// Stand-in for Unity's Random (UnityEngine): a seeded xorshift128 generator with a saveable state.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0;
			internal uint s1;
			internal uint s2;
			internal uint s3;
		}

		private static State s_state = seeded(0x5eed);

		// A fixed first seed, so that runs of the player loop repeat.
		public static State state
		{
			get { return s_state; }
			set { s_state = value; }
		}

		public static void InitState(int seed)
		{
			s_state = seeded(seed);
		}

		// Uniform in [0, 1], both ends included.
		public static float value
		{
			get { return (next() & 0x7FFFFF) / (float)0x7FFFFF; }
		}

		// Uniform in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// Uniform in [min, max), max excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min)
			{
				return min;
			}
			long span = (long)max - min;
			return (int)(min + (long)(next() % (ulong)span));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 point = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (point.sqrMagnitude <= 1f)
					{
						return point;
					}
				}
			}
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (point.sqrMagnitude <= 1f)
					{
						return point;
					}
				}
			}
		}

		private static State seeded(int seed)
		{
			// Spread the seed over the four words with a multiplicative step, as a Mersenne twister seeds its table.
			State seeded_state = new State();
			uint word = (uint)seed;
			seeded_state.s0 = word;
			word = 1812433253u * (word ^ (word >> 30)) + 1u;
			seeded_state.s1 = word;
			word = 1812433253u * (word ^ (word >> 30)) + 2u;
			seeded_state.s2 = word;
			word = 1812433253u * (word ^ (word >> 30)) + 3u;
			seeded_state.s3 = word;
			if ((seeded_state.s0 | seeded_state.s1 | seeded_state.s2 | seeded_state.s3) == 0u)
			{
				seeded_state.s3 = 1u;
			}
			return seeded_state;
		}

		private static uint next()
		{
			uint t = s_state.s0 ^ (s_state.s0 << 11);
			s_state.s0 = s_state.s1;
			s_state.s1 = s_state.s2;
			s_state.s2 = s_state.s3;
			s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
			return s_state.s3;
		}
	}
}
