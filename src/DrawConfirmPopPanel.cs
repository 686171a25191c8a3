/*
 * Runs a draw reveal inside a confirm popup. SetStartingState stores the "rewards" list and
 * selects the first reward. PlayDrawAnim hides the confirm buttons, plays the packet animation and
 * then arms button 3 to tear the packet. Tearing plays the tear animation and ShowDrawResult,
 * which shows a part in the details box and result panel, or shows other reward types in an item
 * popup. OnDrawFinished fires when that popup responds or button 2 is clicked, and isAnimPlaying
 * with isAnimFinished chooses the leave animation.
 */
using System.Collections.Generic;
using Twitchy.Animation;
using UnityEngine;
using UnityEngine.UI;
using Twitchy.UI;
using Twitchy;
using Twitchy.Localization;

public class DrawConfirmPopPanel : ConfirmPopPanel
{
	public System.Action OnDrawFinished;

	protected bool isAnimPlaying;
	protected bool isAnimFinished;

	[SerializeField] PartsDetailsBox partsDetailsBox;

	List<object> rewardItems;

	string currentRewardType = string.Empty;
	int currentRewardIdx = -1;

	public void SetStartingState(Dictionary<string, object> drawData)
	{
		rewardItems = (List<object>)drawData["rewards"];

		currentRewardIdx = 0;
	}

	void ShowItem(int idx)
	{
	}

	protected void packetReadyToTear()
	{
		// The handler removes itself before animating, so further taps on button 3 do nothing
		// while the tear plays.
		Delegate.VoidDelegate tearPacket = () => 
		{
			internalButtonAry[3].onClick = null;
			interfaces[0].Txts[0].text = string.Empty;
			interfaces[0].Anims[2].AcceptSetRequestedStateIndex(1, () =>
			{
				interfaces[0].Anims[0].RequestedStateIndex = 0;
				ShowDrawResult();
			});
		};

		internalButtonAry[3].onClick += (_go) => 
		{
			tearPacket();
		};
	}

	void ShowDrawResult()
	{
		// Only the reward at currentRewardIdx is shown, which is index 0 after SetStartingState.
		// An out-of-range index shows nothing but still marks the animation finished and plays the
		// reveal sound.
		if(currentRewardIdx >= 0 && currentRewardIdx < rewardItems.Count)
		{
			var tempRewardData = (Dictionary<string, object>)rewardItems[currentRewardIdx];
			currentRewardType = (string)tempRewardData["type"];
			if(currentRewardType == "part")
			{
				var partsData = GameDataManager.PartsDataManager.CreatePartsData((Dictionary<string, object>)tempRewardData["data"]);
				partsDetailsBox.SetData(string.Empty, partsData);

				// Body parts layer the sticker on imgs[1] and tint imgs[0] with the body colour;
				// other parts hide the sticker image and reset the tint to white.
				UIResourceManager.SetPartIcon(partsData.resId, Interfaces[3].imgs[0], partsData.type, true);
				if(partsData.type == PartsType.body)
				{
					UIResourceManager.SetPartIcon(((BodyData)partsData).sticker, Interfaces[3].imgs[1], partsData.type, true);
					Interfaces[3].imgs[0].color = ((BodyData)partsData).color;
				}
				else
				{
					Interfaces[3].imgs[1].enabled = false;
					Interfaces[3].imgs[0].color = Color.white;
				}
				interfaces[2].gameObject.SetActive(true);
				interfaces[2].Anims[0].RequestedStateIndex = 1;
			}
			else
			{
				ShowGotItemPopup(tempRewardData, "DRAW_GOT_ITEM");
			}
		}

		isAnimFinished = true;
		AudioManager.PlaySFX(AudioManager.SFXEnum.GASHA_REVEAL);
	}

