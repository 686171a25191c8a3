/*
 * A player record row that shows an avatar and name, score and win labels. Its home button reports
 * (index, cell) to one callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerRecordCell : ItemTextCell {
	/// <summary>
	/// Holds only the latest callback passed to SetupButtonListener.
	/// </summary>
	private System.Action<int, PlayerRecordCell> OnClickButton;
	[SerializeField]
	protected Image avatarImage;
	[SerializeField]
	protected Text nameText;
	[SerializeField]
	protected Text scoreText;
	[SerializeField]
	protected Text winText;
	[SerializeField]
	protected Button homeBtn;
	/// <summary>
	/// The row index passed to the callback; it is -1 until SetupButtonListener assigns one.
	/// </summary>
	[SerializeField]
	protected int buttonIdx = -1;

	public Image AvatarImage {
		get { return avatarImage; }
	}

	public virtual string PlayerName {
		get { return nameText.text; }
		set {
			// The name, score and win labels all hide for null or empty strings and keep their old
			// text.
			nameText.enabled = !string.IsNullOrEmpty(value);
			if (nameText.enabled) {
				nameText.text = value;
			}
		}
	}
	
	public virtual string Score {
		get { return scoreText.text; }
		set {
			scoreText.enabled = !string.IsNullOrEmpty(value);
			if (scoreText.enabled) {
				scoreText.text = value;
			}
		}
	}
	
	public virtual string Win {
		get { return winText.text; }
		set {
			winText.enabled = !string.IsNullOrEmpty(value);
			if (winText.enabled) {
				winText.text = value;
			}
		}
	}
	
	public Button HomeButton {
		get { return homeBtn; }
	}

	/// <summary>
	/// Each call replaces the click listener on homeBtn.
	/// </summary>
	public void SetupButtonListener(int idx, System.Action<int, PlayerRecordCell> callback) {
		buttonIdx = idx;

		OnClickButton = callback;
		homeBtn.onClick.RemoveListener(onClickButton);
		homeBtn.onClick.AddListener(onClickButton);
	}

	/// <summary>
	/// Clicks are ignored until a callback is set.
	/// </summary>
	private void onClickButton() {
		if (OnClickButton != null) {
			OnClickButton(buttonIdx, this);
		}
	}
}
