using UnityEngine;

/// <summary>
/// All structures related with art, colors, and how to shade
/// </summary>
public class TwitchyArtist : MonoBehaviour
{
	/// <summary>
	/// Any channel passed as -1 keeps the original value, so ChangeColor(c, -1, -1, -1, 0.5f)
	/// changes only alpha. The check is an exact float match, so no other negative value acts as
	/// "keep".
	/// </summary>
	public static Color ChangeColor(Color originalColor, float r, float g, float b, float a)
	{
		float newR = r;
		if (r == -1.0f)
		{
			newR = originalColor[0];
		}
		
		float newG = g;
		if (g == -1.0f)
		{
			newG = originalColor[1];
		}
		
		float newB = b;
		if (b == -1.0f)
		{
			newB = originalColor[2];
		}
		
		float newA = a;
		if (a == -1.0f)
		{
			newA = originalColor[3];
		}
		
		return new Color(newR, newG, newB, newA);
	}
}
