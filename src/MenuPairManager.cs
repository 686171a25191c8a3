/*
 * A singleton that connects the shortcut menu and the player info bar to the main UI state
 * machine. SetMenuShortcut and SetPlayerInfo store the two views and hook their click callbacks,
 * so they must run before the static accessors or any click handler are used. A shortcut click is
 * checked against the active FSM state, the unlock settings and any running view animation. It is
 * then highlighted and sent to MainUIController as an action named after the enum value. The class
 * also routes Escape to the back button and runs the daily bonus panel, with showDailyBonus
 * keeping a delayed call from opening it a second time.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;
using Twitchy;
using Twitchy.Localization;
using Twitchy.Game;

public class MenuPairManager : TwitchySingleton<MenuPairManager> {

	/// <summary>
	/// Records the shortcut last sent to MoveToAction; AtMainPage puts it back to NONE.
	/// </summary>
	protected MenuShortcut.MenuBtnIdx currentMenuBtnIdxSelected = MenuShortcut.MenuBtnIdx.NONE;
	
	public static MenuShortcut MenuShortcut{
		get { return instance.menuView; }
	}
	
	public static PlayerInfoBar PlayerInfo {
		get { return instance.playerInfoPanel; }
	}

	/// <summary>
	/// Highlights the button and then navigates, without the FSM state, unlock and animation checks
	/// that handleOnClickShortcutButton applies.
	/// </summary>
	public static void GoToShortcut(MenuShortcut.MenuBtnIdx _shortcut) {
		MenuShortcut.HighLightButton (_shortcut);
		
		instance.GoToShortcutDestination(_shortcut);
	}
	
	protected MenuShortcut menuView;
	protected PlayerInfoBar playerInfoPanel;

	protected void GoToShortcutDestination(MenuShortcut.MenuBtnIdx _shortcut) {
		currentMenuBtnIdxSelected = _shortcut;
		// The action string is the enum member's name, so MenuBtnIdx.SHOP becomes "SHOP" and the
		// FSM's action names have to match the enum names.
		MainUIController.Instance.MoveToAction(Enum.GetName(typeof(MenuShortcut.MenuBtnIdx), _shortcut));
	}
	//this is to go to the destination pages in panels
	protected void handleOnClickShortcutButton(int btnIdx) {

		// Each guard drops a click on the shortcut whose screen is already the active FSM state.
		// For example, SHOP pressed while the state is "Shop" does nothing, so the page is not
		// entered again.
		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.RACE && MainUIController.Instance.UIFsm.ActiveStateName == "ActEventMenu") {
			return;	
		}
		
		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.CUSTOMIZE && MainUIController.Instance.UIFsm.ActiveStateName == "CarSelect3DWorld") {
			return;	
		}
		
		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.SHOP && MainUIController.Instance.UIFsm.ActiveStateName == "Shop") {
			return;	
		}

		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.DRAW && MainUIController.Instance.UIFsm.ActiveStateName == "DrawMenu") {
			return;
		}
		
		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.SOCIAL && MainUIController.Instance.UIFsm.ActiveStateName == "Friends") {
			return;
		}

		if (btnIdx == (int)MenuShortcut.MenuBtnIdx.OPTION && MainUIController.Instance.UIFsm.ActiveStateName == "Option") {
			return;
		}

		// A locked function shows a popup whose text is localized from the button name plus
		// "_NOT_READY", and no navigation happens.
		string key = Util.GetName((MenuShortcut.MenuBtnIdx)btnIdx);
		if (! GameDataManager.SystemSettingManager.CheckFunctionUnlock(key)){
			PopupController.AddMessagePopup(" ",TwitchyDynamicLocalizer.Get(key + "_NOT_READY"));
			return;
		}
		
		// Clicks are ignored while any view is animating, so a new transition cannot start
		// mid-animation; highlight, sound and navigation follow only after every check has passed.
		if (MainUIController.Instance.AnyViewPlayingAnimation()) {
			TwitchyDebug.Log("View In Canvas is playing animation!");
			return ;	
		}
		
		menuView.HighLightButton(btnIdx);
		AudioManager.PlaySFX(AudioManager.SFXEnum.GeneralBtnClick);
		GoToShortcutDestination((MenuShortcut.MenuBtnIdx) btnIdx);
	}
		

	protected void handleOnClickPlayerInfoBtn(int _btnIdx) {
		// Every info-bar click clears the shortcut highlight first, even when it then goes
		// nowhere.
		menuView.UnHighLightButton();
		
		// Avatar opens AVATAR_SELECT only if the avatar panel is not already present and "AVATAR"
		// is unlocked. Energy goes to the shop through GoToShortcut unless the shop panel already
		// exists.
		if (_btnIdx == (int)PlayerInfoBar.UIIdx.Avt && MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.AvatarSelect)==null) {
			if (GameDataManager.SystemSettingManager.CheckFunctionUnlock("AVATAR"))
            	MainUIController.Instance.MoveToAction("AVATAR_SELECT");
		}
		else if (_btnIdx == (int)PlayerInfoBar.UIIdx.Energy && MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Shop) == null) {
			GoToShortcut(MenuShortcut.MenuBtnIdx.SHOP);
		}
		
	}

	public static void SetMenuShortcut(MenuShortcut _menuShortcut) {
		instance.menuView = _menuShortcut;
		// The callback is assigned, not added, so this manager's handler replaces any earlier one.
		instance.menuView.OnClickPanelButton = instance.handleOnClickShortcutButton;
	}
	
	public static void SetPlayerInfo(PlayerInfoBar _playerInfoPanel) {
		instance.playerInfoPanel = _playerInfoPanel;
		instance.playerInfoPanel.OnClickPanelButton = instance.handleOnClickPlayerInfoBtn;
	}
	
	
	protected void Awake() {
		EstablishTwitchySingleton(this);
	}

	/// <summary>
	/// Only the info bar's GameObject is destroyed together with the manager; the shortcut menu is
	/// left alone.
	/// </summary>
	void OnDestroy() {
		if (playerInfoPanel != null) {
			Destroy(playerInfoPanel.gameObject);
		}
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)){
			MainUIController.Instance.HandleOnClickBackButton();
		}
	}

	private bool showDailyBonus = false;

	public static void AtMainPage() {
		instance.currentMenuBtnIdxSelected = MenuShortcut.MenuBtnIdx.NONE;
		instance.menuView.UnHighLightButton();
	}

	/// <summary>
	/// When the daily bonus data has no items, callback runs at once. Otherwise, after delayTime,
	/// the panel opens unless it is already showing, in which case callback runs without opening
	/// another.
	/// </summary>
	public static void ShowDailyBonus(float delayTime, Action callback) {
		var data = GameDataManager.PlayerDataManager.DailyBonusData;
		var items = (List<object>)data["items"];

	    if (items.Count > 0) {
			LeanTween.delayedCall(delayTime, obj=>{
				if (! instance.showDailyBonus) {
					ShowDailyBonus(data, callback);
				} else {
					callback();
				}
			});
		}
        else {
            callback();
        }
	}

	/// <summary>
	/// The flag is set before the panel opens. backAction, attached to both the dim background and
	/// the panel's back button, clears the flag and leaves the DailyBonus page.
	/// </summary>
	public static void ShowDailyBonus(Dictionary<string,object> data, Action callback) {
		instance.showDailyBonus = true;
		Action backAction = () => {
			instance.showDailyBonus = false;
			MainUIController.ChangePanelSubmission.NewLeavePanelSubmission(MainUIController.PageEnum.DailyBonus, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle, null);
		};
		
		MainUIController.ChangePanelSubmission.NewEnterPanelSubmission(MainUIController.PageEnum.DailyBonus, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle, null, null);

		var dailyBonusPanel = ((DailyBonusPanel)MainUIController.Instance.GetPanelView (MainUIController.PanelViewID.DailyBonus));
		dailyBonusPanel.SetStartingData(data);
		
		var dimBackground = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);
		dimBackground.OnClickDimBackground += backAction;
		dailyBonusPanel.OnClickBackButton += backAction;

	    // callback runs directly when no item was received, and through GotDailyBonusItems when
	    // one was.
	    dailyBonusPanel.OnGotItem = (hasItem) => {
            if (hasItem) {
                GameDataManager.PlayerDataManager.GotDailyBonusItems(callback);
            }
            else {
                callback();
            }
        };
        
	}

}
