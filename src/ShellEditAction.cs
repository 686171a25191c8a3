/*
 * Body shell editor page: previews colour and sticker changes on the car, then saves or discards
 * them. firstPageEntering records the part's stored colour and sticker as the starting values,
 * with the new values equal to them; the pick handlers change only the new values and the preview.
 * atSave compares new against starting: no change does nothing, a colour-only change is sent
 * directly, and a sticker change first confirms its cost and checks currency. A successful save
 * runs atSaved, which reloads the part and makes the saved values the new starting point; failures
 * and declines go through atReset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Twitchy;
using Twitchy.Localization;

[HutongGames.PlayMaker.ActionCategory("GameUI")]
public class ShellEditAction : CarEditGroupAction
{
	/// <summary>
	/// Sticker resources for this body keyed by sticker name; stickerKeys fixes the order the
	/// panel's indices refer to.
	/// </summary>
	private Dictionary<string, StickerResData> stickersDict;
	private List<string> stickerKeys;
	private ShellEditPanel shellEditorPanel;

	/// <summary>
	/// Starting values match the saved part and new values match the preview; their equality
	/// decides whether pageBacked and atSave have anything to do.
	/// </summary>
	private Color startingColor;
	private string startingSticker;
	private Color newColor;
	private string newSticker;

	/// <summary>
	/// Parameterless overload so it can be assigned to the panel's OnRevert.
	/// </summary>
	protected virtual void atReset()
    {
        atReset(null);
    }

	/// <summary>
	/// Restores the new values and mounts the starting sticker; the colour is set inside the mount
	/// callback so it lands on the freshly mounted body.
	/// </summary>
	protected virtual void atReset(Action callback)
	{
		newColor = startingColor;
		newSticker = startingSticker;

		SetSticker(startingSticker, delegate()
		{
			CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)startingColor);

            if(callback != null)
            {
                callback();
            }
		});
	}

	protected override void firstPageEntering()
	{
		BodyData bodyData = (BodyData) partModifying;

		stickersDict = ResourcesManager.GetStickerResList(bodyData.resId);
		stickerKeys = new List<string>(stickersDict.Keys);

		startingColor = ((BodyData) partModifying).color;
		startingSticker = ((BodyData) partModifying).sticker;
		newColor = startingColor;
		newSticker = startingSticker;

		shellEditorPanel = (ShellEditPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShellEditor);
		shellEditorPanel.OnRevert = atReset;
		shellEditorPanel.OnSave = atSave;
		shellEditorPanel.OnChangeMode = handleOnChangeMode;
		shellEditorPanel.OnClickBackButton = pageBacked;
		shellEditorPanel.OnColorPicked = handleOnColorPicked;
		shellEditorPanel.OnStickerPicked = handleOnStickerPicked;
		shellEditorPanel.SetStartingColor(CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial.color);

		// stickers panel;
		Dictionary<string, object> costDict = (Dictionary<string, object>) GameDataManager.PartsDataManager.BodyEditCost["change_sticker"];
		int cost = Convert.ToInt32(costDict["currency"]);
		StoreDataManager.Currency currencyType = ((string) costDict["currency_type"]).ParseTo<StoreDataManager.Currency>();
		shellEditorPanel.SetStickers(currencyType, cost, stickersDict);

		// -1 when the starting sticker is not a key of this body's stickers.
		int usedIdx = stickerKeys.IndexOf(startingSticker);
		shellEditorPanel.FocusedSticker(usedIdx);
		shellEditorPanel.EquippedSticker(usedIdx);

		base.firstPageEntering();
	}

	private void handleOnColorPicked(Color _color)
	{
		newColor = _color;
		CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)_color);
	}

	/// <summary>
	/// Switching to sticker mode hands the current preview colour to the sticker view; switching to
	/// colour mode does nothing.
	/// </summary>
	private void handleOnChangeMode(bool editColor)
	{
		if (editColor)
		{
		}
		else
		{
			shellEditorPanel.SetStickerColor(newColor);
		}
	}

	private void handleOnStickerPicked(int idx)
	{
		// A repeat pick is ignored; otherwise the sticker is mounted, newColor is applied again,
		// and only then does the focus marker move.
		if (newSticker == stickerKeys[idx])
			return;

		newSticker = stickerKeys[idx];

		SetSticker(newSticker, delegate()
		{
			CarRoomController.Instance.CustomModelCar.SetBodyColor((Color32)newColor);
			shellEditorPanel.FocusedSticker(idx);
		});
	}


	/// <summary>
	/// sticker must be a key of stickersDict, otherwise the indexer throws; the body model comes
	/// from that sticker's target entry.
	/// </summary>
	private void SetSticker(string sticker, Action callback)
	{
		CarRoomController.Instance.SetCarPart(EditablePartTypeEnum.body, 
											  stickersDict[sticker].target, 
											  sticker, 
											  delegate{ callback(); });
	}

	protected override void atBeginLeave(string _executingEvent)
	{
		stickersDict = null;
		base.atBeginLeave(_executingEvent);
	}

	/// <summary>
	/// Unchanged edits leave at once; otherwise Yes saves and No reverts, and the page is left from
	/// inside that step's callback.
	/// </summary>
	protected override void pageBacked()
    {
        if (newSticker == startingSticker && newColor == startingColor)
        {
            base.pageBacked();
        }
        else
        {
            PopupPanel exitBodyPopup = PopupController.AddConfirmPopup(string.Empty,
                                                                        string.Format(TwitchyDynamicLocalizer.Get("EXIT_BODY_EDIT_MSG")),
                                                                        TwitchyDynamicLocalizer.Get("YES"),
                                                                        TwitchyDynamicLocalizer.Get("NO"));

            exitBodyPopup.onResponded = delegate(PopupPanel.ResponseEnum _response)
            {
                if (_response == PopupPanel.ResponseEnum.Yes)
                {
                    atSave(
                        delegate
                        {
                            base.pageBacked();
                        });
                }
                else
                {
                    atReset(
                        delegate
                        {
                            base.pageBacked();
                        });
                }
            };
        }
    }

	/// <summary>
	/// Reloads partModifying from player data so the starting values reflect what was saved, then
	/// moves the equipped marker to the saved sticker.
	/// </summary>
	protected virtual void atSaved()
	{
	  	CarEditGroupAction.partModifying = GameDataManager.PlayerDataManager.GetPartsData(CarEditGroupAction.partModifying.id);

		startingColor = ((BodyData) partModifying).color;
		startingSticker = ((BodyData) partModifying).sticker;
		newColor = startingColor;
		newSticker = startingSticker;

		int usedIdx = stickerKeys.IndexOf(startingSticker);
		shellEditorPanel.EquippedSticker(usedIdx);
	}

	/// <summary>
	/// Parameterless overload so it can be assigned to the panel's OnSave.
	/// </summary>
	protected virtual void atSave()
    {
        atSave(null);
    }

	protected virtual void atSave(Action callback)
	{
        if (newSticker == startingSticker && newColor == startingColor)
        {
            return;
        }

        // The Loader page is shown before any request; the callbacks below remove it.
        addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);

		// With the sticker unchanged only the colour differs, and it is sent without a cost
		// prompt.
		if (newSticker == startingSticker)
		{
			CustomizationAPIHandler.UpdateBodySticker(CarEditGroupAction.partModifying.id, newSticker, (Color32)newColor, delegate (bool _isSuccess)
			{
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				if (_isSuccess)
				{	
					atSaved();
					if (callback != null)
    					callback();
				}
				else
				{
					atReset(callback);
				}
			});
		}
		else
		{
			Dictionary<string, object> costDict = (Dictionary<string, object>) GameDataManager.PartsDataManager.BodyEditCost["change_sticker"];
			int cost = Convert.ToInt32(costDict["currency"]);
			StoreDataManager.Currency currencyType = ((string) costDict["currency_type"]).ParseTo<StoreDataManager.Currency>();

			PopupPanel stickerConfirmPopup = PopupController.AddConfirmPopup(string.Empty,
				                                                             string.Format(TwitchyDynamicLocalizer.Get("STICKER_CONFIRM_MSG"), 
			                                                                               cost, 
				                                                                       TwitchyDynamicLocalizer.Get(((string) costDict["currency_type"]))),
			                                                                 TwitchyDynamicLocalizer.Get("YES"),
			                                                                 TwitchyDynamicLocalizer.Get("NO"));


			stickerConfirmPopup.onResponded = delegate(PopupPanel.ResponseEnum _response) {
				if (_response == PopupPanel.ResponseEnum.Yes)
				{
                    // If the cost exceeds the balance, for example 100 against 60 owned, the
                    // shortage popup either goes to the shop or reverts the edits.
                    if (cost > GameDataManager.PlayerDataManager.GetCurrency(currencyType))
                    {
                        GameDataManager.StoreDataManager.ShowCurrencyNotEnoughPopup(currencyType, delegate(bool add)
                            {
                                if (add)
                                {
                                    MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
                                    if (callback != null)
                                        callback();
                                }
                                else
                                {
                                    atReset(delegate()
                                        {
                                            removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                                            if (callback != null)
                                                callback();
                                        });
                                }
                            });
                    }
                    else
                    {
    					CustomizationAPIHandler.UpdateBodySticker(CarEditGroupAction.partModifying.id, newSticker, (Color32)newColor, delegate (bool _isSuccess)
    					{
                            removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
    						if (_isSuccess)
    						{	
    							atSaved();
    							if (callback != null)
    								callback();
    						}
    						else
    						{
    							atReset(delegate()
                                    {
                                        removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                                        if( callback != null)
                                        {
                                            callback();
                                        }
                                    });
    						}
    					});
                    }
				}
				else
				{
					atReset(delegate()
                    {
                        removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
						if (callback != null)
							callback();
                    });
				}
			};
		}
    }

}
