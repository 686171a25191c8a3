/*
 * A part cell for the selection screen that adds a highlighter, a price tag, and warning, locked,
 * unavailable and new markers, each switched by its own setter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartSelectCell : PartItemCell {
	[SerializeField]
	private UIHighlighter highlighter;
	[SerializeField]
	private UIPriceTag priceTag;
	[SerializeField]
	private Image warningSign;
	[SerializeField]
	private Image lockedSign;
	[SerializeField]
	private GameObject unableSign;
	[SerializeField]
	private GameObject newSign;

	/// <summary>
	/// The object highlight follows only isCurrent, while the sprite highlight gives isFocus
	/// priority. Focused and current shows Focus, current alone shows Current, and neither shows
	/// Normal.
	/// </summary>
	public void SetHighligh(bool isCurrent, bool isFocus) {
		if (isCurrent) {
			highlighter.SetGOHighlight((int)PartHighlight.Current);
		} else {
			highlighter.SetGOHighlight((int)PartHighlight.Normal);
		}
			
		if (isFocus) {
			highlighter.SetSpriteHighlight((int)PartHighlight.Focus);
		} else if (isCurrent) {
			highlighter.SetSpriteHighlight((int)PartHighlight.Current);
		} else {
			highlighter.SetSpriteHighlight((int)PartHighlight.Normal);
		}
	}

	public void SetUnable(bool isUnable) {
		unableSign.SetActive(isUnable);
	}

	public void SetInUse(bool isInUse) {
		warningSign.enabled = isInUse;
	}

	public void SetLocked(bool locked) {
		lockedSign.enabled = locked;
	}

	public void SetNew(bool isNew) {
		newSign.SetActive(isNew);
	}

	/// <summary>
	/// Resets only the sprite highlight; the object highlight set by SetHighligh stays as it was.
	/// </summary>
	public void DisableHighlight() {
		highlighter.SetSpriteHighlight((int)PartHighlight.Normal);
	}

	public void SetPrice(StoreDataManager.Currency currency, int price) {
		priceTag.SetPrice(currency, price);
	}
}
