using UnityEngine;

/// <summary>
/// A bar filled from the left to a value between 0 and 1.
/// </summary>
public class UIValueBar : MonoBehaviour {
	[SerializeField]
	private RectTransform fill;

	public void SetValue(float value) {
		fill.anchorMax = new Vector2(Mathf.Clamp01(value), fill.anchorMax.y);
	}
}
