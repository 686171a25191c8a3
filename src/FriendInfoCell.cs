/*
 * Sets up a friend-list row with name and level labels, a background sprite, up to five action
 * buttons and a gift cooldown timer. SetButtonListener stores the row index and callback, rewires
 * each button to a private handler, and shows the buttons that belong to the chosen mode. Each
 * handler reports the row index and which button was pressed. SetGiftTimer locks the gift button
 * until the timer expires, and onExpiredTimer then unlocks it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FriendInfoCell : ItemTextCell {
	public enum ButtonMode {
		InList,
		Waiting,
		Pending,
		New
	}

	public enum ButtonIdx {
		Home,
		Gift,
		Remove,
		Accept,
		Add
	}

	/// <summary>
	/// Every click handler passes (cellIdx, button) to this callback; when it is null, clicks are
	/// ignored.
	/// </summary>
	private Action<int, ButtonIdx> OnClickButton;
	[SerializeField]
	protected Text nameText;
	[SerializeField]
	protected Text levelText;
	[SerializeField]
	protected Image cellBG;
	[SerializeField]
	protected Sprite[] bgSprites;
	[SerializeField]
	protected Button[] cellButtons;
	[SerializeField]
	protected UITimer giftTimer;
	[SerializeField]
	protected int cellIdx = -1;

	public virtual string PlayerName {
		get { return nameText.text; }
		// A null or empty value hides the label and leaves its previous text in place.
		set {
			nameText.enabled = !string.IsNullOrEmpty(value);
			if (nameText.enabled) {
				nameText.text = value;
			}
		}
	}

	public virtual string Level {
		get { return levelText.text; }
		set {
			levelText.enabled = !string.IsNullOrEmpty(value);
			if (levelText.enabled) {
				levelText.text = value;
			}
		}
	}

	public int CellIdx {
		get { return cellIdx; }
		set { cellIdx = value; }
	}

	public Button[] CellButtons {
		get { return cellButtons; }
	}

	/// <summary>
	/// Listeners are removed before being added, so calling this again on one cell still fires the
	/// callback once per click.
	/// </summary>
	public void SetButtonListener(ButtonMode mode, int idx, Action<int, ButtonIdx> callback) {
		cellIdx = idx;

		OnClickButton = callback;
		cellButtons[(int)ButtonIdx.Home].onClick.RemoveListener(onClickHomeButton);
		cellButtons[(int)ButtonIdx.Gift].onClick.RemoveListener(onClickGiftButton);
		cellButtons[(int)ButtonIdx.Remove].onClick.RemoveListener(onClickRemoveButton);
		cellButtons[(int)ButtonIdx.Accept].onClick.RemoveListener(onClickAcceptButton);
		cellButtons[(int)ButtonIdx.Add].onClick.RemoveListener(onClickAddButton);
		cellButtons[(int)ButtonIdx.Home].onClick.AddListener(onClickHomeButton);
		cellButtons[(int)ButtonIdx.Gift].onClick.AddListener(onClickGiftButton);
		cellButtons[(int)ButtonIdx.Remove].onClick.AddListener(onClickRemoveButton);
		cellButtons[(int)ButtonIdx.Accept].onClick.AddListener(onClickAcceptButton);
		cellButtons[(int)ButtonIdx.Add].onClick.AddListener(onClickAddButton);
		
		// Mode buttons are switched off first, then only buttons for the given mode are switched on.
		for (int i = (int)ButtonIdx.Gift; i <= (int)ButtonIdx.Add; i++) {
			cellButtons[i].gameObject.SetActive(false);
		}
		// Home is shown in every mode.
		cellButtons[(int)ButtonIdx.Home].gameObject.SetActive(true);
		// InList and New use bgSprites[0], while Waiting and Pending use bgSprites[1]. InList
		// shows Gift and Remove, Waiting shows Remove, Pending shows Remove and Accept, and New
		// shows Add.
		if (mode == ButtonMode.InList) {
			cellBG.sprite = bgSprites[0];
			cellButtons[(int)ButtonIdx.Gift].gameObject.SetActive(true);
			cellButtons[(int)ButtonIdx.Remove].gameObject.SetActive(true);
		} else if (mode == ButtonMode.Waiting) {
			cellBG.sprite = bgSprites[1];
			cellButtons[(int)ButtonIdx.Remove].gameObject.SetActive(true);
		} else if (mode == ButtonMode.Pending) {
			cellBG.sprite = bgSprites[1];
			cellButtons[(int)ButtonIdx.Remove].gameObject.SetActive(true);
			cellButtons[(int)ButtonIdx.Accept].gameObject.SetActive(true);
		} else if (mode == ButtonMode.New) {
			cellBG.sprite = bgSprites[0];
			cellButtons[(int)ButtonIdx.Add].gameObject.SetActive(true);
		}
	}

	public void SetGiftTimer(DateTime expireTime) {
		// An expiry 30 seconds ahead gives 30 > 0, so the gift button is locked and the countdown
		// starts. A past or current time unlocks the button at once.
		if ((expireTime - DateTime.UtcNow).TotalSeconds > 0) {
			giftTimer.OnExpiredTimer += onExpiredTimer;
			cellButtons[(int)ButtonIdx.Gift].interactable = false;
			giftTimer.SetCountDownTimer(expireTime);
		} else {
			giftTimer.DisableTimer();
			cellButtons[(int)ButtonIdx.Gift].interactable = true;
		}
	}

	/// <summary>
	/// Runs when giftTimer reports expiry and makes the gift button clickable again.
	/// </summary>
	private void onExpiredTimer() {
		cellButtons[(int)ButtonIdx.Gift].interactable = true;
		giftTimer.DisableTimer();
	}
	
	private void onClickHomeButton() {
		if (OnClickButton != null) {
			OnClickButton(cellIdx, ButtonIdx.Home);
		}
	}

	private void onClickGiftButton() {
		if (OnClickButton != null) {
			OnClickButton(cellIdx, ButtonIdx.Gift);
		}
	}

	private void onClickRemoveButton() {
		if (OnClickButton != null) {
			OnClickButton(cellIdx, ButtonIdx.Remove);
		}
	}

	private void onClickAcceptButton() {
		if (OnClickButton != null) {
			OnClickButton(cellIdx, ButtonIdx.Accept);
		}
	}

	private void onClickAddButton() {
		if (OnClickButton != null) {
			OnClickButton(cellIdx, ButtonIdx.Add);
		}
	}
}
