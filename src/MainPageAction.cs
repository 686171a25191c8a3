/*
 * Runs the main menu page as a PlayMaker action: on first entry it wires the main panel, sets up
 * the player's car in the showroom, loads the avatar and promo banner one after another, then
 * plays the entry animations. The car's entry animation waits for two separately finished tasks:
 * the page load sets isCarAnimReadyToPlay and the car setup callback sets isCarPartsSet. Mail is
 * kept as a parsed index (mailData keyed by message id, systemMail holding ids in list order). The
 * mail badge and the mail panel both read from that index. Leaving the page resets the car and
 * shadow rotation and hides them.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class MainPageAction : TwitchyAction
{
	[UIHint(UIHint.Variable)]
	public FsmString avatarId;
	public FsmEvent customizeEvent;
	
	/// <summary>
	/// True while the shadow's auto-rotation is running; drag handlers flip it so the animation is
	/// stopped once per drag and restarted on release.
	/// </summary>
	private bool isCarRotAnimRunning = true;
	protected Sprite avatarSprite;
	protected MainPanelView mainPanel;
	protected bool isCarAnimReadyToPlay;
	protected bool isCarPartsSet;
	private Dictionary<string, Dictionary<string, object>> mailData;
	private List<string> systemMail;
	private bool mailsReady, showMails;
	private MailsPanel newsPanel;
	private int newMailsCount;
	/// <summary>
	/// Static, so it persists across instances of this action and the shared menu entry animations
	/// play at most once until something resets it.
	/// </summary>
	protected static bool isMenuPairAnimPlayed = false;
	
	public void RetrieveData()
	{
		PlayerData.AcceptLoadMyPlayerData(false);
	}
	
	protected void playCarEnterAnim()
	{
		// Both flags must be set, so whichever of page loading or car setup finishes second starts
		// the animation; the first caller returns early.
		if(!isCarAnimReadyToPlay || !isCarPartsSet)
			return;
		
		// Resetting to state 0 before requesting state 1 makes the entry transition replay even if
		// the animator was left in state 1.
		CarRoomController.Instance.CustomModelCarUIInterface.Anims[1].CurrentStateIndex = 0;
		CarRoomController.Instance.CustomModelCarUIInterface.Anims[1].RequestedStateIndex = 1;
	}
	
	protected override void pageLoading(int _loadItemIdx, System.Action _callback, System.Action<float> _completionRatioCallback)
	{
		#pragma warning disable 168
		// Each case loads one asset and re-enters with the next index from its callback, so the
		// loads run strictly in sequence; any index past the last case ends the chain by invoking
		// _callback.
		switch(_loadItemIdx)
		{
		case 0:
			ResourcesManager.GetAvatarSprite(avatarId.Value, delegate(Sprite _avatarSprite)
			{
				avatarSprite = _avatarSprite;						
				this.pageLoading(_loadItemIdx + 1, _callback, _completionRatioCallback);	
			}, true);
			break;
		case 1:
			// Relies on mainPanel having been assigned in firstPageEntering before loading starts;
			// a missing sprite skips the banner but still continues the chain.
			ResourcesManager.GetSprite("PromoBanner01", delegate(Sprite sp)
			{
				if(sp)
				{
					mainPanel.SetPromotionImg(sp);
				}
				this.pageLoading(_loadItemIdx + 1, _callback, _completionRatioCallback);
			});
			break;
		default:
			if(_callback != null)
				_callback();
			
			break;
		}
		#pragma warning restore 168
	}
	
	protected void moveToMainPage()
	{
		MainUIController.Instance.BackgroundController.SetAvatar(avatarSprite, true);
		CarRoomController.Instance.ShowCar();
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.gameObject.SetActive(true);
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.GetComponent<Twitchy.Animation.TwitchySimple360Rotation>().StartAnimation();
		
		// Marks the load half of the two-part gate checked in playCarEnterAnim.
		isCarAnimReadyToPlay = true;
		
		// Each menu bar animates only when its panel-change animation index is 0; the static flag
		// is set only in the shortcut branch, so both are suppressed on later visits.
		if(MenuPairManager.PlayerInfo.CurrentPanelChangeAnimationIdx == 0 && !isMenuPairAnimPlayed)
			MenuPairManager.PlayerInfo.PlayViewEnterAnimation();
		
		if(MenuPairManager.MenuShortcut.CurrentPanelChangeAnimationIdx == 0 && !isMenuPairAnimPlayed)
		{
			MenuPairManager.MenuShortcut.PlayViewEnterAnimation();
			isMenuPairAnimPlayed = true;
		}
		
		mainPanel.PlayViewEnterAnimation();
		
		playCarEnterAnim();
	}
	
	protected override void firstPageEntering ()
	{
		TwitchyDebug.Log("systemLanguage" + Util.GetName(Application.systemLanguage));
		// Both gate flags are cleared before any async work starts so a previous visit cannot
		// trigger the car animation early.
		isCarAnimReadyToPlay = false;
		isCarPartsSet = false;
		
		base.firstPageEntering ();
		
		MainUIController.Instance.BackgroundController.BkgdParticleSystem.AcceptStart(300);
		
		mainPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Main) as MainPanelView;
		// Panel button indices are handled in handleOnClickMainPanelViewButton: 0 opens mail, 1
		// opens the daily bonus, 2 opens an external page.
		mainPanel.OnClickPanelButton = handleOnClickMainPanelViewButton;
		
		mainPanel.onCarDrag += handleOnCarDrag;
		mainPanel.onCarEndDrag += handleOnCarEndDrag;
		mainPanel.onCarTapped += handleOnCarTapped;
		mainPanel.OnEnterAnimComplete += HandleOnMainEnterAnimComplete;
		
		// With the NEWS function unlocked the badge comes from the server mail list via
		// HandleGetMails; otherwise it counts localized temporary mail entries.
		if(GameDataManager.SystemSettingManager.CheckFunctionUnlock("NEWS"))
		{
			PlayerAPIHandler.GetMailMessages(HandleGetMails);
		}
		else
		{
			int numTempMail = GetTempMailCount();
			if(numTempMail > 0)
			{
				mainPanel.InternalButtonAry[0].Interfaces[0].Txts[0].text = numTempMail.ToString();
				mainPanel.InternalButtonAry[0].Interfaces[0].gameObject.SetActive(true);
			}
			else
			{
				mainPanel.InternalButtonAry[0].Interfaces[0].gameObject.SetActive(false);
			}
		}
		
		if(GameDataManager.PlayerDataManager.HasDailyBonus() && GameDataManager.PlayerDataManager.TutorialDone)
		{	
			mainPanel.SetDailyBonusVisible(true);
		}
		else
		{	
			mainPanel.SetDailyBonusVisible(false);		
		}

		mainPanel.SetAnimations(MainUIController.Instance.BackgroundController.AvatarEnterAnim);
		
		MenuPairManager.MenuShortcut.SetShortcutVisible(true);
		MenuPairManager.MenuShortcut.SetBackButtonVisible(false);
		MenuPairManager.MenuShortcut.SetTitle(string.Empty, false, true);
		mainPanel.PlayAnimation(0, true);
		
		// Puts the car animator back to state 0 so playCarEnterAnim can later request state 1 from
		// a known start.
		CarRoomController.Instance.CustomModelCarUIInterface.Anims[1].CurrentStateIndex = 0;
		CarRoomController.Instance.SetCustomCarVisible(true);
		CarRoomController.Instance.PreviewCar();
		CarRoomController.Instance.SelelctAllCarPart();
		
		// The callback sets the car half of the animation gate; it may fire before or after
		// moveToMainPage.
		CarManager.SetupPlayerCar(CarRoomController.Instance.CustomModelCar, GameDataManager.PlayerDataManager.MainCarId, delegate(string carName)
		{
			isCarPartsSet = true;
			playCarEnterAnim();
		});
		
		MenuPairManager.AtMainPage();
		
		MenuPairManager.PlayerInfo.ChangeTicketType(TicketTimer.TicketTypeEnum.Stamina);
		
		// Starts the sequential asset chain in pageLoading and runs moveToMainPage when it
		// completes.
		pageLoading (moveToMainPage, null);
	}
	
	public override void OnEnter()
	{
		base.OnEnter ();
		
		RetrieveData();
		
		LightingController.SetMainMenu();
	}
	
	protected override void atBeginLeave (string _executingEvent)
	{
		// Requesting state 0 reverses the car entry animation before the base leave logic runs.
		CarRoomController.Instance.CustomModelCarUIInterface.Anims[1].RequestedStateIndex = 0;
		base.atBeginLeave (_executingEvent);
	}
	
	public override void OnExit()
	{
		base.OnExit ();
		
		MainUIController.Instance.BackgroundController.SetAvatarVisible(false);
		MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.Main);
		
		// Zeroing car and shadow rotation undoes any drag rotation so the next visit starts from
		// the default angle.
		CarRoomController.Instance.CustomModelCar.transform.localEulerAngles = Vector3.zero;
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform.localEulerAngles = Vector3.zero;
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.gameObject.SetActive(false);
		CarRoomController.Instance.SetCustomCarVisible(false);
	}
	
	protected void handleOnCarDrag(Vector2 _drag)
	{
		if(isCarRotAnimRunning)
		{
			isCarRotAnimRunning = false;
			CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.GetComponent<Twitchy.Animation.TwitchySimple360Rotation>().StopAnimation();
		}
		
		Transform carTF = CarRoomController.Instance.CustomModelCar.transform;
		Transform shadowTF = CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.transform;
		
		// A drag across the full screen width turns the car one full revolution, negated so
		// dragging right turns it the other way; e.g. 540 px on a 1080 px wide screen gives -180
		// degrees.
		float yRot = -_drag.x / Screen.width * 360;
		
		// Car and shadow receive the same delta so the shadow stays aligned with the car.
		carTF.localEulerAngles = new Vector3(carTF.localEulerAngles.x, carTF.localEulerAngles.y + yRot, carTF.localEulerAngles.z);
		shadowTF.localEulerAngles = new Vector3(shadowTF.localEulerAngles.x, shadowTF.localEulerAngles.y + yRot, shadowTF.localEulerAngles.z);
	}
	
	protected void handleOnCarEndDrag(Vector2 _drag)
	{
		isCarRotAnimRunning = true;
		CarRoomController.Instance.CustomModelCarUIInterface.CarShadow.GetComponent<Twitchy.Animation.TwitchySimple360Rotation>().StartAnimation();
	}
	
	protected void handleOnCarTapped()
	{
		// After switching to the customize action, shortcut button 1 is highlighted.
		changeAction("CUSTOMIZE", delegate() 
		            {
			MenuPairManager.MenuShortcut.HighLightButton(1);
		}, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
	}

	private void handleOnClickMainPanelViewButton(int value)
	{		
		if(value == 0)
		{
			ShowMails(GameDataManager.PlayerDataManager.MailData);
		}
		else if(value == 1)
		{
			MenuPairManager.ShowDailyBonus(GameDataManager.PlayerDataManager.DailyBonusData,
                                            delegate() { });
		}
		else if (value == 2)
		{
			Application.OpenURL("https://www.facebook.com/ExampleGamePage");
		}
	}

	private void HandleOnMainEnterAnimComplete ()
	{
		// The daily bonus and local reward-mail redemption are deferred until the tutorial is done
		// and the main panel's entry animation has finished.
		if(GameDataManager.PlayerDataManager.TutorialDone)
		{
			MenuPairManager.ShowDailyBonus(0f, delegate() { });
			if(!GameDataManager.SystemSettingManager.CheckFunctionUnlock("NEWS"))
			{
				GameDataManager.PlayerDataManager.CheckAndRedeemRewardMail();
			}
		}
	}

	private void HandleGetMails(bool _success)
	{
		// On failure the badge is left as it was.
		this.mailsReady = _success;
		if(_success)
		{
			if(mainPanel != null)
			{
				LoadMailData(GameDataManager.PlayerDataManager.MailData);
					
				// The badge shows newMailsCount, which LoadMailData sets to the number of kept
				// mails not yet marked read locally.
				if(newMailsCount > 0) {
					mainPanel.InternalButtonAry[0].Interfaces[0].Txts[0].text = newMailsCount.ToString();
					mainPanel.InternalButtonAry[0].Interfaces[0].gameObject.SetActive(true);
				}
				else {
					mainPanel.InternalButtonAry[0].Interfaces[0].gameObject.SetActive(false);

				}
			}
		}
	}

	public void ShowMails(List<object> mailData)
	{
		// Mail is unavailable until the tutorial is done.
		if(!GameDataManager.PlayerDataManager.TutorialDone)
			return;
		
		showMails = true;
		
		// Shared close handler: clears showMails, removes the News page, and refreshes the badge
		// from the current player mail data.
		System.Action newsPageBack = delegate() {
			showMails = false;
			removePage(MainUIController.PageEnum.News, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			HandleGetMails(true);
		};
		
		if(GameDataManager.SystemSettingManager.CheckFunctionUnlock("NEWS"))
		{
			addPage(MainUIController.PageEnum.News, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			// The mail list is re-fetched each time the panel opens; on failure the page is closed
			// straight away through the same close handler.
			PlayerAPIHandler.GetMailMessages(delegate(bool _success)
			{
				if(_success)
				{
					LoadMailData(GameDataManager.PlayerDataManager.MailData);
					ShowMailPanel(newsPageBack);
				}
				else
				{
					newsPageBack();
				}
			});
		}
		else
		{
			addPage(MainUIController.PageEnum.News, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			
			// Locked-NEWS path shows only the localized temporary mails, counted by
			// GetTempMailCount.
			MailsPanel news = (MailsPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.News);
			news.SetTempMail(GetTempMailCount());
			PopPanelDimBackgroundPanel dim = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
			dim.OnClickDimBackground += newsPageBack;
			news.OnClickBackButton +=  newsPageBack;
		}
	}
	
	private void ShowMailPanel(System.Action callback)
	{
		newsPanel = (MailsPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.News);
		newsPanel.OnClickSystemMail += HandleOnClickSystemMail;
		// systemMail order defines the row indices later passed to HandleOnClickSystemMail, so the
		// panel must be built from the same index.
		newsPanel.SetStartingData(systemMail, mailData);
		PopPanelDimBackgroundPanel dim = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
		dim.OnClickDimBackground += callback;
		newsPanel.OnClickBackButton +=  callback;
	}
	
	private void PopupRedeemedMail(int idx, List<string> msgIds)
	{
		PopupPanel item = PopupController.AddConfirmPopup("", TwitchyDynamicLocalizer.Get("ITEM_REDEEMED"), TwitchyDynamicLocalizer.Get("OK"), TwitchyDynamicLocalizer.Get("DELETE"));
		item.onResponded = delegate(PopupPanel.ResponseEnum _response) {
			
			// Only a No response deletes the mail; any other response just closes the popup.
			if(_response == PopupPanel.ResponseEnum.No)
			{
				DeleteMails(idx, msgIds);
			}
		};
	}
	
	private void HandleOnClickSystemMail(int idx, ItemCell cell)
	{
		// idx is a position in systemMail, which maps to the message id used as the key into
		// mailData.
		Dictionary<string, object> data = mailData[systemMail[idx]];
		string msgType = (string)data["msgType"];
		Dictionary<string, object> payload = (Dictionary<string, object>)data["payload"];
		List<string> msgIds = new List<string>();
		msgIds.Add(systemMail[idx]);
				
		if(msgType == "reward")
		{
			// A reward mail already marked read locally is not redeemed again; the user only gets
			// the redeemed popup with a delete choice.
			if(GameLocalSaveManager.IsMailRead(systemMail[idx]))
			{
				PopupRedeemedMail(idx, msgIds);
			}
			else
			{
				addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
				
				PlayerAPIHandler.RedeemMail(msgIds, delegate (bool _success, Dictionary<string, object> _redeemdata)
				{
					// The loader is removed before checking the result, so it closes on failure as
					// well as success.
					removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
					
  					if(_success && _redeemdata.ContainsKey("data"))
					{
						Dictionary<string, object> redeemdata = (Dictionary<string, object>)_redeemdata["data"];
						Dictionary<string, object> info = (Dictionary<string, object>)redeemdata["info"];
						GameDataManager.PlayerDataManager.UpdateInfo(info);
						
						List<object> rewards = (List<object>)redeemdata["rewards"];
						GameDataManager.PlayerDataManager.AddRewards(rewards);
						// Marks the mail read, so later taps take the already-redeemed branch.
						GameDataManager.PlayerDataManager.ReadMail(msgIds);
						((MailCell)cell).SetNew(false);
  						if(rewards.Count > 0)
						{
							ShowGotItemPopup(rewards, (string)payload["reason"]);
						}
						else
						{
							PopupRedeemedMail(idx, msgIds);
						}
						
						// A successfully redeemed mail row is removed from the panel.
						newsPanel.RemoveMail(idx);
					}
				});
			}
		}
		else if(msgType == "message")
		{
			string txt = string.Empty;
			if(payload.ContainsKey("message"))
			{
				if(payload["message"].IsType<List<object>>())
				{
					List<object> messages = (List<object>)payload["message"];
					// A list payload picks one entry by taking the localized IMAGE_KEY value
					// modulo the list length; e.g. value 5 with 3 messages selects index 2.
					int key = Convert.ToInt32(TwitchyDynamicLocalizer.Get("IMAGE_KEY")) % messages.Count;
					txt = (string)messages[key];
				}
				else if(payload["message"].IsType<string>())
				{
					// A string payload is treated as a localization key.
					txt = TwitchyDynamicLocalizer.Get((string)payload["message"]);
				}
			}
			
			PopupPanel item = PopupController.AddConfirmPopup("", txt, TwitchyDynamicLocalizer.Get("OK"), TwitchyDynamicLocalizer.Get("DELETE"));
			item.onResponded = delegate(PopupPanel.ResponseEnum _response) {

				if(_response == PopupPanel.ResponseEnum.No)
				{
					DeleteMails(idx, msgIds);
				}
			};
			
			// Plain messages are marked read as soon as they are shown.
			GameDataManager.PlayerDataManager.ReadMail(msgIds);
			((MailCell)cell).SetNew(false);
		}
	}
	
	private void DeleteMails(int idx, List<string> msgIds)
	{
		PlayerAPIHandler.DeleteMail(msgIds, delegate (bool _success, Dictionary<string, object> _redeemdata)
		{
			if(_success)
			{
				// Local data and the panel row are only changed after the server confirms the
				// delete.
				GameDataManager.PlayerDataManager.DeleteMails(msgIds);
				newsPanel.RemoveMail(idx);
			}
		});
	}
	
	private void ShowGotItemPopup(List<object> gotItems, string reason)
	{
		Dictionary<string, object> popupData = new Dictionary<string, object>();
		popupData.Add("TYPE", "Items");
		popupData.Add("MSG", TwitchyDynamicLocalizer.Get(reason));
		
		ItemMessagePopup popup = (ItemMessagePopup)PopupController.AddPopup(popupData);
		// The row filler runs per reward index; value prefers "id" over "qty", so currency rows
		// show "x" plus whichever is present, e.g. qty 50 gives "x50".
		popup.SetItems(gotItems.Count, 
		              delegate(int idx, RankedItemCell item) {
			
			Dictionary<string, object> itemDict = (Dictionary<string, object>)gotItems[idx];
			string str = (string)itemDict["type"];
			
			string value = string.Empty;
			if(itemDict.ContainsKey("id"))
			{
				value = itemDict["id"].ToString();
			}
			else if(itemDict.ContainsKey("qty"))
			{
				value = itemDict["qty"].ToString();
			}
			
			item.rank = null;
			if(str == "coins")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
				item.Text = "x"+value;
			}
			else if(str == "gems")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
				item.Text = "x"+value;
			}
			else if(str == "giftPoints")
			{
				item.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
				item.Text = "x"+value;
			}
			else if(str == "Stamina")
			{
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.Stamina);
				item.Text = "x"+value;
			}
			else if(str == "EventKey")
			{
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.EventKey);
				item.Text = "x"+value;
			}
			else if(str == "PVCTicket")
			{
				item.icon = UIResourceManager.GetStaminaIcon(StaminaType.PVCTicket);
				item.Text = "x"+value;
			}
			else if(str == "part")
			{	
				// Part rewards carry their own data dictionary; the icon uses the part's modelId
				// when the parts table has one, else the part id itself.
				Dictionary<string, object> redeemablePart = (Dictionary<string, object>)itemDict["data"];
				string partId = redeemablePart["partId"].ToString();
				PartsType PartsType = PartsDataManager.GetPartsTypeByPartId(partId);
				string modId = partId;
				Dictionary<string, object> partDict = GameDataManager.PartsDataManager.GetPartsDict(partId);
				if(partDict.ContainsKey("modelId"))
				{
					modId = (string)partDict["modelId"];
				}
				
				UIResourceManager.SetPartIcon(modId, 
				                              item.IconImage,
				                              PartsType,true);
				item.Text = string.Empty;
				
				// Bodies are drawn as a tinted base icon with a sticker icon layered over
				// it.
				if(PartsType == PartsType.body)
				{
					string stickerPartId = redeemablePart["sticker"].ToString();
					int colorInt = Convert.ToInt32(redeemablePart["color"]);
					item.IconImage.color = Util.IntToColor(colorInt);
					UIResourceManager.SetPartIcon(stickerPartId, ((PartItemCell)item).IconCoverImg, PartsType, true);
				}
			}
			else if(str == "mat")
			{
				// For materials, value is the id when present, while the displayed count is always
				// read from "qty".
				UIResourceManager.SetMaterialIcon(value, 
				                                  item.IconImage, true);
				item.Text = "x"+itemDict["qty"].ToString();
			}
			else if(str == "frag")
			{
				PartsType PartsType = PartsDataManager.GetPartsTypeByPartId(value);
				
				UIResourceManager.SetPartIcon(value, 
				                              item.IconImage,
				                              PartsType, true);
				item.Text = "x"+itemDict["qty"].ToString();
			}
			// Every row reports true, including unrecognized types, which keep their default icon
			// and have rank cleared.
			return true;
		}
		);
	}
	
	private void LoadMailData(List<object> _mailData)
	{
		// The index is rebuilt from scratch on every call, so repeated loads do not accumulate
		// entries.
		newMailsCount = 0;
		mailData = new Dictionary<string, Dictionary<string, object>>();
		systemMail = new List<string>();
		
		if(_mailData != null)
		{
			foreach(object data in _mailData)
			{
				Dictionary<string, object> tmpdata = (Dictionary<string, object>)data;
				Dictionary<string, object> tmppayload = (Dictionary<string, object>)tmpdata["payload"];
				string tmpmsgid = (string)tmpdata["msgId"];
				int tmpflags = Convert.ToInt32(tmpdata["flags"].ToString());
				// Only mails whose flags equal 0 or 1 << 2 (that is, 4) are kept; any other flag
				// value is skipped entirely and not counted.
				if(tmpflags == 0 || tmpflags == 1 << 2)
				{
					if(!GameLocalSaveManager.IsMailRead(tmpmsgid))
					{
						newMailsCount++;
					}
					
					systemMail.Add(tmpmsgid);
					// Dictionary.Add throws if the same msgId appears twice in the list.
					mailData.Add(tmpmsgid, tmpdata);
				}
			}
		}
		
		TwitchyDebug.UpdateDictionary("mailData", mailData);
		TwitchyDebug.UpdateList("systemMail", systemMail);
	}
	
	private int GetTempMailCount()
	{
		int retVal = 0 ;
		while(true)
		{
			// Probes TEMP_MAIL_TITLE_1, _2 and so on, stopping at the first key whose text is
			// empty or equals the key itself; e.g. with titles 1 and 2 defined and 3 missing the
			// count is 2.
			string tmpStr = "TEMP_MAIL_TITLE_" + (retVal+1);
			string str = TwitchyDynamicLocalizer.Get(tmpStr);
			if(Util.IsNullOrEmpty(str) || str == tmpStr)
				break;
			
			retVal++;
		}
		
		return retVal;
	}
}