	void ShowGotItemPopup(Dictionary<string, object> _data, string msg)
	{
		var data = new Dictionary<string, object>();
		data.Add("TYPE", "Items");
		data.Add("MSG", TwitchyDynamicLocalizer.Get(msg));

		var popup = (ItemMessagePopup)PopupController.AddPopup(data);

		// Any response to the popup ends the draw by raising OnDrawFinished.
		popup.onResponded += (respond) =>
		{
			ShowItemEnd();
		};

		popup.SetItems(1, (idx, item) =>
		{
			var type = (string)_data["type"];
			var id = string.Empty;
			// The value comes from "id" when present, otherwise "qty", and is an empty string if
			// neither key exists.
			if (_data.ContainsKey("id"))
			{
				id = _data["id"].ToString();
			}
			else if (_data.ContainsKey("qty"))
			{
				id = _data["qty"].ToString();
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
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.Stamina);
				item.Text = "x" + id;
			}
			else if (type == "EventKey")
			{
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.EventKey);
				item.Text = "x" + id;
			}
			else if (type == "PVCTicket")
			{
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.PVCTicket);
				item.Text = "x" + id;
			}
			else if (type == "part")
			{
				// The part type is found from the nested "data" partId, while the icon is loaded
				// by the value taken from "id" or "qty".
				var dict = (Dictionary<string, object>)_data["data"];
				var resId = dict["partId"].ToString();

				var partsType = PartsDataManager.GetPartsTypeByPartId(resId);
				UIResourceManager.SetPartIcon(id, item.IconImage, partsType);

				item.Text = string.Empty;
				if (partsType == PartsType.body)
				{
					var st = dict["sticker"].ToString();
					var cl = System.Convert.ToInt32(dict["color"]);
					item.IconImage.color = Util.IntToColor(cl);
					UIResourceManager.SetPartIcon(st, ((PartItemCell)item).IconCoverImg, partsType);
				}
			}
			else if (type == "mat")
			{
				// "mat" and "frag" rewards read "qty" directly, so their data must contain that
				// key.
				UIResourceManager.SetMaterialIcon(id, item.IconImage);
				item.Text = "x" + _data["qty"].ToString();
			}
			else if (type == "frag")
			{
				var partsType = PartsDataManager.GetPartsTypeByPartId(id);
				UIResourceManager.SetPartIcon(id, item.IconImage, partsType);
				item.Text = "x" + _data["qty"].ToString();
			}

			return true;
		});
	}

	protected override void SetInternalBtns()
	{
		InternalButtonAry[2].onClick += (_go)=> 
		{
			ShowItemEnd();
		};

		base.SetInternalBtns();
	}

	private void ShowItemEnd()
	{
		if(OnDrawFinished != null)
		{
			OnDrawFinished();
		}
	}

	public override void PlayViewEnterAnimation(System.Action callback)
	{
		base.PlayViewEnterAnimation(callback);
	}

	public void ShowConfirmBtn()
	{
		interfaces[1].Anims[0].RequestedStateIndex = 1;
	}

	public override void PlayViewLeaveAnimation (System.Action callback)
	{
		// After a finished draw, the leave animation is replaced by the result panel's animation
		// alone on a single layer. When no draw was played, the confirm buttons are retracted. A
		// draw still in progress leaves the base animations unchanged.
		if(isAnimPlaying)
		{
			if(isAnimFinished)
			{
				panelChangeAnimationController.LayeredAnimations.AcceptRemoveAllAnims();
				panelChangeAnimationController.LayeredAnimations.LayerNum = 1;
				panelChangeAnimationController.LayeredAnimations.AcceptLayerAddCell(0, interfaces[2].Anims[0]);
			}
		}
		else
		{
			interfaces[1].Anims[0].RequestedStateIndex = 0;
		}
		
		base.PlayViewLeaveAnimation(callback);
	}

	public void PlayDrawAnim()
	{
		isAnimPlaying = true;

		// Retracting the confirm buttons must finish before that interface is deactivated and the
		// packet animation starts; tearing is armed only after the packet has arrived.
		interfaces[1].Anims[0].AcceptSetRequestedStateIndex(0, () =>
		{
			interfaces[1].gameObject.SetActive(false);
			interfaces[0].Anims[1].AcceptSetRequestedStateIndex(1, () =>
			{
				packetReadyToTear();	
			});
		});
	}
}
