/*
 * Base for the race car selection pages. It holds the FSM variables they share, the raceMode, a
 * startedRace flag and a static pending car choice. atStartRace asks the race API for a story or
 * activity race under a loader page and, on success, stores the race ID and fires the given event.
 * groupSet seeds the pending choice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using HutongGames.PlayMaker;
using LogicalClasses;
using Twitchy.Localization;
using Twitchy.UI;
using Twitchy.Container;
using Twitchy.Math;

using Ionic.Zlib;

using ICSharpCode.SharpZipLib.Checksums;



[ActionCategory("GameUI")]
public class RaceCarSelectGroupAction : TwitchyGroupedAction
{
  #region Defined variables

  [UIHint(UIHint.Variable)]
  public FsmInt raceGroup;
  [UIHint(UIHint.Variable)]
  public FsmString selectedCarID;
  [UIHint(UIHint.Variable)]
  public FsmInt stageIdxSelected;
  [UIHint(UIHint.Variable)]
  public FsmString stageIDSelected;
  [UIHint(UIHint.Variable)]
  public FsmString raceID;
  #endregion
  
  public RaceMode raceMode;

	/// <summary>
	/// Set as soon as the race start begins so that subclass callbacks ignore input, and cleared in
	/// OnExit.
	/// </summary>
	protected bool startedRace;

  public override void OnExit() {
    startedRace = false;

    base.OnExit();
  }

  /// <summary>
  /// Static, so the pending choice is shared by every car selection page and carries over between
  /// them.
  /// </summary>
  protected static string toBeSelectedCarID = string.Empty;
  
  protected void atStartRace(FsmEvent _startRaceEvent, Dictionary<string, object> extraData)
  {
    addPage(MainUIController.PageEnum.Loader, () => {
      startedRace = true;
      // raceGroup 0 starts a story race and raceGroup 1 an activity race; any other value clears
      // startedRace and sends no request.
      if(raceGroup.Value == 0)
      {
        raceMode = RaceMode.STORY;
        RaceAPIHandler.StartStoryRace(stageIDSelected.Value,extraData, (bool _isSuccess, string _raceId) => {
          if(_isSuccess == true) {
            // On success the race ID is stored in the FSM and the menu pair is hidden while moving
            // on; on failure only the loader is removed.
            raceID.Value = _raceId;
            changeAction( _startRaceEvent, null,
                          MainUIController.ChangePanelSubmission.ChangeActionFlag.HideMenuPair);
          }
          else {
            removePage(MainUIController.PageEnum.Loader, null,
                        MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
          }
        });
      }
      else if(raceGroup.Value == 1)
      {
        raceMode = RaceMode.ACTIVITY;
        // Activity races need the event ID and level from the stage's activation data, and a
        // missing key throws.
        Dictionary<string, object> stageData = GameDataManager.StageDataManager.GetStageActivationData(stageIDSelected.Value);
        String eventId = (String)stageData["eventId"];
        int level = Convert.ToInt32(stageData["level"]);

        RaceAPIHandler.StartActivityRace(eventId,stageIDSelected.Value, level, extraData, (bool _isSuccess, string _raceId) => {
          if(_isSuccess == true) {
            raceID.Value = _raceId;
            changeAction( _startRaceEvent, null,
                MainUIController.ChangePanelSubmission.ChangeActionFlag.HideMenuPair);
          }
          else {
            removePage(MainUIController.PageEnum.Loader, null,
                MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
          }
        });
      }
      else
        startedRace = false;
    }, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
  }

  protected override void groupSet()
  {
    // Coming back from TypeSelect keeps the pending choice; any other previous state resets it to
    // selectedCarID.
    if(MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name != "TypeSelect")
        toBeSelectedCarID = selectedCarID.Value;
    base.groupSet();
  }
}
