// Part of the tween stand-ins (iTween, DOTween): the easing curves, named as both libraries name
// them ("easeInOutSine", "InOutSine", "linear"). A curve maps the share of time gone (0..1) to the
// share of the way gone, which may overshoot for Back and Elastic.
using System;

internal static class Easing
{
	public static float Evaluate(string name, float t)
	{
		string n = name.StartsWith("ease") ? name.Substring(4) : name;
		string mode = n.StartsWith("InOut") ? "InOut" : n.StartsWith("In") ? "In" : n.StartsWith("Out") ? "Out" : "";
		Func<float, float> ease = In(n.Substring(mode.Length));
		switch (mode)
		{
			case "In":
				return ease(t);
			case "Out":
				return 1f - ease(1f - t);
			case "InOut":
				return t < 0.5f ? ease(2f * t) / 2f : 1f - ease(2f - 2f * t) / 2f;
			default:
				return t;
		}
	}

	// The "in" form of each family; the others mirror it.
	static Func<float, float> In(string family)
	{
		switch (family)
		{
			case "Quad": return t => t * t;
			case "Cubic": return t => t * t * t;
			case "Quart": return t => t * t * t * t;
			case "Quint": return t => t * t * t * t * t;
			case "Sine": return t => 1f - (float)Math.Cos(t * Math.PI / 2);
			case "Expo": return t => t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
			case "Circ": return t => 1f - (float)Math.Sqrt(1 - t * t);
			case "Back": return t => 2.70158f * t * t * t - 1.70158f * t * t;
			case "Elastic": return t => t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * 2 * Math.PI / 3));
			case "Bounce": return t => 1f - OutBounce(1f - t);
			default: return t => t;
		}
	}

	static float OutBounce(float t)
	{
		if (t < 1f / 2.75f)
		{
			return 7.5625f * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return 7.5625f * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return 7.5625f * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
