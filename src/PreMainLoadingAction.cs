/*
 * Runs a fixed chain of loading steps before the main menu opens, driven by the step index passed
 * to pageLoading. Step 0 copies the player's basic data into the FSM variables. Steps 1 and 2 read
 * those variables to place the player's car and to build the info bar and shortcut menu. Steps 3
 * to 5 fetch events, the daily bonus and mail. Each step starts the next one only from its own
 * completion callback, so steps never overlap. firstPageEntering prepares the car room and loading
 * panel, then starts the chain with a finish action and a progress reporter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.UI;

[ActionCategory("GameUI")]
public class PreMainLoadingAction : TwitchyAction
{
    /// <summary>
    /// Shared with the FSM: step 0 writes the player fields, and step 2 reads them back to fill the
    /// UI.
    /// </summary>
    [UIHint(UIHint.Variable)]
    public FsmString selectedCarID;
    [UIHint(UIHint.Variable)]
    public FsmString editCarID;
    [UIHint(UIHint.Variable)]
    public FsmString playerName;
	[UIHint(UIHint.Variable)]
    public FsmString avatarId;
	[UIHint(UIHint.Variable)]
    public FsmInt playerCoins;
    [UIHint(UIHint.Variable)]
    public FsmInt playerGems;
    [UIHint(UIHint.Variable)]
    public FsmInt playerExp;
	[UIHint(UIHint.Variable)]
    public FsmBool playerIsTutorialDone;

    /// <summary>
    /// Set in firstPageEntering before loading starts; the progress callback writes to it.
    /// </summary>
    protected LoadingPanelView loadingPanel;

    /// <summary>
    /// Puts the player's car into the car-room model, hides it, then calls the callback. If no main
    /// car is set, it uses the first key the car list enumerates. With an empty list, the id stays
    /// empty and the FSM variables are left unchanged.
    /// </summary>
    protected void LoadModelCar(Action _loadCompleteCallback)
    {
        if (string.IsNullOrEmpty(GameDataManager.PlayerDataManager.MainCarId))
        {
            Dictionary<string, Dictionary<string, string>> carDatas = GameDataManager.PlayerDataManager.GetCarList();
            string selectedCarID = string.Empty;
            foreach(KeyValuePair<string, Dictionary<string, string>> pair in carDatas)
            {
                selectedCarID = pair.Key;
                this.selectedCarID.Value = selectedCarID;
				this.editCarID.Value = selectedCarID;
                break;
            }
            CarManager.SetupPlayerCar(CarRoomController.Instance.CustomModelCar, selectedCarID,
            (string carName) => {
                CarRoomController.Instance.HideCar();
                _loadCompleteCallback();
            });
        }
        else
        {
            CarManager.SetupPlayerCar(CarRoomController.Instance.CustomModelCar, GameDataManager.PlayerDataManager.MainCarId,
            (string carName) => {
                CarRoomController.Instance.HideCar();
                _loadCompleteCallback();
            });
        }
    }
	
	/// <summary>
	/// The avatar icon load result is ignored. If logged in to Facebook, the profile picture
	/// replaces the avatar whenever it arrives, possibly after _loadCompleteCallback has run.
	/// </summary>
	protected void LoadPlayerData (Action _loadCompleteCallback)
	{
		ResourcesManager.LoadAvatarIcon((bool success)=>{
			ResourcesManager.GetIcon(avatarId.Value, (Sprite _avatarIcon)=>{
				PlayerInfoBar playerInfo = MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.PlayerInfo) as PlayerInfoBar;
				MenuShortcut menu = MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.ShortcutMenu) as MenuShortcut;
				
				MenuPairManager.SetPlayerInfo(playerInfo);
				MainUIController.Instance.SetMenuShortcut(menu);
				playerInfo.PlayAnimation(0, true);
				menu.PlayAnimation (0, true);
				
				playerInfo.UpdatePlayerName(playerName.Value);
				playerInfo.UpdateAvatarIcon(_avatarIcon);
				if(FacebookManager.IsLoggedIn)
				{
					FacebookManager.GetPlayerProfilePicture((Sprite sp)=>{
						MenuPairManager.PlayerInfo.UpdateAvatarIcon(sp);
					});
				}
				playerInfo.UpdataPlayerCurrency(playerCoins.Value, playerGems.Value);

                int playerLevel = 0;
                int currentLevelExp = 0;
                int nextLevelExp = 0;
                // Splits total experience into a level plus progress within it. The bar shows
                // currentLevelExp out of nextLevelExp.
                GameDataManager.PlayerDataManager.ExpToLevelData(playerExp.Value, out playerLevel, out currentLevelExp, out nextLevelExp);

                playerInfo.UpdataPlayerExp(playerLevel, currentLevelExp, nextLevelExp);

				_loadCompleteCallback();
			});
		});
	}
	
	/// <summary>
	/// Each case reports progress and then calls itself with the next index: 0.25, 0.5 and 0.75
	/// after steps 0 to 2, then 1.0 after each of steps 3 to 5. Any index above 5 ends the chain by
	/// calling _callback.
	/// </summary>
	protected override void pageLoading (int _loadItemIdx, Action _callback, Action<float> _completionRatioCallback)
	{	
		switch (_loadItemIdx)
		{
		case 0:
			var playerData = GameDataManager.PlayerDataManager.BasicData;
			// The string casts and the bool unboxing throw if a value has another type.
			// Convert.ToInt32 accepts any convertible numeric or string value and turns null into
			// 0.
			this.playerName.Value = (string)playerData["name"];
			this.avatarId.Value = (string)playerData["avatarId"];
			this.playerCoins.Value = Convert.ToInt32 (playerData["coins"]);
			this.playerGems.Value = Convert.ToInt32 (playerData["gems"]);
			this.playerExp.Value = Convert.ToInt32 (playerData["exp"]);
			this.playerIsTutorialDone.Value = (bool)playerData["tutorialDone"];
			
			if(_completionRatioCallback != null) _completionRatioCallback (0.25f);
			pageLoading(1, _callback, _completionRatioCallback);
			break;
		case 1:
            LoadModelCar(()=>{
				if(_completionRatioCallback != null) _completionRatioCallback (0.5f);
				pageLoading(2, _callback, _completionRatioCallback);
			});
			break;
		case 2:
			LoadPlayerData(()=>{
				if(_completionRatioCallback != null) _completionRatioCallback (0.75f);
				pageLoading(3, _callback, _completionRatioCallback);
			});
			break;
        case 3:
            // Both success flags are ignored, so a failed event load does not stop the chain.
            EventAPIHandler.LoadAllEvents((bool _success) =>
            {
                EventAPIHandler.LoadCurrentEventsProgress((_isSuccess) =>
                {
                    if (_completionRatioCallback != null) _completionRatioCallback(1.0f);
                    pageLoading(4, _callback, _completionRatioCallback);
                });
            });
            break;
		case 4:
			PlayerAPIHandler.GetDailyBonusData((bool _haveBonus)=>{
				// Without a bonus, the chain skips GetDailyBonusItem but goes to step 5 just the
				// same.
				if(_haveBonus)
				{
					PlayerAPIHandler.GetDailyBonusItem((bool _getSuccess)=>{
						if(_completionRatioCallback != null) _completionRatioCallback (1.0f);
						pageLoading (5, _callback, _completionRatioCallback);
					});
				}
				else
				{
					if(_completionRatioCallback != null) _completionRatioCallback (1.0f);
					pageLoading (5, _callback, _completionRatioCallback);
				}
			});
			break;
		case 5:
			PlayerAPIHandler.GetMailMessages((bool _success)=>{
				// As with the steps above, the chain goes on whether or not the mail loaded; a
				// failed load has already offered its retry.
				if(_completionRatioCallback != null) _completionRatioCallback (1.0f);
				pageLoading (6, _callback, _completionRatioCallback);
			});
			break;
		default:
			if(_callback != null) _callback();
			break;
		}
	}
	
	protected override void firstPageEntering ()
	{
        // The car room is created and hidden before loading, because step 1 sets up CustomModelCar
        // inside it.
        CarRoomController.Instance.CreateModelCarRoom();
        CarRoomController.Instance.HideCar();
		loadingPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Loading) as LoadingPanelView;
		pageLoading(()=>{
			Finish();
		}, (float _completionRatio)=>{
			loadingPanel.SetLoadingPercentage(_completionRatio);
		});
		base.firstPageEntering();
	}

}
