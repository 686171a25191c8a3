/*
 * Edits a car body's color and sticker as a group of pages that share static state. On entry from
 * outside the group it loads the sticker list for the body and snapshots the starting color and
 * sticker, and subclasses write the new values as the user picks. Revert reloads the snapshot onto
 * the model. Save sends UpdateBodySticker, charging through a confirm popup only when the sticker
 * changed, and on success moves the snapshot to the new values. Leaving the group by a
 * non-internal event plays the panel out, restores the snapshot on the model and drops the sticker
 * list, and going back with unsaved changes asks whether to save first.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Localization;
using LogicalClasses;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("GameUI")]
	public class ShellEditorMiniGroupAction : CarEditGroupAction
	{
		[UIHint(UIHint.Variable)]
		public string[] shellEditorMiniGroupStatesNames;
		[UIHint(UIHint.Variable)]
		public FsmEvent[] shellEditorMiniGroupInternalEvents;

		/// <summary>
		/// Static, so every action in the group sees one snapshot and one pending edit; the
		/// starting values hold the last saved state.
		/// </summary>
		protected static Color startingColor;
		protected static string startingSticker;
		protected static ShellEditorGroupPanel shellEditorGroupPanel;
		protected static Color newColor;
		protected static string newSticker;

		/// <summary>
		/// Maps each sticker ID to resource data for the current body; null outside the group.
		/// </summary>
		protected static Dictionary<string,StickerResData> stickersDict = null;

		/// <summary>
		/// Restores both color and sticker, on the model and in newColor/newSticker.
		/// </summary>
		protected virtual void atReset()
		{
			newColor = startingColor;
			CarRoomController.Instance.CustomModelCar.SetBodyColor (startingColor);

			newSticker = startingSticker;
			ResourcesManager.LoadPartsResource(stickersDict [newSticker].target, stickersDict [newSticker].texture, 
				(Parts3DRes res) => 
				{
					// A fresh Material copy is used, carrying over the body material's current
					// color so the sticker swap leaves the color as it is.
					Material mat = new Material (res.mat);
					mat.color = CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial.color;
					CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial = mat;
				});
		}

		protected virtual void atSave()
		{
			atSave (null);
		}

		/// <summary>
		/// Returns at once, without calling callback, when nothing changed; every other path adds
		/// the loader first.
		/// </summary>
		protected virtual void atSave(System.Action callback)
		{
			if (newSticker == startingSticker && newColor == startingColor) {
				return;
			}

			addPage (MainUIController.PageEnum.Loader);

			// A color-only change is sent without a cost or a confirmation.
			if (newSticker == startingSticker) {
				CustomizationAPIHandler.UpdateBodySticker(partModifying.id, newSticker, newColor, (bool _isSuccess) => 
					{
						removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

						if (_isSuccess) {
							partModifying = GameDataManager.PlayerDataManager.GetPartsData (partModifying.id);

							startingColor = newColor;
							startingSticker = newSticker;

							atSaved ();
						} else {
							resetSticker ();
						}

						if (callback != null) {
							callback ();
						}
					});

				return;
			}


			// Reads the sticker-change cost entry: "currency" is the amount, and "currency_type"
			// names the currency and also serves as the localization key in the message.
			Dictionary<string,object> stickerChangeCostDict = (Dictionary<string,object>)GameDataManager.PartsDataManager.BodyEditCost["change_sticker"];
			int cost = System.Convert.ToInt32 (stickerChangeCostDict["currency"]);
			StoreDataManager.Currency currencyType = Util.ParseTo<StoreDataManager.Currency>((string)stickerChangeCostDict["currency_type"]);

			PopupPanel changeStickerPopup = PopupController.AddConfirmPopup(string.Empty,
				string.Format(TwitchyDynamicLocalizer.Get("STICKER_CONFIRM_MSG"), cost, TwitchyDynamicLocalizer.Get((string)stickerChangeCostDict["currency_type"])),
				TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));

			changeStickerPopup.onResponded = (PopupPanel.ResponseEnum _response) =>
			{
				if (_response == PopupPanel.ResponseEnum.Yes)
				{
					// Too little of that currency opens the shortfall popup. Choosing to add goes
					// to the shop shortcut; otherwise the sticker is reset and the loader removed.
					if (cost > GameDataManager.PlayerDataManager.GetCurrency(currencyType))
					{
						GameDataManager.StoreDataManager.ShowCurrencyNotEnoughPopup(currencyType, (bool add) =>
							{
								if (add)
								{
									MenuPairManager.GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
									if (callback != null) {
										callback ();
									}

								}
								else
								{
									resetSticker();
									removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
									if (callback != null) {
										callback ();
									}
								}
							});

					}
					else
					{
						CustomizationAPIHandler.UpdateBodySticker(partModifying.id, newSticker, newColor, (bool _isSuccess) => 
							{
								removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
								if (_isSuccess) {
									partModifying = GameDataManager.PlayerDataManager.GetPartsData (partModifying.id);

									// Only a confirmed success moves the snapshot forward, so
									// later back or leave checks compare against the saved state.
									startingColor = newColor;
									startingSticker = newSticker;

									atSaved ();
								} else {
									resetSticker ();
									removePage (MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
								}

								if (callback != null) {
									callback ();
								}
							});

					}
				}
				else
				{
					resetSticker ();
					removePage (MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					if (callback != null) {
						callback ();
					}
				}

			};
		}

		/// <summary>
		/// Reloads only the starting sticker onto the model, keeping the body's current color;
		/// newSticker is not changed.
		/// </summary>
		protected void resetSticker()
		{
			ResourcesManager.LoadPartsResource(stickersDict [startingSticker].target, stickersDict [startingSticker].texture, 
				(Parts3DRes res) => 
				{
					Material mat = new Material (res.mat);
					mat.color = CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial.color;
					CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial = mat;
				});			
		}

		/// <summary>
		/// Hook for subclasses after a successful save; here it reloads partModifying.
		/// </summary>
		protected virtual void atSaved()
		{
			partModifying = GameDataManager.PlayerDataManager.GetPartsData (partModifying.id);
		}

		/// <summary>
		/// Runs once per visit to the group; partModifying must be a BodyData.
		/// </summary>
		protected void shellEditorMiniGroupFirstPageEntering()
		{
			BodyData bodyEdit = (BodyData)partModifying;
			stickersDict = ResourcesManager.GetStickerResList(bodyEdit.resId);

			startingColor = ((BodyData)partModifying).color;
			startingSticker = ((BodyData)partModifying).sticker;

			newColor = startingColor;
			newSticker = startingSticker;

			addGroupPage(MainUIController.PageEnum.ShellEditorMiniGroup, () =>
				{
					shellEditorGroupPanel = (ShellEditorGroupPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ShellEditorMiniGroup);
					// Panel callbacks go to whichever action set them last, which is why later
					// actions rebind them.
					shellEditorGroupPanel.onRevert = atReset;
					shellEditorGroupPanel.onSave = atSave;
				}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				
		}

		protected virtual void shellEditorMiniGroupLeaving()
		{
			shellEditorGroupPanel.PlayViewLeaveAnimation(() =>
				{
					TwitchyGroupedAction.groupPages.Remove(MainUIController.PageEnum.ShellEditorMiniGroup);
					MainUIController.Instance.DestoryPage(MainUIController.PageEnum.ShellEditorMiniGroup);
					shellEditorGroupPanel = null;
				});

			// Puts the model back to the last saved color and sticker; the sticker arguments are
			// read before stickersDict is cleared.
			CarRoomController.Instance.CustomModelCar.SetBodyColor (startingColor);
			BodyData bodyEdit = (BodyData)partModifying;
			ResourcesManager.LoadPartsResource(stickersDict [startingSticker].target, stickersDict [startingSticker].texture,
				(Parts3DRes res) => 
				{
					Material mat = new Material (res.mat);
					mat.color = CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial.color;
					CarRoomController.Instance.CustomModelCar.GetPart(PartsID.Body).PartsMaterial = mat;
				});	

			stickersDict = null;
		}

		protected override void firstPageEntering()
		{
			if (shellEditorGroupPanel != null) {
				shellEditorGroupPanel.onRevert = atReset;
				shellEditorGroupPanel.onSave = atSave;
			}
				
			// The group setup runs only when the previous state is not one of the group's own
			// states, so moving between pages inside the group keeps the snapshot and pending
			// edits.
			if ((!StringCollection.IsStringElement(shellEditorMiniGroupStatesNames, MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name)))
			{
				shellEditorMiniGroupFirstPageEntering();
			}

			base.firstPageEntering ();
		}

		protected override void atBeginLeave(string _executingEvent)
		{
			// Events listed as internal keep the group alive; any other event tears it down.
			string[] internalEventNamesAry = System.Array.ConvertAll(shellEditorMiniGroupInternalEvents, getEventName);

			if (shellEditorGroupPanel != null) {
				shellEditorGroupPanel.onRevert = atReset;
				shellEditorGroupPanel.onSave = atSave;
			}

			if (!StringCollection.IsStringElement(internalEventNamesAry, _executingEvent))
			{
				shellEditorMiniGroupLeaving();
			}

			base.atBeginLeave(_executingEvent);
		}

		/// <summary>
		/// With pending changes the user is asked first: yes saves and goes back once the save
		/// finishes, and no goes back without saving.
		/// </summary>
		protected override void pageBacked()
		{
			if (newSticker == startingSticker && newColor == startingColor) {
				base.pageBacked ();

				return;
			}
				
			PopupPanel exitPopup = PopupController.AddConfirmPopup(string.Empty,
				string.Format(TwitchyDynamicLocalizer.Get("EXIT_BODY_EDIT_MSG")),
				TwitchyDynamicLocalizer.Get("YES"), TwitchyDynamicLocalizer.Get("NO"));

			exitPopup.onResponded = (PopupPanel.ResponseEnum _response) =>
			{
				if (_response == PopupPanel.ResponseEnum.Yes)
				{
					atSave(() => base.pageBacked());
				}
				else
				{
					base.pageBacked();
				}

			};
		}
	}
}
