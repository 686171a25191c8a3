/*
 * A mail row with a title, a new-mail marker, a nested item list and an expiry countdown. Clicks
 * on its button go to one callback as (index, cell).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MailCell : ItemCell {
	private System.Action<int, ItemCell> OnClickButton;
	[SerializeField]
	protected Button button;
	[SerializeField]
	private GameObject newSign;
	[SerializeField]
	protected Text titleText;
	[SerializeField]
	protected ItemCellSetter itemCellSetter;
	[SerializeField]
	protected UITimer expireTimer;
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
	/// Runs the same callback path as a real click, so code can trigger it without pressing the
	/// button.
	/// </summary>
	public void InvokeClickButton() {
		if (OnClickButton != null) {
			OnClickButton(buttonIdx, this);
		}
	}

	private void onClickButton() {
		InvokeClickButton();
	}

	public virtual string Title {
		get { return titleText.text; }
		set {
			titleText.enabled = !string.IsNullOrEmpty(value);
			if (titleText.enabled) {
				titleText.text = value;
			}
		}
	}

	/// <summary>
	/// Rebuilds the nested item list through its ItemCellSetter, destroying any cells left from the
	/// previous call.
	/// </summary>
	public void SetItems(int itemCount, ItemCellSetter.ItemSetterDelegate itemSetter) {
		itemCellSetter.SetItems(itemCount, itemSetter);
	}

	public void SetNew(bool isNew) {
		newSign.SetActive(isNew);
	}

	public void SetExpireTime(System.DateTime time, System.Action expiredCallback) {
		// Assignment replaces any earlier expiry callback instead of adding to it.
		expireTimer.OnExpiredTimer = expiredCallback;
		expireTimer.SetCountDownTimer(time);
	}
}
