using System;
using UnityEngine;

namespace Twitchy.Math
{
	public static class ColorCollection
	{
		public static float ColorFloatDifference(Color color_1, Color color_2)
		{
			// Sum of channel distances, ranging from 0 to 4 for channels in 0..1.
			return Mathf.Abs (color_1.r - color_2.r) + Mathf.Abs (color_1.g - color_2.g) + Mathf.Abs (color_1.b - color_2.b) + Mathf.Abs (color_1.a - color_2.a);
		}
		
		public static Color Abs(Color color_1, Color color_2)
		{
			float r = Mathf.Abs (color_1.r - color_2.r);
			float g = Mathf.Abs (color_1.g - color_2.g);
			float b = Mathf.Abs (color_1.b - color_2.b);
			float a = Mathf.Abs (color_1.a - color_2.a);
			Color toReturn = new Color (r, g, b, a);
			return toReturn;
		}
		
		/// <summary>
		/// Interpolates from the smaller channel of each pair, not from color_1, so the ratio
		/// always runs from the lower toward the higher channel whichever color comes first.
		/// </summary>
		public static Color RatioColor(Color color_1, Color color_2, float ratio)
		{
			Color difference = Abs (color_1, color_2);
			
			float baseRed;
			if (color_1.r < color_2.r) baseRed = color_1.r;
			else baseRed = color_2.r;
			
			float baseGreen;
			if (color_1.g < color_2.g) baseGreen = color_1.g;
			else baseGreen = color_2.g;
			
			float baseBlue;
			if (color_1.b < color_2.b) baseBlue = color_1.b;
			else baseBlue = color_2.b;
			
			float baseAlpha;
			if (color_1.a < color_2.a) baseAlpha = color_1.a;
			else baseAlpha = color_2.a;
			
			return new Color(baseRed + difference.r * ratio, baseGreen + difference.g * ratio, baseBlue + difference.b * ratio, baseAlpha + difference.a * ratio);
		}
		
		public static Vector4 ConvertColorToVector4(Color color)
		{
			return new Vector4(color.r, color.g, color.b, color.a);
		}
		
		public static Color ConvertVector4ToColor(Vector4 vector)
		{
			return new Color(vector.x, vector.y, vector.z, vector.w);
		}
		
		/// <summary>
		/// Passing -1 for a channel keeps the base color's channel.
		/// </summary>
		public static Color CreateColor(Color baseColor, float r, float g, float b, float a)
		{
			Color c = Color.white;
			if (r == -1f)
				c.r = baseColor.r;
			else
				c.r = r;
			if (g == -1f)
				c.g = baseColor.g;
			else
				c.g = g;
			if (b == -1f)
				c.b = baseColor.b;
			else
				c.b = b;
			if (a == -1f)
				c.a = baseColor.a;
			else
				c.a = a;
			return c;
		}
	}
	
	public static class MathGeneral
	{
		/// <summary>
		/// Smooth the specified from, to and completionRatio.
		/// This is the most primitive ease-in-ease-out function
		/// </summary>
		/// <param name='from'>
		/// Start value.
		/// </param>
		/// <param name='to'>
		/// End value.
		/// </param>
		/// <param name='completionRatio'>
		/// Completed ratio.
		/// </param>
		public static float Smooth(float from, float to, float completionRatio)
		{
			float angle = (Mathf.PI / 2f) * (completionRatio);
			// cos(x+π/2)² equals sin(x)², so this goes from 0 at ratio 0 to 1 at ratio 1, easing
			// in.
			float ratio = Mathf.Cos(angle + Mathf.PI / 2f);
			ratio *= ratio;
			float toReturn = (to - from) * ratio;
			toReturn += from;
			return toReturn;
		}

		public static float SmoothReduce(float from, float to, float completionRatio)
		{
			float angle = (Mathf.PI / 2f) * (completionRatio);
			float ratio = Mathf.Cos(angle);
			ratio *= ratio;
			// Returns the remaining offset only, not from added back; for example, at ratio 0 the
			// result is from-to, and at ratio 1 it is 0.
			float toReturn = (from - to) * ratio;
			return toReturn;
		}
		
		public static float SmoothEnd(float from, float to, float completionRatio)
		{
			float angle = (Mathf.PI / 4f) * (completionRatio);
			float ratio = Mathf.Cos(angle + Mathf.PI / 4f);
			ratio *= ratio;
			float toReturn = (from - to) * ratio;
			// cos² runs from 0.5 to 0 here, so doubling spans (from-to) down to 0.
			toReturn *= 2f;
			return toReturn;
		}

		/// <summary>
		/// This always return positive
		/// </summary>
		/// <returns>The loop.</returns>
		/// <param name="containerLength">Container length.</param>
		/// <param name="currentIndex">Current index.</param>
		/// <param name="indexDelta">Index delta.</param>
		public static int IndexLoop(int containerLength, int currentIndex, int indexDelta)
		{
			// Wraps an index into 0..length-1; for example, length 5, index 1 and delta -3 give 3.
			int distance = currentIndex + indexDelta;
			
			// Loop around the index.
			if (distance >= containerLength)
				distance %= containerLength;
			
			// Transform negative loops to positive loops.
			else if (distance < 0)
			{
				distance %= containerLength;
				distance += containerLength;
				// Reducing first keeps any step below zero within one length, so the add always
				// gives a positive result.
				distance %= containerLength;
			}
			return distance;
		}

    public static int GetCirclePartWithAngleNo(int dividedCircleParts, float angle)
    {
      // Float division, so parts that do not divide 360 evenly keep their fraction; for example,
      // 7 parts give a size of about 51.43.
      float partSize = 360f / dividedCircleParts;
      float halfPartSize = partSize / 2; 
      int partNo = Mathf.FloorToInt(angle / partSize);
      int realPartNoWithHalfPartScreening = partNo;
      // Rounds to the nearest part centre; for example, 4 parts and 50 degrees give 1, and an
      // angle past the last half-part wraps to 0.
      if (angle - partNo * partSize >= halfPartSize)
        realPartNoWithHalfPartScreening++;
      if (realPartNoWithHalfPartScreening >= dividedCircleParts)
        realPartNoWithHalfPartScreening = 0;
      return realPartNoWithHalfPartScreening;
    }
	}
}
