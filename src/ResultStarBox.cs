using System;
using UnityEngine;

/// <summary>
/// The stars of a race result, lit one after another.
/// </summary>
public class ResultStarBox : MonoBehaviour {
	[SerializeField]
	private GameObject[] stars;
	[SerializeField]
	private float starInterval = 0.3f;

	private LTDescr currentCall;

	/// <summary>
	/// Lights num stars, one every starInterval, calling onStar for each; then calls callback.
	/// </summary>
	public void SetStar(int num, Action onStar, Action callback) {
		ShowStars(0);
		LightStar(0, num, onStar, callback);
	}

	/// <summary>
	/// Shows num stars at once; the callbacks given to SetStar are not called.
	/// </summary>
	public void Skip(int num) {
		if (currentCall != null) {
			currentCall.cancel();
		}
		ShowStars(num);
	}

	private void LightStar(int idx, int num, Action onStar, Action callback) {
		if (idx >= num || idx >= stars.Length) {
			if (callback != null) {
				callback();
			}
			return;
		}
		currentCall = LeanTween.delayedCall(starInterval, () => {
			stars[idx].SetActive(true);
			if (onStar != null) {
				onStar();
			}
			LightStar(idx + 1, num, onStar, callback);
		});
	}

	private void ShowStars(int num) {
		for (int i = 0; i < stars.Length; i++) {
			stars[i].SetActive(i < num);
		}
	}
}
