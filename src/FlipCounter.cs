using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A result number that counts up to its value. A time counter shows milliseconds as mm:ss.fff.
/// </summary>
public class FlipCounter : MonoBehaviour {
	[SerializeField]
	private Text numberText;
	[SerializeField]
	private float flipTime = 0.5f;
	[SerializeField]
	private bool isTime;

	private LTDescr currentTween;

	public void StartFilp(float from, int to, Action callback) {
		ShowNumber(from);
		currentTween = LeanTween.value(gameObject, (float val) => ShowNumber(val), from, to, flipTime).setOnComplete(() => {
			ShowNumber(to);
			if (callback != null) {
				callback();
			}
		});
	}

	/// <summary>
	/// Shows the final value at once; the callback given to StartFilp is not called.
	/// </summary>
	public void Skip(int value) {
		if (currentTween != null) {
			currentTween.cancel();
		}
		ShowNumber(value);
	}

	private void ShowNumber(float value) {
		int number = (int)value;
		if (isTime) {
			TimeSpan t = TimeSpan.FromMilliseconds(number);
			numberText.text = string.Format("{0:00}:{1:00}.{2:000}", t.Minutes, t.Seconds, t.Milliseconds);
		} else {
			numberText.text = number.ToString();
		}
	}
}
