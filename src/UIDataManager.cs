/*
 * Two PlayMaker actions in the new-player flow: one asks for a testing key and reserves it on the
 * server before moving on, the other loads the avatar list and its sprites into the first avatar
 * selection panel. Both move forward by calling changeGroupAction(0, ...) after the user's choice.
 * The key and reservation key are static and are also persisted through GameLocalSaveManager, so a
 * saved key lets the page skip reservation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Twitchy.Localization;

[HutongGames.PlayMaker.ActionCategoryAttribute("GameUI")]
public class EnterTestingKeyAction : NewPlayerGroupAction {
	
	/// <summary>
	/// Static fields shared by every instance; loaded from local save on each first entry.
	/// </summary>
	protected static string testingKey;
	protected static string rsvkey;
	private EnterTestingKeyPanel firstNameSelectPanel;
	
	protected void SaveTestingKey(string _testingKey)
	{
		// The key is reserved only after the user agrees to the disclaimer; reservation starts in
		// the loader page's callback, so the loader is shown first.
		PopupPanel disclaimPopUp = PopupController.AddConfirmPopup(string.Empty, TwitchyDynamicLocalizer.Get("DISCLAIMER"), TwitchyDynamicLocalizer.Get("AGREE"), TwitchyDynamicLocalizer.Get("BACK"));
		disclaimPopUp.onResponded = delegate(PopupPanel.ResponseEnum _response) {
			if(_response == PopupPanel.ResponseEnum.Yes)
			{
				addPage(MainUIController.PageEnum.Loader, delegate() {
					ReserveKey(_testingKey);
				}, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			}
		};
	}
	
	private void ReserveKey(string key)
	{
		testingKey = key;
		// The typed key is stored first, then replaced by the server's canonical code on success.
		ServerCommManager.ReserveKey(testingKey, 
		                             delegate(bool _isSuccess, Dictionary<string, object> _data)
		                             {
			// The loader is removed before inspecting the result so it closes on every outcome.
			removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			if(_isSuccess)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)_data["data"];
				// A success reply without both code and rsvkey is reported as a key error and
				// nothing is saved.
				if(data.ContainsKey("code") && data.ContainsKey("rsvkey"))
				{
					testingKey = (string)data["code"];
					rsvkey = (string)data["rsvkey"];
					// Saving both values lets the next visit take the UseCurrentKey path.
					GameLocalSaveManager.SaveBetaKey(testingKey, rsvkey);
					
					changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
				}
				else
				{
					PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("BETA_KEY_ERROR"));
				}
			}
			else if(_data.ContainsKey("desc"))
			{
				string desc = (string)_data["desc"];
				if(desc.Contains("Voucher code not found"))
				{
					PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("BETA_KEY_ERROR"));
				}
				else if(desc.Contains("Voucher already reserved"))
				{
					PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("BETA_KEY_INUSE"));
				}
				else
				{
					PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get("CONNECT_ERROR"));
				}
				
			}
		}
		                             );
	}
	
	private void UseCurrentKey(string key)
	{
		changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
	}
	
	protected override void firstPageEntering()
	{	
		testingKey = GameLocalSaveManager.LoadBetaKey();
		rsvkey = GameLocalSaveManager.LoadBetaRsvKey();
		
		// isBeta is inherited state set for this flow.
		isBeta.Value = true;
		
		firstNameSelectPanel = (EnterTestingKeyPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.EnterTestingKey);
		
		// No saved key means the input must be reserved through the disclaimer path; a saved key
		// is shown and confirming it just advances.
		if(string.IsNullOrEmpty(testingKey))
		{
			firstNameSelectPanel.onNameSelected = SaveTestingKey;
			firstNameSelectPanel.ShowInputKey(testingKey, false);
		}
		else
		{
			firstNameSelectPanel.onNameSelected = UseCurrentKey;
			firstNameSelectPanel.ShowInputKey(testingKey, true);
		}
		
		base.firstPageEntering();
	}
}

[HutongGames.PlayMaker.ActionCategoryAttribute("GameUI")]
public class NewPlayerChooseAvatarAction : NewPlayerGroupAction {
	protected Dictionary<string, object> avatarsDatas;
	protected List<string> avatarsIDs;
	
	protected override void firstPageEntering()
	{	
		FirstAvatarSelectPanel firstAvatarSelectPanel = (FirstAvatarSelectPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.FirstAvatarSelect);

		// Button 0 and the back button both go back a page.
		firstAvatarSelectPanel.ButtonList[0].onClick.AddListener(delegate() {
			pageBacked();
		});
		firstAvatarSelectPanel.OnClickBackButton = pageBacked;
		firstAvatarSelectPanel.onCharacterSelected = delegate(string _avatarSelectedID) {
			// The chosen id is stored in a static on NewPlayerGroupAction for later steps of the
			// flow.
			NewPlayerGroupAction.newPlayerChosenAvatarID = _avatarSelectedID;
			changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
		};
		
		// Scrolling stays disabled until every avatar sprite has loaded.
		firstAvatarSelectPanel.EnableScollers(false);

		firstAvatarSelectPanel.SetAnimsDefaultStates();
		firstAvatarSelectPanel.PlayAnimation(0, true);
		checkgateIsGroupSet(delegate() {
			GameDataManager.GetAvatarDataDict(delegate(Dictionary<string, object> _avatarsDatas) {
				avatarsDatas = _avatarsDatas;
				avatarsIDs = new List<string>();
				// Avatar ids come from beginningData["avatar"], in that order.
				List<object> avdef = (List<object>)beginningData["avatar"];
				for(int i = 0; i < avdef.Count; i++)
				{
	      		 	avatarsIDs.Add(Convert.ToString(avdef[i]));
				}
				Dictionary<string, Sprite> avatarSprites = new Dictionary<string, Sprite>();
				int loadCallbackCnt = 0;
				// Each sprite callback increments the counter; the panel is filled only when it
				// reaches the number of ids, so it runs once after all loads whatever order they
				// finish in. With no ids no load runs and the panel is not filled.
				System.Action avatarsSpritesLoadedCallback = delegate() {
					loadCallbackCnt++;
					if(loadCallbackCnt >= avatarsIDs.Count)
					{
						firstAvatarSelectPanel.EnableScollers(true);
						firstAvatarSelectPanel.SetPartsData(avatarsIDs, avatarsDatas, avatarSprites);
					
						firstAvatarSelectPanel.PlayViewEnterAnimation();
					}
				};
				for(int i = 0; i < avatarsIDs.Count; i++)
				{
					// Copies the loop index so each callback keys its sprite by its own avatar id
					// rather than the final loop value.
					int j = i;
				ResourcesManager.GetAvatarSprite(avatarsIDs[i], delegate(Sprite _sprite) {
					avatarSprites.Add(avatarsIDs[j], _sprite);
					avatarsSpritesLoadedCallback();
					}, false);
				}		
			});
		});
		
		base.firstPageEntering();
	}
}
