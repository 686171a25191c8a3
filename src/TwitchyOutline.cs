/*
 * Draws a UI outline by stamping shadow copies of the graphic's vertices at quality points around
 * an ellipse. Each pass offsets by effectDistance scaled by the sine and cosine of its angle,
 * starting straight up: quality 4 gives offsets at 0, 90, 180 and 270 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TwitchyOutline : Outline
{
	#region Fields
	[SerializeField, Range(3, 256)] protected int quality = 4;
	#endregion

	#region Methods
	#region Override
	public override void ModifyVertices(List<UIVertex> verts)
	{
		if (!IsActive())
			return;

		float angle = 360.0f / quality;
		float radian = 0.0f;
		float radian_unit = Mathf.Deg2Rad * 1.0f;
		int start = 0;
		int end = verts.Count;

		for (int i = 0; i < quality; i++)
		{
			radian = radian_unit * (angle * i);
			ApplyShadow(verts, effectColor, start, end, effectDistance.x * Mathf.Sin(radian), effectDistance.y * Mathf.Cos(radian));

			// The next pass works on the vertices just appended, each pass adding one
			// original-sized copy, so quality 4 leaves five times the original count.
			start = end;
			end = verts.Count;
		}
	}
	#endregion
	#endregion
}
