/*
 * Base for the PvP actions that share one group. Static fields hold the 3D world, label panel,
 * ticket and stage data, and selection indices, so they carry over as the machine moves between
 * these actions. groupFirstPageEntering builds the world and loads the data only when the previous
 * state was not in the group. OnExit ends the world and destroys the group page only when the
 * executed event leaves the group. changeOpponentCar uses a request counter so only the latest
 * opponent car load plays its animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy.UI;

[ActionCategory("GameUI")]
public class PvpGroupAction : TwitchyGroupedAction
{
    [UIHint(UIHint.Variable)]
    public FsmString selectedCarID;
    [UIHint(UIHint.Variable)]
    public FsmString opponentIDSelected;
    [UIHint(UIHint.Variable)]
    public FsmBool opponentIsNpc;
    [UIHint(UIHint.Variable)]
    public FsmString stageIDSelected;
    [UIHint(UIHint.Variable)]
    public FsmString pvpEventId;
    [UIHint(UIHint.Variable)]
    public FsmInt raceGroup;
    /// <summary>
    /// Animation state index each action requests on the cars and label panel when it enters.
    /// </summary>
    [UIHint(UIHint.Variable)]
    public int enterAnimIdx;

    protected static Dictionary<string, object> pvpData;
    protected static Dictionary<string, object> pvpRaceData;

    protected static PvpGroupLabelPanel pvpGroupLabelPanel;
    protected static PvpWorld pvpWorld;

    /// <summary>
    /// Slot of the chosen opponent, slot whose info is shown, and slot whose car is currently
    /// loaded, in that order.
    /// </summary>
    protected static int opponenetSelectedIdx;
    protected static int opponenetInfoSelectedIdx;
    protected static int opponentSelectedIdxCarShown;
	protected static int currentEnterAnimIdx;
	/// <summary>
	/// Incremented by each changeOpponentCar call. A load applies its animation only if its number
	/// is still the latest.
	/// </summary>
	private static int opponentCarRequestNo;

    protected static Dictionary<string, Dictionary<string, string>> carsDatas = null;

    /// <summary>
    /// Resets both cars to state 0 and loads the player's car, which plays the enter animation once
    /// ready. A timer of -1 and a round of -1 of 0 mark that there is no active ticket.
    /// </summary>
    protected virtual void SetNoTicketRecord()
    {
        pvpWorld.Cars[0].Anims[0].CurrentStateIndex = 0;
        pvpWorld.Cars[1].Anims[0].CurrentStateIndex = 0;

        CarManager.SetupPlayerCar(pvpWorld.Cars[0].car, selectedCarID.Value,
        (string carName) =>
        {
            pvpGroupLabelPanel.LeftName.text = carName;
            pvpWorld.Cars[0].Anims[0].RequestedStateIndex = enterAnimIdx;
        });

        pvpGroupLabelPanel.SetPvpExpiredTimer(-1);
        pvpGroupLabelPanel.SetRoundNo(-1, 0);
    }

    /// <summary>
    /// Stops the opponent car's animations and waits for it to reach state 0 before reading slot
    /// _idx. It sets opponentIsNpc and loads the race car. For example, if slot 1 and then slot 2
    /// are requested quickly, the requests get numbers n and n+1. When slot 1's car finishes
    /// loading it sees n != n+1, so it neither plays the animation nor calls _callback.
    /// </summary>
    protected void changeOpponentCar(int _idx, Action _callback = null)
    {
        pvpWorld.Cars[1].Anims[0].AcceptStopAllAnimation();
		currentEnterAnimIdx = enterAnimIdx;
		int requestNo = ++opponentCarRequestNo;
        pvpWorld.Cars[1].Anims[0].AcceptSetRequestedStateIndex(0, () =>
        {
            var data = (Dictionary<string, object>)((List<object>)pvpData["opponents"])[_idx];
            string opponentID = (string)data["id"];
            opponentIsNpc.Value = data.ContainsKey("isNpc") && Convert.ToBoolean(data["isNpc"]);

            opponentSelectedIdxCarShown = _idx;

            RaceCarData raceCarData = null;

            raceCarData = GameDataManager.PvpDataManager.GetRaceCarData(opponentID);
            pvpGroupLabelPanel.RightName.text = raceCarData.Name;
            CarManager.SetupRaceCar(pvpWorld.Cars[1].car, raceCarData,
                (string carName) =>
                {
					// currentEnterAnimIdx is shared, so a load started by an action with a
					// different enterAnimIdx is also ignored here.
					if(currentEnterAnimIdx == enterAnimIdx && requestNo == opponentCarRequestNo)
					{
	                    pvpWorld.Cars[1].Anims[0].RequestedStateIndex = enterAnimIdx;
	                    if (_callback != null) _callback();
					}
                });
        });
    }
    protected override void groupFirstPageEntering()
    {
		
		if(checkLastStateActionIsGroup())
		{
			
		}
		else
		{
            pvpWorld = CarRoomController.CreatePvpWorld();
            pvpWorld.Cars[0].Anims[0].CurrentStateIndex = 0;
            pvpWorld.Cars[1].Anims[0].CurrentStateIndex = 0;
			
            addGroupPage(MainUIController.PageEnum.PvpActionGroup, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
            pvpGroupLabelPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpGroupLabel) as PvpGroupLabelPanel;
            pvpGroupLabelPanel.PlayAnimation(0, true);


            pvpData = GameDataManager.PvpDataManager.LastTicketRecord;
            stageIDSelected.Value = GameDataManager.PvpDataManager.GetCurrentPvpStageId();
            pvpRaceData = GameDataManager.PvpDataManager.GetPvpStage(stageIDSelected.Value);
		}
		
        base.groupFirstPageEntering();
    }

    /// <summary>
    /// Remaining seconds = startTime + TicketTime - UtcNow. For example, with TicketTime 3600 and a
    /// start 600 seconds ago, that gives 3000. Round = TicketRound - racesLeft + 1, so with 5
    /// rounds, racesLeft 5 shows round 1 and racesLeft 1 shows round 5.
    /// </summary>
    protected void ReloadExpiredTimerAndRound()
    {
        if (pvpData != null)
        {
            DateTime raceStartTime = Convert.ToDateTime((string)pvpData["startTime"]);
            TimeSpan subTime = raceStartTime.AddSeconds(GameDataManager.PvpDataManager.TicketTime) - DateTime.UtcNow;
            if (pvpGroupLabelPanel == null)
            {
                pvpGroupLabelPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpGroupLabel) as PvpGroupLabelPanel;
            }
            pvpGroupLabelPanel.SetPvpExpiredTimer((int)subTime.TotalSeconds);
            pvpGroupLabelPanel.SetRoundNo(GameDataManager.PvpDataManager.TicketRound - Convert.ToInt32(pvpData["racesLeft"]) + 1, GameDataManager.PvpDataManager.TicketRound);
        }
        else
        {
            pvpGroupLabelPanel.SetPvpExpiredTimer(-1f);
            pvpGroupLabelPanel.SetRoundNo(-1, 0);
        }
    }

    protected override void groupLeaving()
    {
        pvpWorld.Cars[0].Anims[0].RequestedStateIndex = 0;
        pvpWorld.Cars[1].Anims[0].RequestedStateIndex = 0;
		// When moving on to PvpConfirm, the label is left as it is, because that action plays its
		// own enter animation on it.
		if(MainUIController.Instance.UIFsm.Fsm.ActiveStateName != "PvpConfirm")
		{
	        pvpGroupLabelPanel.PlayAnimation(0, false);
		}
        base.groupLeaving();
    }

    /// <summary>
    /// Caches the player's car list in the shared static before the base group setup.
    /// </summary>
    protected override void groupSet()
    {
        Dictionary<string, Dictionary<string, string>> _carsDatas = GameDataManager.PlayerDataManager.GetCarList();
        carsDatas = _carsDatas;
        base.groupSet();
    }

    public override void OnExit()
    {
		if(checkExecutedEventIsGroupInternal())
		{
			
		}
		else
		{
            pvpWorld.EndWorld();
            MainUIController.Instance.DestoryPage(MainUIController.PageEnum.PvpActionGroup);
		}
        base.OnExit();
    }
}
