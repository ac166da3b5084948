// Stand-in for UnityEngine.Random (Unity engine): a seedable xorshift128 generator shared by the whole game.
using System;

namespace UnityEngine
{
	public static partial class Random
	{
		struct State { public uint s0, s1, s2, s3; }

		static State s_state = Seeded(Environment.TickCount);

		static State Seeded(int seed)
		{
			State s;
			s.s0 = (uint)seed;
			s.s1 = s.s0 * 1812433253u + 1u;
			s.s2 = s.s1 * 1812433253u + 1u;
			s.s3 = s.s2 * 1812433253u + 1u;
			return s;
		}

		public static void InitState(int seed) { s_state = Seeded(seed); }

		static uint Next()
		{
			uint t = s_state.s0 ^ (s_state.s0 << 11);
			s_state.s0 = s_state.s1;
			s_state.s1 = s_state.s2;
			s_state.s2 = s_state.s3;
			s_state.s3 = s_state.s3 ^ (s_state.s3 >> 19) ^ t ^ (t >> 8);
			return s_state.s3;
		}

		// 0..1, both ends included.
		public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

		// min..max, both ends included.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// min..max-1; min when the range is empty.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
			if (minInclusive > maxExclusive) return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
			return minInclusive;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = value * Math.PI * 2.0;
				float radius = (float)Math.Sqrt(value);
				return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
			}
		}
	}
}
