/*
 * Runs the race UI state. On first entry it subscribes to race end and exit, hides the race status
 * panel, and hands it to RaceManager, which starts the countdown when ready. When a race ends, the
 * loader is shown and the result is sent to the server according to the race mode. A successful
 * reply shows the result box; a failed one exits the race as a loss. The loader is removed after
 * the reply. OnExit undoes the subscriptions, switches audio to the UI camera and destroys the
 * status panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitchy.Localization;
using Twitchy;
using Twitchy.Iterators;
using HutongGames.PlayMaker;
using Holoville.HOTween;

[ActionCategory("GameUI")]
public class InGameAction:RaceGroupAction{
	[UIHint(UIHint.Variable)]public FsmBool winRace; 
	[UIHint(UIHint.Variable)]public FsmString raceID;
	[UIHint(UIHint.Variable)]public FsmString pvpEventId;
	[UIHint(UIHint.Variable)]public FsmInt stageIdxSelected;
	[UIHint(UIHint.Variable)]public FsmString actEventIDSelected;
	[UIHint(UIHint.Variable)]public FsmString selectedCarID;
	
	protected RaceStatusPanelView raceStatusPanel;
	private PopupPanel pausePopup;

	/// <summary>
	/// Advances stageIdxSelected within the selected act, or sets it to -1 after the last stage or
	/// when the act is missing. With STAGE_COUNT 5, index 3 becomes 4 and index 4 becomes -1.
	/// </summary>
	private void FindNextStageIdx(){
		var storyUIData = GameDataManager.StageDataManager.GetStoryUIData();
		if(storyUIData.ContainsKey(actEventIDSelected.Value)){
			var stages = (List<object>)((Dictionary<string,object>)storyUIData[actEventIDSelected.Value])["STAGES"];
			var stageCount = System.Convert.ToInt32(((Dictionary<string,object>)storyUIData[actEventIDSelected.Value])["STAGE_COUNT"]);
			if(stageIdxSelected.Value + 1 < stageCount){
				stageIdxSelected.Value++;
			}else{
				stageIdxSelected.Value = -1;
			}
		}else{
			stageIdxSelected.Value = -1;
		}
	}

	/// <summary>
	/// Works as a toggle. Pausing opens a leave-race confirmation and keeps it in pausePopup so the
	/// next toggle can delete it. Answering Yes records a loss and exits; any other answer resumes
	/// the race.
	/// </summary>
	protected void atRacePaused(){
		if(RaceManager.Instance.Pause){
			RaceManager.PauseRace(false);
			PopupController.DeletePopup(pausePopup);
		}else{
			RaceManager.PauseRace(true);
			pausePopup = PopupController.AddConfirmPopup(string.Empty,TwitchyDynamicLocalizer.Get("LEAVE_RACE"),TwitchyDynamicLocalizer.Get("YES"),TwitchyDynamicLocalizer.Get("NO"));
			pausePopup.onResponded = (PopupPanel.ResponseEnum _response)=>{
				if(_response == PopupPanel.ResponseEnum.Yes){
					winRace.Value = false;
					RaceManager.Instance.StaticExitRace(true);
				}else{
					RaceManager.PauseRace(false);
				}
			};
		}
	}

	protected override void firstPageEntering (){
		RaceManager.Instance.onEndRace += HandleRaceManagerOnEndRace;
		RaceManager.Instance.onExitRace += HandleRaceManagerOnExitRace;
		raceStatusPanel = (RaceStatusPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.RaceStatus);
		raceStatusPanel.OnPaused = atRacePaused;
		raceStatusPanel.gameObject.SetActive(false);
		RaceManager.Instance.SetupView(
			raceStatusPanel,
			()=>{
				RaceManager.Instance.ReadyToCountDown();
			}
		);
		LightingController.SetRace();
		FlurryTopManager.LogEnterRace(
			GameDataManager.PlayerDataManager.PlayerLevel,
			RaceManager.Instance.RaceMode,
			stageIDSelected.Value
		);

		base.firstPageEntering (); 
	}
	
	/// <summary>
	/// Time is cast to long, which drops the fraction: 83.7 seconds is sent as 83.
	/// </summary>
	protected void HandleRaceManagerOnEndRace(bool win,int stars,float timePass,int score){
		winRace.Value = win;
		var scoreData = new Dictionary<string,object>();
		scoreData.Add("time",(long)timePass);
		scoreData.Add("score",(long)score);
		addPage(MainUIController.PageEnum.Loader,null,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);

		if(RaceManager.Instance.RaceMode == RaceMode.STORY){
			RaceAPIHandler.FinishStoryRace(stageIDSelected.Value,raceID.Value,stars,scoreData,(bool _isSuccess,Dictionary<string,object> _result)=>{
				if(_isSuccess){
					RaceManager.Instance.ShowResultBox(_result,stars);
					FindNextStageIdx();
					// A story stage cleared with at least one star clears stageIDSelected.
					if(stars > 0){
						stageIDSelected.Value = string.Empty;
					}
				}else{
					// A failed report during the tutorial reloads the "init" scene instead of
					// exiting the race.
					if(!GameDataManager.PlayerDataManager.TutorialDone){
						Application.LoadLevel("init");
					}else{
						//race fail
						winRace.Value = false;
						RaceManager.Instance.StaticExitRace(false);
					}
				}
				removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			});
		}else if(RaceManager.Instance.RaceMode == RaceMode.ACTIVITY){
			// Activity races need the event id that is stored in the selected stage's activation
			// data.
			var stageData = GameDataManager.StageDataManager.GetStageActivationData(stageIDSelected.Value);
			var eventId = (string)stageData["eventId"];
			RaceAPIHandler.FinishActivityRace(eventId,stageIDSelected.Value,raceID.Value,stars,scoreData,(bool _isSuccess,Dictionary<string,object> _result)=>{
				if(_isSuccess){
					RaceManager.Instance.ShowResultBox(_result,stars);
				}else{
					//race fail
					winRace.Value = false;
					RaceManager.Instance.StaticExitRace(false);
				}
				removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			});
		}else if(RaceManager.Instance.RaceMode == RaceMode.PVC){
			RaceAPIHandler.FinishRankedRaces(pvpEventId.Value,stageIDSelected.Value,raceID.Value,stars,scoreData,(bool _isSuccess,Dictionary<string,object> _result)=>{
				if(_isSuccess){
					RaceManager.Instance.ShowResultBox(_result,stars);
				}else{
					//race fail
					winRace.Value = false;
					RaceManager.Instance.StaticExitRace(false);
				}
				removePage(MainUIController.PageEnum.Loader,null,MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
			});
		}
	}

	/// <summary>
	/// Leaving the race changes to group action 0.
	/// </summary>
	private void HandleRaceManagerOnExitRace ()
	{
		changeGroupAction(0);
	}
	public override void OnExit (){
		RaceManager.Instance.onEndRace -= HandleRaceManagerOnEndRace;
		RaceManager.Instance.onExitRace -= HandleRaceManagerOnExitRace;
		
		// Moves audio from the 3D race camera to the UI canvas camera, leaving the UI camera's
		// listener active after the race.
		MainUIController.Instance.Main3DCamera.GetComponent
		<AudioListener>().enabled = false;
		
		MainUIController.Instance.FrontUICanvas.worldCamera.GetComponent
		<AudioListener>().enabled = true;
		
		MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.RaceStatus);
		
		base.OnExit ();
	}
}
