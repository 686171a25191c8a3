using UnityEngine;

namespace Twitchy.Game
{
	public static class AnimationCurveUtility
	{
		/// <summary>Makes every segment of the curve a straight line: each key's tangents take the slopes to its
		/// neighbours.</summary>
		public static void SetCurveLinear(AnimationCurve curve)
		{
			Keyframe[] keys = curve.keys;
			for (int i = 0; i < keys.Length; i++)
			{
				if (i > 0) keys[i].inTangent = (keys[i].value - keys[i - 1].value) / (keys[i].time - keys[i - 1].time);
				if (i < keys.Length - 1) keys[i].outTangent = (keys[i + 1].value - keys[i].value) / (keys[i + 1].time - keys[i].time);
			}
			curve.keys = keys;
		}
	}
}
