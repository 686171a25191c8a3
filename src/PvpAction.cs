/*
 * Drives the PvP selection page within the shared PvpGroupAction group. moveToPvpPanel, which runs
 * after base entry, wires the PvP panel. It either shows the no-ticket state or fills the opponent
 * slots from the shared static pvpData. Using a ticket registers a ranked race and then reloads
 * pvpData and the stage before rebinding the panel. A reward popup page shows the player's badge
 * and can load a leaderboard tab. Handlers are attached to the static group label panel with -=
 * before += so repeated binding keeps one subscription, and OnExit detaches them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.UI;

[ActionCategory("GameUI")]
public class PvpAction : PvpGroupAction
{
    [UIHint(UIHint.FsmEvent)]
    public FsmEvent changeCarEvent;
    /// <summary>
    /// Reset to 0 whenever the panel opens and read per index to set each of the three powerup
    /// buttons.
    /// </summary>
    [UIHint(UIHint.Variable)]
    public FsmInt powerupsUsed;

    protected PvpPanel pvpPanel;
    protected PvpRewardPopPanel pvpRewardPopPanel;

    /// <summary>
    /// Runs as the callback of the Loader page added in handleOnClickUseTicketBtn. On success it
    /// removes the loader, reloads the ticket record and stage into the shared statics, rebinds the
    /// opponents and restarts the timer. On failure it goes back a page.
    /// </summary>
    private void UseTicket()
    {
        RaceAPIHandler.RegisterRankedRace(pvpEventId.Value, (bool b)=>
            {
                if (b)
                {
                    removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                    pvpData = GameDataManager.PvpDataManager.LastTicketRecord;
                    stageIDSelected.Value = GameDataManager.PvpDataManager.GetCurrentPvpStageId();
                    pvpRaceData = GameDataManager.PvpDataManager.GetPvpStage(stageIDSelected.Value);
                    UpdatePvpData();
                    pvpGroupLabelPanel.onExpiredTimer -= SetNoTicketRecord;
                    pvpGroupLabelPanel.onExpiredTimer += SetNoTicketRecord;
                    ReloadExpiredTimerAndRound();
                }
                else
                {
                    pageBacked();
                }
            });
    }

    /// <summary>
    /// Puts the panel into ticket mode: the ready button reads the use-ticket text, opponents are
    /// disabled, and panel clicks go to handleOnClickUseTicketBtn. The base then resets the cars
    /// and clears the timer and round.
    /// </summary>
    protected override void SetNoTicketRecord()
    {
        pvpPanel.ReadyButtonLable.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get("USE_TICKET");
        pvpPanel.DisableOpponents();
        pvpPanel.OnClickPanelButton = handleOnClickUseTicketBtn;

        base.SetNoTicketRecord();
    }

    /// <summary>
    /// Fills each opponent slot i from pvpData's opponents list. An entry counts as an NPC only if
    /// it has an isNpc key that converts to true. NPCs are looked up in stage data and players in
    /// PvP data. It then points panel clicks at the ready and opponent handlers.
    /// </summary>
    private void UpdatePvpData()
    {
        List<object> opponentLists = (List<object>)pvpData["opponents"];
        for (int i = 0; i < opponentLists.Count; i++)
        {
            var tempData = (Dictionary<string, object>)opponentLists[i];
            string opponentID = (string)tempData["id"];
            bool opponentIsNpc = tempData.ContainsKey("isNpc") && Convert.ToBoolean(tempData["isNpc"]);
            if (opponentIsNpc)
            {
                var npcData = GameDataManager.StageDataManager.GetEnemy(opponentID);
                pvpPanel.SetOpponentInfo(i, npcData);
            }
            else
            {
                var otherPlayerData = GameDataManager.PvpDataManager.GetOpponent(opponentID);
                pvpPanel.SetOpponentInfo(i, otherPlayerData);
            }
        }

        pvpPanel.ReadyButtonLable.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get("READY_PVC");
        pvpPanel.OnOpponentSelected = handleOnOpponentSelected;
        pvpPanel.OnOpponentInfoBtnClicked = handleOnOpponentInfoBtnClicked;
        pvpPanel.OnClickPanelButton = handleOnClickPvpPanelBtn;

        pvpGroupLabelPanel.OnClickCarBtns -= handleOnClickCarBtns;
        pvpGroupLabelPanel.OnClickCarBtns += handleOnClickCarBtns;
		
		// When the previous state was another action in this group, the cars are already loaded.
		// Only the enter animation is replayed, and the opponent car is reloaded only if the one
		// shown is not the selected one. On a fresh entry both cars are reset and the player car
		// is loaded.
		if(checkLastStateActionIsGroup())
		{
			pvpWorld.Cars[0].Anims[0].RequestedStateIndex = enterAnimIdx;
			if(opponentSelectedIdxCarShown == opponenetSelectedIdx)
			{
				pvpWorld.Cars[1].Anims[0].RequestedStateIndex = enterAnimIdx;
			}
			else
			{
				changeOpponentCar(opponenetSelectedIdx);
			}
		}
		else
		{
	        pvpWorld.Cars[0].Anims[0].CurrentStateIndex = 0;
	        pvpWorld.Cars[1].Anims[0].CurrentStateIndex = 0;
	        CarManager.SetupPlayerCar(pvpWorld.Cars[0].car, selectedCarID.Value,
	        (string carName) =>
	        {
	            pvpGroupLabelPanel.LeftName.text = carName;
	            pvpWorld.Cars[0].Anims[0].RequestedStateIndex = enterAnimIdx;
	        });
	        int lastSelectedIdx = opponenetSelectedIdx;
	        // The reset to -1 defeats the same-index early return in handleOnOpponentSelected. For
	        // example, with a last index of 2, the handler sees -1 != 2, stores 2 and loads that
	        // opponent's car.
	        opponenetSelectedIdx = -1;
	        handleOnOpponentSelected(lastSelectedIdx);
		}
        pvpGroupLabelPanel.PlayAnimation(enterAnimIdx, false);

        pvpPanel.SetStartingOpponent(opponenetSelectedIdx);
    }

    /// <summary>
    /// The back handler is declared before it is assigned so the lambda can unsubscribe itself.
    /// When it runs from either the back button or the dim background, it detaches all four
    /// handlers and removes the popup page. The page callback computes the badge from the record's
    /// rankingPts, rank and total and binds the panel.
    /// </summary>
    protected void popPvpRewardPopPanelPanel()
    {
        Action PvpRewardPopPanelPageBack = null;
        PvpRewardPopPanelPageBack = () =>
        {
            pvpRewardPopPanel.OnSwitchTab -= PvpRewardPopPanelSwitchTab;
            pvpRewardPopPanel.OnClickLeaderboardButton -= HandelOnClickLeaderboardButton;
            pvpRewardPopPanel.OnClickBackButton -= PvpRewardPopPanelPageBack;
            PopPanelDimBackgroundPanel dimPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground) as PopPanelDimBackgroundPanel;
            dimPanel.OnClickDimBackground -= PvpRewardPopPanelPageBack;
            removePage(MainUIController.PageEnum.PvpRewardPopPanel, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
        };

        addPage(MainUIController.PageEnum.PvpRewardPopPanel, () =>
        {
            Dictionary<string, object> playerPvpData = GameDataManager.PvpDataManager.PlayerRaceRecord;

            int highestRank = Convert.ToInt32(playerPvpData["rank"]);
            int total = Convert.ToInt32(playerPvpData["total"]);
            int highestScore = Convert.ToInt32(playerPvpData["rankingPts"]);
            PvpDataManager.Badge badge = GameDataManager.PvpDataManager.GetBadgeIdx(highestScore, highestRank, total);
			
            pvpRewardPopPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpRewardPopPanel) as PvpRewardPopPanel;
            pvpRewardPopPanel.SetRewardData(badge, GameDataManager.PvpDataManager.PvpRewards);		
			
			pvpRewardPopPanel.OnSwitchTab -= PvpRewardPopPanelSwitchTab;
			pvpRewardPopPanel.OnSwitchTab += PvpRewardPopPanelSwitchTab;
            pvpRewardPopPanel.OnClickLeaderboardButton -= HandelOnClickLeaderboardButton;
            pvpRewardPopPanel.OnClickLeaderboardButton += HandelOnClickLeaderboardButton;
            pvpRewardPopPanel.OnClickBackButton += PvpRewardPopPanelPageBack;

            PopPanelDimBackgroundPanel bgPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground) as PopPanelDimBackgroundPanel;
            bgPanel.OnClickDimBackground += PvpRewardPopPanelPageBack;
        },
		null,
		MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
    }

    /// <summary>
    /// The index argument is ignored. Only a not-ready message is shown.
    /// </summary>
    private void HandelOnClickLeaderboardButton(int obj)
    {
        PopupController.AddMessagePopup(string.Empty, Twitchy.Localization.TwitchyDynamicLocalizer.Get("FUNCTION_NOT_READY"));
    }

    /// <summary>
    /// Only tab 1 does anything. It shows the Loader page while the leaderboard is fetched and
    /// removes it whether or not the fetch succeeds. The panel is filled only on success.
    /// </summary>
    void PvpRewardPopPanelSwitchTab(int tabIdx)
    {
        if (tabIdx == 0)
        {
           
        }
        else if (tabIdx == 1)
        {
            addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            GameDataManager.PvpDataManager.GetLeaderboard((bool _success, List<object> _data) =>
            {
                removePage(MainUIController.PageEnum.Loader, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                if (_success)
                {
                    pvpRewardPopPanel.SetLeaderboard(_data, GameDataManager.PvpDataManager.PlayerRaceRecord, GameDataManager.PlayerDataManager.BasicData);
                }
                else
                {

                }
            });
        }
        else if (tabIdx == 2)
        {

        }
    }

    /// <summary>
    /// Marks the race group as PvP, both as the value 2 in raceGroup and on MainUIController. It
    /// then wires the panel's back and powerup buttons and picks the no-ticket or opponent layout
    /// based on HasTicketRecord.
    /// </summary>
    protected void moveToPvpPanel()
    {
        raceGroup.Value = 2;
        MainUIController.Instance.CurrentDisplayedRaceGroup = RaceGroupEnum.Pvp;

        pvpPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Pvp) as PvpPanel;
        pvpPanel.OnClickBackButton = pageBacked;

        pvpPanel.TargetPowerupButtons.onSubBtnClicked = handleOnClickPowerupBtn;
        powerupsUsed.Value = 0;
        pvpPanel.setPowerupActive(0, Util.GetBool(powerupsUsed.Value, 0));
        pvpPanel.setPowerupActive(1, Util.GetBool(powerupsUsed.Value, 1));
        pvpPanel.setPowerupActive(2, Util.GetBool(powerupsUsed.Value, 2));

        pvpPanel.SetPlayerInfo(GameDataManager.PvpDataManager.PlayerRaceRecord);
        if (GameDataManager.PvpDataManager.HasTicketRecord == false)
        {
            SetNoTicketRecord();
        }
        else
        {
            UpdatePvpData();
            pvpGroupLabelPanel.onExpiredTimer += SetNoTicketRecord;
        }
        // Runs for both layouts. With no ticket data (pvpData null) it shows timer -1 and round
        // -1.
        ReloadExpiredTimerAndRound();
       
    }

    /// <summary>
    /// The base entry runs first. moveToPvpPanel uses pvpWorld, pvpGroupLabelPanel and pvpData,
    /// which the group entry in PvpGroupAction sets up.
    /// </summary>
    protected override void firstPageEntering()
    {
        base.firstPageEntering();
        checkgateIsGroupSet(moveToPvpPanel);
    }

    /// <summary>
    /// Both cars and the label panel are returned to animation state 0 before the base navigates
    /// back.
    /// </summary>
    protected override void pageBacked()
    {
        pvpWorld.Cars[0].Anims[0].RequestedStateIndex = 0;
        pvpWorld.Cars[1].Anims[0].RequestedStateIndex = 0;
        pvpGroupLabelPanel.PlayAnimation(0, false);
        base.pageBacked();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        LightingController.SetPvcPreview();
    }

    /// <summary>
    /// The label panel is static and outlives this action, so these handlers are removed on exit so
    /// it no longer calls into this instance.
    /// </summary>
    public override void OnExit()
    {
        pvpGroupLabelPanel.OnClickCarBtns -= handleOnClickCarBtns;
        pvpGroupLabelPanel.onExpiredTimer -= SetNoTicketRecord;
        base.OnExit();
    }

    #region panel button event

    /// <summary>
    /// Index 0 spends a ticket. It needs at least 1 PVCTicket stamina, and below that the store's
    /// stamina popup is shown instead. Otherwise a Loader page is added with UseTicket as its
    /// callback. Index 1 opens the reward popup.
    /// </summary>
    void handleOnClickUseTicketBtn(int _idx)
    {
        if (_idx == 0)
        {
            if (GameDataManager.PlayerDataManager.GetStamina(StaminaType.PVCTicket) < 1)
            {
                GameDataManager.StoreDataManager.ShowNotStaminaPopup();
            }
            else
            {
                addPage(MainUIController.PageEnum.Loader, UseTicket, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
            }
        }
        else if (_idx == 1)
        {
            popPvpRewardPopPanelPanel();
        }
    }

    protected void handleOnClickPowerupBtn(int _idx)
    {
		PopupPanel _panel = PopupController.AddMessagePopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("FUNCTION_NOT_READY"));
    }

    /// <summary>
    /// Reselecting the current slot does nothing. Otherwise the slot index is stored in the shared
    /// static, the opponent id is copied into opponentIDSelected, and that opponent's car is
    /// loaded.
    /// </summary>
    protected void handleOnOpponentSelected(int _idx)
    {
        if (opponenetSelectedIdx == _idx)
        {
            return;
        }
        opponenetSelectedIdx = _idx;

        string carType = string.Empty;
        opponentIDSelected.Value = (string)((Dictionary<string, object>)((List<object>)pvpData["opponents"])[opponenetSelectedIdx])["id"];

        changeOpponentCar(_idx);
    }

    /// <summary>
    /// The clicked slot is stored in the shared static read by PvpInfoAction before switching to
    /// group action 1.
    /// </summary>
    protected void handleOnOpponentInfoBtnClicked(int _idx)
    {
        opponenetInfoSelectedIdx = _idx;
        changeGroupAction(1);
    }

    protected void handleOnClickPvpPanelBtn(int _idx)
    {
        if (_idx == 0)
        {
            changeGroupAction(0);
        }
        else if (_idx == 1)
        {
            popPvpRewardPopPanelPanel();
        }
    }

    /// <summary>
    /// Button 0 leaves for car selection through changeCarEvent. Button 1 opens the info action for
    /// the opponent currently selected.
    /// </summary>
    protected void handleOnClickCarBtns(int _idx)
    {
		if(_idx == 0)
		{
			changeAction(changeCarEvent);
		}
		else if(_idx == 1)
		{
	        opponenetInfoSelectedIdx = opponenetSelectedIdx;
	        changeGroupAction(1);
		}
    }
    #endregion

}
