using UnityEngine;

/// <summary>
/// A rectangle in the world (its RectTransform) that tells where a point lies in it, as ratios: from its bottom or
/// left edge (0 there, 1 at the opposite edge, beyond that below 0 or above 1), or from its pivot (1 at the pivot,
/// 0 at the edge, below 0 outside).
/// </summary>
public class RatioSensor2D : MonoBehaviour
{
	protected Vector3[] corners = new Vector3[4];

	public Vector2 BottomLeftWorldCorner { get { ReportCorners(); return corners[0]; } }
	public Vector2 TopRightWorldCorner { get { ReportCorners(); return corners[2]; } }

	protected void ReportCorners()
	{
		((RectTransform)transform).GetWorldCorners(corners);
	}

	public float RetrieveHeightWorldDistanceRatio(float _y)
	{
		ReportCorners();
		return (_y - corners[0].y) / (corners[2].y - corners[0].y);
	}

	public float RetrieveWidthWorldDistanceRatio(float _x)
	{
		ReportCorners();
		return (_x - corners[0].x) / (corners[2].x - corners[0].x);
	}

	/// <summary>
	/// Each axis on its own; for example a point a quarter of the way from the pivot to the top edge gives 0.75 in y.
	/// </summary>
	public Vector2 RetrievePivotWorldDistanceRatio(Vector3 _pos)
	{
		ReportCorners();
		Vector3 pivot = transform.position;

		return new Vector2(
			RetrievePivotRatio(_pos.x, pivot.x, corners[0].x, corners[2].x),
			RetrievePivotRatio(_pos.y, pivot.y, corners[0].y, corners[2].y));
	}

	protected float RetrievePivotRatio(float _value, float _pivot, float _min, float _max)
	{
		float edge = _value >= _pivot ? _max : _min;

		if (edge == _pivot)
		{
			return _value == _pivot ? 1f : -1f;
		}

		return 1f - (_value - _pivot) / (edge - _pivot);
	}
}
