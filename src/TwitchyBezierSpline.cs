/*
 * Holds a chain of cubic Bezier segments in local space. Points 0, 3, 6 and so on are joints, each
 * shared by neighbouring segments, and the points between them are handles. Each joint has one
 * mode, and index (i + 1) / 3 maps a point to its joint, so points 2, 3 and 4 all belong to joint
 * 1. SetControlPoint moves a joint together with its handles, then EnforceControlPointMode
 * restores the joint's Aligned or Mirrored rule. In loop mode the last joint is kept equal to
 * point 0 and shares its mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwitchyBezierSpline : MonoBehaviour
{
	public enum BezierControlPointMode
	{
		Free,
		Aligned,
		Mirrored
	}

	//Members:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
	//Variables::/
	[SerializeField] protected List<Vector3> controlPoints;
	/// <summary>
	/// One entry per joint, so its count should stay at (controlPoints.Count - 1) / 3 + 1; Reset,
	/// AddCurve and DeleteCurve keep the two lists in step.
	/// </summary>
	[SerializeField] protected List<BezierControlPointMode> controlPointsModes;
	[SerializeField] protected bool isLoop = false;
	
	
	//Functions:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
	//Custom Defined Functions:::::::/
	public Vector3 GetControlPoint(int _index) { return controlPoints[_index]; }
	public BezierControlPointMode GetControlPointMode(int _index) { return controlPointsModes[(_index + 1) / 3]; }

	public void SetControlPointMode(int _index, BezierControlPointMode _mode)
	{
		controlPointsModes[(_index + 1) / 3] = _mode;
		EnforceControlPointMode(_index);
	}

	public bool IsLoop
	{
		get
		{
			return isLoop;
		}

		set
		{
			isLoop = value;
			if (isLoop == true)
			{
				controlPointsModes[controlPointsModes.Count - 1] = controlPointsModes[0];
				// Setting point 0 to its own position gives a zero delta but copies it onto the
				// last point and enforces its mode.
				SetControlPoint(0, controlPoints[0]);
			}
		}
	}

	public int ControlPointNum { get { return controlPoints.Count; } }
	/// <summary>
	/// For example, 7 points give (7 - 1) / 3 = 2 segments.
	/// </summary>
	public int CurveNum { get { return (controlPoints.Count - 1) / 3; } }
	
	public void SetControlPoint(int _index, Vector3 _newControlPointPos)
	{
		// Only a joint drags its neighbouring handles by the same delta, which keeps the curve
		// shape around the joint; a handle moves alone.
		if (_index % 3 == 0)
		{
			Vector3 delta = _newControlPointPos - controlPoints[_index];
			if (IsLoop == true)
			{
				// Point 0 and the last point are the same joint, so moving either one updates
				// both, plus point 1 and the point before the last.
				if (_index == 0)
				{
					controlPoints[1] += delta;
					controlPoints[controlPoints.Count - 2] += delta;
					controlPoints[controlPoints.Count - 1] = _newControlPointPos;
				}
				else if (_index == controlPoints.Count - 1)
				{
					controlPoints[0] = _newControlPointPos;
					controlPoints[1] += delta;
					controlPoints[_index - 1] += delta;
				}
				else
				{
					controlPoints[_index - 1] += delta;
					controlPoints[_index + 1] += delta;
				}
			}
			else
			{
				if (_index > 0)
				{
					controlPoints[_index - 1] += delta;
				}
				
				if (_index + 1 < controlPoints.Count)
				{
					controlPoints[_index + 1] += delta;
				}
			}
		}

		controlPoints[_index] = _newControlPointPos;
		EnforceControlPointMode(_index);
	}
	
	public void Reset()
	{
		controlPoints = new List<Vector3>
		{
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
		controlPointsModes = new List<BezierControlPointMode>
		{
			BezierControlPointMode.Free,
			BezierControlPointMode.Free
		};
	}
	
	public void AddCurve()
	{
		// New points are spaced 1 unit apart along x, starting from the old last point.
		Vector3 point = controlPoints[controlPoints.Count - 1];
		point.x += 1f;
		controlPoints.Add(new Vector3(point.x, point.y, point.z));
		point.x += 1f;
		controlPoints.Add(new Vector3(point.x, point.y, point.z));
		point.x += 1f;
		controlPoints.Add(new Vector3(point.x, point.y, point.z));
		
		controlPointsModes.Add(BezierControlPointMode.Free);
		// Count - 4 is the previous last joint, which now has a handle on both sides.
		EnforceControlPointMode(controlPoints.Count - 4);
		
		if (IsLoop == true)
		{
			controlPoints[controlPoints.Count - 1] = controlPoints[0];
			controlPointsModes[controlPointsModes.Count - 1] = controlPointsModes[0];
			EnforceControlPointMode(0);
		}
	}
	
	public void DeleteCurve()
	{
		// The first segment is never removed, so at least four points remain.
		if (controlPoints.Count > 4)
		{
			controlPoints.RemoveRange(controlPoints.Count - 3, 3);
			controlPointsModes.RemoveAt(controlPointsModes.Count - 1);
			
			if (IsLoop == true)
			{
				// Closing the loop again makes the new last point equal point 0 and copies its mode.
				controlPoints[controlPoints.Count - 1] = controlPoints[0];
				controlPointsModes[controlPointsModes.Count - 1] = controlPointsModes[0];
				EnforceControlPointMode(0);
			}
		}
	}
	
	public Vector3 GetPoint(float t)
	{
		int i;
		if (t >= 1.0f)
		{
			t = 1.0f;
			i = controlPoints.Count - 4;
		}
		else
		{
			// Spreads t over all segments. With 2 segments, t = 0.6 becomes 1.2, which selects
			// segment 1 (points 3 to 6) at local t 0.2. A t of 1 or more is handled above, so it
			// selects the end of the last segment instead of indexing past it.
			t = Mathf.Clamp01(t) * CurveNum;
			i = (int)t;
			t -= i;
			i *= 3;
		}
		
		return transform.TransformPoint(Twitchy.Math.BezierCurve.GetPoint(controlPoints[i], controlPoints[i + 1], controlPoints[i + 2], controlPoints[i + 3], t));
	}
	
	public Vector3 GetVelocity(float t)
	{
		int i;
		if (t >= 1.0f)
		{
			t = 1.0f;
			i = controlPoints.Count - 4;
		}
		else
		{
			t = Mathf.Clamp01(t) * CurveNum;
			i = (int)t;
			t -= i;
			i *= 3;
		}
		
		return transform.TransformPoint(Twitchy.Math.BezierCurve.GetFirstDerivative(controlPoints[i], controlPoints[i + 1], controlPoints[i + 2], controlPoints[i + 3], t)) - transform.position;
	}

	public Vector3 GetDirection(float t)
	{
		return GetVelocity(t).normalized;
	}
	
	protected void EnforceControlPointMode(int _index)
	{
		int curveIdx = (_index + 1) / 3;
		BezierControlPointMode mode = controlPointsModes[curveIdx];
		// Free joints are never adjusted. In an open spline, the start and end joints have only
		// one handle and are also skipped.
		if (mode == BezierControlPointMode.Free || (IsLoop == false && (curveIdx == 0 || curveIdx == controlPointsModes.Count - 1)))
		{
			return;
		}
		
		// The handle on the same side as _index stays fixed and the opposite one is recomputed;
		// when _index is the joint itself, the previous handle stays fixed. Indices past either
		// end wrap across the shared loop joint: the point before 0 is Count - 2, and the point
		// after the last is 1.
		int middleIdx = curveIdx * 3;
		int fixedIdx, enforcedIdx;
		if (_index <= middleIdx)
		{
			fixedIdx = middleIdx - 1;
			if (fixedIdx < 0)
			{
				fixedIdx = controlPoints.Count - 2;
			}
			enforcedIdx = middleIdx + 1;
			if (enforcedIdx >= controlPoints.Count)
			{
				enforcedIdx = 1;
			}
		}
		else
		{
			fixedIdx = middleIdx + 1;
			if (fixedIdx >= controlPoints.Count)
			{
				fixedIdx = 1;
			}
			enforcedIdx = middleIdx - 1;
			if (enforcedIdx < 0)
			{
				enforcedIdx = controlPoints.Count - 2;
			}
		}
		
		Vector3 middle = controlPoints[middleIdx];
		// Mirrored places the enforced handle opposite the fixed one at the same distance, while
		// Aligned keeps that direction but the enforced handle's own distance. For example, with
		// the joint at (3,0,0), the fixed handle at (2,0,0) and the enforced handle 2 units away,
		// Aligned gives (5,0,0) and Mirrored gives (4,0,0).
		Vector3 enforcedTang = middle - controlPoints[fixedIdx];
		if (mode == BezierControlPointMode.Aligned)
		{
			enforcedTang = enforcedTang.normalized * Vector3.Distance(middle, controlPoints[enforcedIdx]);
		}
		else if (mode == BezierControlPointMode.Mirrored)
		{
			//Nothing now
		}
		
		controlPoints[enforcedIdx] = middle + enforcedTang;
	}
}
