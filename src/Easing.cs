public enum EasingType { Cubic, EaseInOut }

/// <summary>Easing of a fraction t in [0,1]: EaseIn starts slow, EaseOut ends slow, EaseInOut both.</summary>
public static class Easing
{
	static float In(float t, EasingType type)
	{
		switch (type)
		{
			case EasingType.Cubic: return t * t * t;
			case EasingType.EaseInOut: return EaseInOut(t, EasingType.Cubic);
			default: return t;
		}
	}

	public static float EaseIn(float t, EasingType type) { return In(t, type); }

	public static float EaseOut(float t, EasingType type) { return 1f - In(1f - t, type); }

	public static float EaseInOut(float t, EasingType type)
	{
		return t < 0.5f ? In(t * 2f, type) / 2f : 1f - In((1f - t) * 2f, type) / 2f;
	}
}
