/*
 * Shows the daily login reward panel and plays the claim of the current day's reward.
 * SetStartingData reads a dictionary holding "data" (a list of weeks, each a list of day rewards),
 * "record" (holding "bonusDays") and "items" (the rewards just granted). It picks the current week
 * and day from bonusDays and fills the reward cells in interfaces[1]. When items were granted,
 * today's icon flashes, the cell is marked claimed and an item popup lists them. OnGotItem reports
 * true once that popup leaves, or false at once when nothing was granted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Twitchy;
using Twitchy.Localization;

public class DailyBonusPanel : UIPanelView
{
	/// <summary>
	/// Called with true from HandleOnClosePopup after the reward popup's leave animation ends, or
	/// with false straight from SetStartingData when "items" is empty; it may be left null.
	/// </summary>
	public System.Action<bool> OnGotItem;

	[SerializeField] Sprite[] staminaIcons;
	[SerializeField] Sprite premiumTicketIcon;

	/// <summary>
	/// Server count of bonus days; the week and day indices below are derived from it, with day N
	/// (1-based) becoming index N-1.
	/// </summary>
	int bonusDays;

	int redeemedDays;
	int weekIdx;
	int dayIdx;

	protected override void OnEnable()
	{
		base.OnEnable();
		FlurryTopManager.LogEnterPage("Main", "Daily Bonus");
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		FlurryTopManager.LogEnterPage("Main", "Main");
	}

	public void SetStartingData(Dictionary<string, object> _startingData)
	{
		var dataList = (List<object>)_startingData["data"];
		var recordData = (Dictionary<string, object>)_startingData["record"];
		var gotItems = (List<object>)_startingData["items"];

		bonusDays = System.Convert.ToInt32(recordData["bonusDays"]);
		redeemedDays = System.Convert.ToInt32(recordData["redeemedDays"]);

		// Integer division happens before FloorToInt, and the week wraps around the week list.
		// Example: bonusDays 10 with 2 weeks gives max(9,0)=9, 9/7=1, 1%2=1, so weekIdx is 1 and
		// dayIdx is 9%7=2. A bonusDays of 0 or 1 gives 0 and 0. dataList must not be empty, or the
		// modulo divides by zero.
		weekIdx = Mathf.FloorToInt(Mathf.Max(bonusDays - 1, 0) / 7) % dataList.Count;
		dayIdx = Mathf.FloorToInt(Mathf.Max(bonusDays - 1, 0) % 7);
		var weekData = (List<object>)dataList[weekIdx];

		// Each entry of weekData fills the cell with the same index, so interfaces[1].Imgs, Txts
		// and Changers need at least weekData.Count entries.
		for (int i = 0; i < weekData.Count; i++)
		{
			var item = (Dictionary<string, object>)weekData[i];
			var type = (string)item["type"];
			var value = item["value"].ToString();
			if (type == "coins")
			{
				interfaces[1].Imgs[i].sprite = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "gems")
			{
				interfaces[1].Imgs[i].sprite = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "giftPoints")
			{
				interfaces[1].Imgs[i].sprite = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "stamina")
			{
				interfaces[1].Imgs[i].sprite = staminaIcons[0];
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "eventTicket")
			{
				interfaces[1].Imgs[i].sprite = staminaIcons[1];
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "pvpTicket")
			{
				interfaces[1].Imgs[i].sprite = staminaIcons[2];
				interfaces[1].Txts[i].text = "x" + value;
			}
			else if (type == "part")
			{
				// The icon uses the part's "modelId" when the parts data has one, and otherwise
				// the part id itself; the label is the localized part id, not a quantity.
				var partType = PartsDataManager.GetPartsTypeByPartId(value);
				var resId = value;

				var dict = GameDataManager.PartsDataManager.GetPartsDict(value);

				if (dict.ContainsKey("modelId"))
				{
					resId = (string)dict["modelId"];
				}
				UIResourceManager.SetPartIcon(resId, interfaces[1].Imgs[i], partType);
				interfaces[1].Txts[i].text = TwitchyDynamicLocalizer.Get(value);
			}
			else if (type == "premiumTicket")
			{
				interfaces[1].Imgs[i].sprite = premiumTicketIcon;
				interfaces[1].Txts[i].text = TwitchyDynamicLocalizer.Get("PREMIUMDRAW");
			}

			// Cells up to and including today get state 0 and later cells get state 1. For
			// example, dayIdx 2 gives cells 0 to 2 state 0.
			interfaces[1].Changers[i].CurrentStateIndex = dayIdx >= i ? 0:1;
		}

		if (gotItems.Count > 0)
		{
			var noColor = new Color(1, 1, 1, 0);
			var gotColor = new Color(1, 1, 1, 1);

			// Fades today's icon alpha from 0 to 1 over 0.5 seconds; the lambda captures the
			// dayIdx field, so it reads whatever value that field holds while the tween runs.
			var _tween = LeanTween.value(interfaces[1].Imgs[dayIdx].gameObject, (color) =>
			{
				interfaces[1].Imgs[dayIdx].color = color;
			}, noColor, gotColor, 0.5f);

			_tween.setRepeat(3);
			// With this off, onComplete runs once after the repeats end rather than on each pass,
			// so the popup opens only once.
			_tween.setOnCompleteOnRepeat(false);
			_tween.onComplete = () =>
			{
				interfaces[1].Changers[dayIdx].CurrentStateIndex = 0;
				ShowGotItemPopup(gotItems);
			};
		}
		else if (OnGotItem != null)
		{
			OnGotItem(false);
		}
	}

	void ShowDrawItemPopup(List<object> gotItems)
	{

	}

	void ShowGotItemPopup(List<object> gotItems)
	{
		var data = new Dictionary<string, object>();
		data.Add("TYPE", "Items");
		data.Add("MSG", TwitchyDynamicLocalizer.Get("GOT_DAILYBONUS"));

		var popup = (ItemMessagePopup)PopupController.AddPopup(data);

		// OnGotItem(true) is raised only when this popup finishes leaving, not when it opens.
		popup.OnLeaveAnimComplete = HandleOnClosePopup;
		popup.SetItems(gotItems.Count, (idx, item) =>
		{
			var itemData = (Dictionary<string, object>)gotItems[idx];
			var type = (string)itemData["type"];
			var id = string.Empty;
			// The displayed value comes from "id" when present, otherwise "qty", and is an empty
			// string if neither key exists.
			if (itemData.ContainsKey("id"))
			{
				id = itemData["id"].ToString();
			}
			else if (itemData.ContainsKey("qty"))
			{
				id = itemData["qty"].ToString();
			}

			item.rank = null;

			if (type == "coins")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
				item.Text = "x" + id;
			}
			else if (type == "gems")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
				item.Text = "x" + id;
			}
			else if (type == "giftPoints")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
				item.Text = "x" + id;
			}
			else if (type == "Stamina")
			{
				item.icon = staminaIcons[0];
				item.Text = "x" + id;
			}
			else if (type == "eventTicket")
			{
				item.icon = staminaIcons[1];
				item.Text = "x" + id;
			}
			else if (type == "pvpTicket")
			{
				item.icon = staminaIcons[2];
				item.Text = "x" + id;
			}
			else if (type == "part")
			{
				var partType = PartsDataManager.GetPartsTypeByPartId(id);
				var resId = id;

				var dict = GameDataManager.PartsDataManager.GetPartsDict(id);

				if (dict.ContainsKey("modelId"))
				{
					resId = (string)dict["modelId"];
				}
				UIResourceManager.SetPartIcon(resId, item.IconImage, partType);

				// Body parts are tinted with their stored integer colour and get a sticker
				// overlay, which requires the cell to be a PartItemCell.
				if (partType == PartsType.body)
				{
					var st = dict["sticker"].ToString();
					var cl = System.Convert.ToInt32(dict["color"]);
					item.IconImage.color = Util.IntToColor(cl);
					UIResourceManager.SetPartIcon(st, ((PartItemCell)item).IconCoverImg, partType);
				}

				item.Text = TwitchyDynamicLocalizer.Get(id);
			}
			else if (type == "premiumTicket")
			{
				item.icon = premiumTicketIcon;
				item.Text = TwitchyDynamicLocalizer.Get(id);
			}

			return true;
		});
	}

	void HandleOnClosePopup()
	{
		if (OnGotItem != null) OnGotItem(true);
	}

	protected override void SetAutoLocalization()
	{
		base.SetAutoLocalization();

		// "DAY_NAME" is used as a format string whose {0} takes the localized number word, giving
		// the seven day headers in order.
		var txts = interfaces[0].Txts;
		var dayText = TwitchyDynamicLocalizer.Get("DAY_NAME");
		txts[0].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_ONE"));
		txts[1].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_TWO"));
		txts[2].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_THREE"));
		txts[3].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_FOUR"));
		txts[4].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_FIVE"));
		txts[5].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_SIX"));
		txts[6].text = string.Format(dayText, TwitchyDynamicLocalizer.Get("NUM_SEVEN"));
	}
}
