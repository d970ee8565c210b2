// Stand-in for the engine's Random: the members the game calls, drawn from one System.Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// EngineLoop.Reset starts the draws again from a fixed seed, so that a run can be played again.
		internal static void Reseed(int seed)
		{
			rng = new System.Random(seed);
		}

		// min included, max left out; when max is below min the range runs the other way.
		public static int Range(int min, int max)
		{
			if (min == max)
			{
				return min;
			}
			if (max < min)
			{
				return max + 1 + rng.Next(min - max);
			}
			return rng.Next(min, max);
		}

		// Both ends can come out.
		public static float Range(float min, float max)
		{
			return min + (max - min) * Value01();
		}

		public static float RandomRange(float min, float max)
		{
			return Range(min, max);
		}

		// A colour of random hue, saturation, value and alpha, each within its range.
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			float h = Mathf.Lerp(hueMin, hueMax, Value01());
			float s = Mathf.Lerp(saturationMin, saturationMax, Value01());
			float v = Mathf.Lerp(valueMin, valueMax, Value01());
			Color c = FromHSV(h, s, v);
			c.a = Mathf.Lerp(alphaMin, alphaMax, Value01());
			return c;
		}

		// A number in [0, 1], both ends included.
		static float Value01()
		{
			return (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));
		}

		// h, s and v in [0, 1]; h walks red, yellow, green, cyan, blue, magenta.
		static Color FromHSV(float h, float s, float v)
		{
			float sector = (h - Mathf.Floor(h)) * 6f;
			int i = Mathf.FloorToInt(sector) % 6;
			float f = sector - Mathf.Floor(sector);
			float p = v * (1f - s);
			float q = v * (1f - s * f);
			float t = v * (1f - s * (1f - f));
			switch (i)
			{
				case 0: return new Color(v, t, p);
				case 1: return new Color(q, v, p);
				case 2: return new Color(p, v, t);
				case 3: return new Color(p, q, v);
				case 4: return new Color(t, p, v);
				default: return new Color(v, p, q);
			}
		}
	}
}
