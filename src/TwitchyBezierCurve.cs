/*
 * Evaluates one cubic Bezier curve from four local-space points and returns the results in world
 * space.
 */
using UnityEngine;

public class TwitchyBezierCurve : MonoBehaviour
{
	//Members::::::::/
	//Variables::/
	public Vector3[] points;
	
	
	//Functions:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
	// Custom Defined Functions:::::::/
	public void Reset()
	{
		points = new Vector3[]
		{
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
	}
	
	public Vector3 GetPoint(float t)
	{
		return transform.TransformPoint(Twitchy.Math.BezierCurve.GetPoint(points[0], points[1], points[2], points[3], t));
	}
	
	public Vector3 GetVelocity(float t)
	{
		// Transforming the derivative as a point adds the object's position, which is subtracted
		// again, leaving a vector rotated and scaled by the transform.
		return transform.TransformPoint(Twitchy.Math.BezierCurve.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}
}
