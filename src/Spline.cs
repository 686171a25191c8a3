using UnityEngine;

/// <summary>
/// Path drawing for the editor's scene view (MoveOnTrack draws its lane with it). Gizmos are drawn
/// by the editor only; in the player nothing is drawn.
/// </summary>
public static class Spline
{
	public static void GizmoDraw(Vector3[] pts, float t, EasingType easing, bool easeIn, bool easeOut, int steps, Color lineColor, Color pointColor)
	{
	}
}
