/*
 * A part cell that extends the ranked cell with a cover image over the icon, level and size
 * labels, and a button that reports (index, cell) to one callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartItemCell : RankedItemCell {
	private System.Action<int, ItemCell> OnClickButton;
	[SerializeField]
	protected Image iconCoverImg;
	[SerializeField]
	protected Button button;
	[SerializeField]
	protected Text levelText;
	[SerializeField]
	protected Text sizeText;
	[SerializeField]
	protected int buttonIdx = -1;

	public Button Button {
		get { return button; }
	}

	/// <summary>
	/// Each call replaces the click listener on the button.
	/// </summary>
	public void SetupButtonListener(int idx, System.Action<int, ItemCell> callback) {
		buttonIdx = idx;

		OnClickButton = callback;
		button.onClick.RemoveListener(onClickButton);
		button.onClick.AddListener(onClickButton);
	}

	/// <summary>
	/// Lets code fire the click callback directly; with no callback set, it does nothing.
	/// </summary>
	public void InvokeClickButton() {
		if (OnClickButton != null) {
			OnClickButton(buttonIdx, this);
		}
	}

	private void onClickButton() {
		InvokeClickButton();
	}
	
	public Image IconCoverImg {
		get { return iconCoverImg; }
	}
	
	public virtual Sprite iconCover {
		get { return iconCoverImg.sprite; }
		set {
			// Null hides the cover image and keeps its previous sprite.
			iconCoverImg.enabled = (value != null);
			if (iconCoverImg.enabled) {
				iconCoverImg.sprite = value;
			}
		}
	}

	public virtual string level {
		get { return levelText.text; }
		set {
			// The level and size labels hide themselves for null or empty strings and keep their
			// old text.
			levelText.enabled = !string.IsNullOrEmpty(value);
			if (levelText.enabled) {
				levelText.text = value;
			}
		}
	}
	
	public virtual string size {
		get { return sizeText.text; }
		set {
			sizeText.enabled = !string.IsNullOrEmpty(value);
			if (sizeText.enabled) {
				sizeText.text = value;
			}
		}
	}
}
