using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Regular polygon graph.
/// </summary>
public class RegularPolygonGraph : Graphic
{

	/// <summary>
	/// The line thickness.
	/// </summary>
	[SerializeField]
	private float LineThickness = 2f;

	/// <summary>
	/// The length of the unit.
	/// </summary>
	[SerializeField]
	private float unitLength = 10f;

	/// <summary>
	/// The number of edges.
	/// </summary>
	[SerializeField]
	private int numOfEdges = 5;

	/// <summary>
	/// The number of level.
	/// </summary>
	[SerializeField]
	private int numOfLevel = 5;

	/// <summary>
	/// Raises the fill vbo event.
	/// </summary>
	/// <param name="vbo">Vbo.</param>
	protected override void OnFillVBO(List<UIVertex> vbo)
	{
		// A shape needs at least three edges; this returns before the list is cleared.
		if (numOfEdges < 3)
		{
			return;
		}

		var center = Vector2.zero;

		// The pivot is in 0..1 and is added to unitLength as a radius. For example, pivot 0.5 with
		// unitLength 10 gives a first ring of radius 10.5.
		center.x = rectTransform.pivot.x;
		center.y = rectTransform.pivot.y;

		vbo.Clear();

		var angleDelta = 360f / numOfEdges;
		float angle = 0;
		var deg2Rad = 0.0174532924f;

		var vertices = new Vector2[numOfEdges + 2];

		for (int i = 0; i < numOfEdges; i++)
		{
			// Sin drives x and Cos drives y, so vertex 0 points straight up and the rest follow
			// clockwise in 360 / numOfEdges steps, 72° for five edges.
			angle = deg2Rad * (angleDelta * i);
			vertices[i] = Vector2.zero;
			vertices[i].x = (center.x + unitLength) * Mathf.Sin(angle);
			vertices[i].y = (center.y + unitLength) * Mathf.Cos(angle);
		}

		// The two wrapped copies make the loop draw numOfEdges + 1 segments, the last one
		// retracing the first edge.
		vertices[vertices.Length - 2] = vertices[0];
		vertices[vertices.Length - 1] = vertices[1];

		for (int level = 1; level <= numOfLevel; level++)
		{

			var lastPivotPos = Vector2.zero;
			var lastPivot2Pos = Vector2.zero;

			for (int i = 1; i < vertices.Length; i++)
			{
				// Ring k is the first ring scaled by k, so the rings are evenly spaced.
				var pivotPos = vertices[i - 1] * level;
				var pivot2Pos = vertices[i] * level;
				// The angle is in degrees, as Quaternion.Euler expects.
				var radAngle = Mathf.Atan2(pivot2Pos.y - pivotPos.y, pivot2Pos.x - pivotPos.x) * 180 / Mathf.PI;

				//draw quad
				var leftBottom = pivotPos + new Vector2(0, -LineThickness / 2f);
				var leftTop = pivotPos + new Vector2(0, LineThickness / 2f);
				var rightTop = pivot2Pos + new Vector2(0, LineThickness / 2f);
				var rightBottom = pivot2Pos + new Vector2(0, -LineThickness / 2f);

				// The quad is built horizontally around each endpoint, then turned to the
				// segment's direction so the thickness stays perpendicular to the line.
				leftBottom = (Vector2)RotatePointAroundPivot(leftBottom, pivotPos, new Vector3(0, 0, radAngle));
				leftTop = (Vector2)RotatePointAroundPivot(leftTop, pivotPos, new Vector3(0, 0, radAngle));
				rightTop = (Vector2)RotatePointAroundPivot(rightTop, pivot2Pos, new Vector3(0, 0, radAngle));
				rightBottom = (Vector2)RotatePointAroundPivot(rightBottom, pivot2Pos, new Vector3(0, 0, radAngle));

				var t1 = Vector2.zero;
				var t2 = new Vector2(0, 1);
				var b1 = new Vector2(0.5f, 0);
				var b2 = new Vector2(0.5f, 1);
				var t3 = new Vector2(1, 0);
				var t4 = new Vector2(1, 1);
				var uvs = new[]{ b1, b2, b2, b1 };
				// From the second segment on, a joint quad fills the corner between the previous
				// segment's end and this one's start.
				if (i > 1)
				{
					SetVbo(vbo, new[]{ lastPivotPos, lastPivot2Pos, leftBottom, leftTop }, uvs);
				}

				// Only the two outer ends sample u = 0 and u = 1; everything else uses the u = 0.5
				// column.
				if (i == 1)
				{
					uvs = new[]{ t1, t2, b2, b1 };	
				}
				else if (i == vertices.Length - 1)
				{
					uvs = new[]{ b1, b2, t4, t3 };	
				}

				SetVbo(vbo, new[]{ leftBottom, leftTop, rightTop, rightBottom }, uvs);

				// The previous segment's end points become the first pair of the next joint quad.
				lastPivotPos = rightTop;
				lastPivot2Pos = rightBottom;
			}
		}
		// Draw Edge
		for (int i = 0; i < numOfEdges; i++)
		{
			// Spokes run from the pivot-based center to each vertex of the outermost ring.
			var pivotPos = center;
			var pivot2Pos = vertices[i] * numOfLevel;
			var radAngle = Mathf.Atan2(pivot2Pos.y - pivotPos.y, pivot2Pos.x - pivotPos.x) * 180 / Mathf.PI;

			//draw quad
			var leftBottom = pivotPos + new Vector2(0, -LineThickness / 2f);
			var leftTop = pivotPos + new Vector2(0, LineThickness / 2f);
			var rightTop = pivot2Pos + new Vector2(0, LineThickness / 2f);
			var rightBottom = pivot2Pos + new Vector2(0, -LineThickness / 2f);

			leftBottom = (Vector2)RotatePointAroundPivot(leftBottom, pivotPos, new Vector3(0, 0, radAngle));
			leftTop = (Vector2)RotatePointAroundPivot(leftTop, pivotPos, new Vector3(0, 0, radAngle));
			rightTop = (Vector2)RotatePointAroundPivot(rightTop, pivot2Pos, new Vector3(0, 0, radAngle));
			rightBottom = (Vector2)RotatePointAroundPivot(rightBottom, pivot2Pos, new Vector3(0, 0, radAngle));



			var t1 = Vector2.zero;
			var t2 = new Vector2(0, 1);
			var b1 = new Vector2(0.5f, 0);
			var b2 = new Vector2(0.5f, 1);
			var t3 = new Vector2(1, 0);
			var t4 = new Vector2(1, 1);
			var uvs = new[]{ b1, b2, b2, b1 };
			// i stays below numOfEdges here, so only the i == 1 branch can apply.
			if (i == 1)
			{
				uvs = new[]{ t1, t2, b2, b1 };	
			}
			else if (i == vertices.Length - 1)
			{
				uvs = new[]{ b1, b2, t4, t3 };	
			}

			SetVbo(vbo, new[]{ leftBottom, leftTop, rightTop, rightBottom }, uvs);
		}
	}

	/// <summary>
	/// Sets the vbo.
	/// </summary>
	/// <param name="vbo">Vbo.</param>
	/// <param name="vertices">Vertices.</param>
	/// <param name="uvs">Uvs.</param>
	protected void SetVbo(List<UIVertex> vbo, Vector2[] vertices, Vector2[] uvs)
	{
		for (int i = 0; i < vertices.Length; i++)
		{
			// Every vertex takes the Graphic's color. Each call adds one quad of four vertices.
			var vert = UIVertex.simpleVert;
			vert.color = color;
			vert.position = vertices [i];
			vert.uv0 = uvs [i];
			vbo.Add(vert);
		}
	}

	/// <summary>
	/// Rotates the point around pivot.
	/// </summary>
	/// <returns>The point around pivot.</returns>
	/// <param name="point">Point.</param>
	/// <param name="pivot">Pivot.</param>
	/// <param name="angles">Angles.</param>
	public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
	{
		var dir = point - pivot; // get point direction relative to pivot
		dir = Quaternion.Euler(angles) * dir; // rotate it
		point = dir + pivot;
		// calculate rotated point
		return point;
	}
}
