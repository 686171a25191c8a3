/*
 * A store package row with extra text and image slots, a cost tied to its label, a currency shown
 * as an icon, and a buy button that reports (index, cell) to one callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StorePackageCell : ItemTextCell {
	private System.Action<int, StorePackageCell> OnClickButton;
	[SerializeField]
	protected Text[] subTexts;
	[SerializeField]
	protected int cost;
	[SerializeField]
	protected Text costText;
	[SerializeField]
	protected Image[] subImages;
	[SerializeField]
	protected StoreDataManager.Currency currency;
	[SerializeField]
	protected Image currencyImg;
	[SerializeField]
	protected Button button;
	[SerializeField]
	protected int buttonIdx = -1;

	public Text[] SubTexts {
		get { return subTexts; }
	}

	/// <summary>
	/// idx must be within subTexts; a null or empty value hides that slot.
	/// </summary>
	public virtual void SubText(int idx, string value) {
		subTexts[idx].enabled = !string.IsNullOrEmpty(value);
		if (subTexts[idx].enabled) {
			subTexts[idx].text = value;
		}
	}
	
	public Text CostText {
		get { return costText; }
	}

	public virtual int Cost {
		get { return cost; }
		set {
			cost = value;
			// The cost is always stored, but the label changes only while it is enabled, so a
			// hidden label can keep showing an old value.
			if (costText.enabled) {
				costText.text = cost.ToString();
			}
		}
	}

	public Image[] SubImages {
		get { return subImages; }
	}
	
	public StoreDataManager.Currency Currency {
		get { return currency; }
		set {
			currency = value;
			// The icon is looked up again each time the currency is set.
			currencyImg.sprite = UIResourceManager.GetCurrencyIcon(currency);
		}
	}
	
	public Image CurrencyImage {
		get { return currencyImg; }
	}
	
	public Button BuyButton {
		get { return button; }
	}

	/// <summary>
	/// Each call replaces the click listener on the buy button.
	/// </summary>
	public void SetupButtonListener(int idx, System.Action<int, StorePackageCell> callback) {
		buttonIdx = idx;

		OnClickButton = callback;
		button.onClick.RemoveListener(onClickButton);
		button.onClick.AddListener(onClickButton);
	}

	private void onClickButton() {
		if (OnClickButton != null) {
			OnClickButton(buttonIdx, this);
		}
	}
}
