/*
 * A price label paired with a currency icon; SetPrice sets both through their properties.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Price Tag", 101)]
public class UIPriceTag : MonoBehaviour {
	[SerializeField]
	protected int _price;
	[SerializeField]
	protected Text priceText;
	[SerializeField]
	protected StoreDataManager.Currency _currency;
	[SerializeField]
	protected Image currencyImg;

	public Text PriceText {
		get { return priceText; }
	}

	public virtual int Price {
		get {
			return _price;
		}
		set {
			_price = value;
			// The price is stored even when the label is disabled, but the text is then left
			// unchanged.
			if (priceText.enabled) {
				priceText.text = _price.ToString();
			}
		}
	}
	
	public StoreDataManager.Currency Currency {
		get { return _currency; }
		set {
			_currency = value;
			// The currency icon comes from UIResourceManager on each assignment.
			currencyImg.sprite = UIResourceManager.GetCurrencyIcon(_currency);
		}
	}
	
	public Image CurrencyImage {
		get { return currencyImg; }
	}
	
	public void SetPrice(StoreDataManager.Currency currency, int price) {
		Currency = currency;
		Price = price;
	}
}
