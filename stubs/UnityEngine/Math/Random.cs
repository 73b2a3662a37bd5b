// Stand-in for the Unity engine (UnityEngine): Random, a seedable xorshift128 generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0, s1, s2, s3;
		}

		static State s_State = Seeded(Environment.TickCount);

		static State Seeded(int seed)
		{
			State st;
			st.s0 = (uint)seed;
			st.s1 = st.s0 * 1812433253u + 1u;
			st.s2 = st.s1 * 1812433253u + 1u;
			st.s3 = st.s2 * 1812433253u + 1u;
			if ((st.s0 | st.s1 | st.s2 | st.s3) == 0u) st.s3 = 1u;
			return st;
		}

		public static State state { get { return s_State; } set { s_State = value; } }

		public static void InitState(int seed) { s_State = Seeded(seed); }

		static uint NextUInt()
		{
			uint t = s_State.s0 ^ (s_State.s0 << 11);
			s_State.s0 = s_State.s1;
			s_State.s1 = s_State.s2;
			s_State.s2 = s_State.s3;
			s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
			return s_State.s3;
		}

		// Uniform in [0, 1], both ends included.
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// Max exclusive; when max < min the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			long span = (long)max - min;
			if (span > 0) return (int)(min + (long)(NextUInt() % (ulong)span));
			return (int)(min - (long)(NextUInt() % (ulong)(-span)));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 p;
				do p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 p;
				do p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				while (p.sqrMagnitude > 1f);
				return p;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 p;
				do p = insideUnitSphere;
				while (p.sqrMagnitude < 1E-06f);
				return p.normalized;
			}
		}

		public static Quaternion rotation
		{
			get
			{
				Quaternion q;
				float sqr;
				do
				{
					q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					sqr = Quaternion.Dot(q, q);
				}
				while (sqr > 1f || sqr < 1E-06f);
				return Quaternion.Normalize(q);
			}
		}

		public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			Color c = Color.HSVToRGB(Mathf.Lerp(hueMin, hueMax, value), Mathf.Lerp(saturationMin, saturationMax, value), Mathf.Lerp(valueMin, valueMax, value), true);
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
