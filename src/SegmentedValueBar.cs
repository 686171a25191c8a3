using UnityEngine;

/// <summary>
/// A bar made of coloured segments, e.g. the stability bands or the battery stages. Segment i takes
/// its share of the bar's width after the ones before it, and fills as far as the value reaches
/// into it.
/// </summary>
public class SegmentedValueBar : MonoBehaviour {
	[SerializeField]
	private RectTransform[] segmentFills;

	private float[] segmentStarts = new float[0];
	private float[] segmentSizes = new float[0];
	private float value;

	public float Value {
		get { return value; }
	}

	/// <summary>
	/// The segments' shares of the bar, from the left; they add up to 1.
	/// </summary>
	public void SetSegments(float[] segments) {
		segmentStarts = new float[segments.Length];
		segmentSizes = new float[segments.Length];
		float start = 0;
		for (int i = 0; i < segments.Length; i++) {
			segmentStarts[i] = start;
			segmentSizes[i] = segments[i];
			start += segments[i];
		}
		SetValue(value);
	}

	public void SetValue(float val) {
		value = Mathf.Clamp01(val);
		for (int i = 0; i < segmentFills.Length && i < segmentSizes.Length; i++) {
			float fill = segmentSizes[i] > 0 ? Mathf.Clamp01((value - segmentStarts[i]) / segmentSizes[i]) : 0;
			segmentFills[i].anchorMin = new Vector2(segmentStarts[i], segmentFills[i].anchorMin.y);
			segmentFills[i].anchorMax = new Vector2(segmentStarts[i] + segmentSizes[i] * fill, segmentFills[i].anchorMax.y);
		}
	}
}
