using HutongGames;
using UnityEngine;

public class CarMovement : MoveOnTrack
{
	/// <summary>
	/// Catmull-Rom interpolation at constant speed. t is the fraction of the total length mag, and
	/// s is the length before currPt.
	/// </summary>
	public override Vector3 InterpConstantSpeed (float t, ref int pIdx, ref float st)
	{
		currPt = pIdx;
		double newt = (s + sizes [currPt]) / mag;
		float addsize=0;
		while (newt < t) {
			addsize += sizes[currPt];
			++currPt;
			// Indices wrap modulo posPath.Length-1, so the last point is never used as a control
			// point.
			currPt = (int)Mathf.Repeat ((float)currPt, (posPath.Length-1));
			newt = (s + addsize + sizes[currPt]) / mag;
		}
		s += addsize;
		double newt0 = s / mag;
		u = (t - newt0) / (newt - newt0);
		u = Mathf.Clamp01 ((float)u);
		// Once t reaches 1, s resets for the next lap.
		if (t >= 1) {
			s = 0;
		}
		this.targetPoints [0] = posPath [(int)Mathf.Repeat ((float)currPt - 1,(posPath.Length-1))];
		this.targetPoints [1] = posPath [currPt];
		this.targetPoints [2] = posPath [(int)Mathf.Repeat ((float)currPt + 1,(posPath.Length-1))];
		this.targetPoints [3] = posPath [(int)Mathf.Repeat ((float)currPt + 2,(posPath.Length-1))];
		st = (float)u;
		pIdx = (int)Mathf.Repeat((float)currPt, (posPath.Length-1));
		return 0.5f * ((-this.targetPoints [0] + 3f * this.targetPoints [1] - 3f * this.targetPoints [2] +
			this.targetPoints [3]) * (float)(u * u * u) + (2f * this.targetPoints [0] - 5f * this.targetPoints [1] + 4f * this.targetPoints [2] -this.targetPoints [3]) * (float)(u * u) + (-this.targetPoints [0] + this.targetPoints [2]) * (float)u +2f * this.targetPoints [1]);
	}
}
