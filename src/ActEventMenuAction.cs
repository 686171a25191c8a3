/*
 * Drives the act/event selection menu as a PlayMaker action. When the first page is entered,
 * `moveToActPage` runs inside the callback passed to `checkgateIsGroupSet`. It sets up the map
 * panel and act menu from `currentRaceGroup` and `raceGroupData`. Map button 0 switches to story
 * acts, 1 goes to PvP and 2 goes to activity events. Switching to acts or events queues a panel
 * change whose callback reloads `raceGroupData` and calls `moveToActPage` again. The `mapView` and
 * `actMenu` fields hold the panels that these handlers share.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using LogicalClasses;
using Twitchy.Localization;
using Twitchy.Container;


[ActionCategory("GameUI")]
public class ActEventMenuAction : RaceMenuGroupAction
{
  #region Defined variables
  
  /// <summary>
  /// Fired by the map handler when button 1 is pressed and a PvP stage is available.
  /// </summary>
  [UIHint(UIHint.FsmEvent)]
  public FsmEvent pvpEvent;
  /// <summary>
  /// Set false for the act group and true for any other group, so FSM states can tell which list is
  /// showing.
  /// </summary>
  [UIHint(UIHint.Variable)]
  public FsmBool eventMode;
  #endregion
  protected ActMenuView actMenu;
  protected MapPanelView mapView;
  /// <summary>
  /// True when `raceGroupData` has at least one entry; it decides whether the act menu is filled or
  /// emptied.
  /// </summary>
  bool hasAct;

  /// <summary>
  /// Rebuilds the page from the current group and its data, so `raceGroupData` must already hold
  /// that group's entries. Highlight index 0 for acts and 2 for events match the map button indices
  /// the click handler uses.
  /// </summary>
  protected void moveToActPage()
  {
    CarRoomController.Instance.HideCar();

    mapView = ((MapPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.MapMenu));

    if(currentRaceGroup == RaceGroupEnum.Act) {
    			eventMode.Value = false;
    			MainUIController.Instance.SetMenuTitle("SELECT_ACT", true, true);
				mapView.HighLightMapPoint(0);
    		}
    else {
    			eventMode.Value = true;
    			MainUIController.Instance.SetMenuTitle("SELECT_EVENT", true, true);
				mapView.HighLightMapPoint(2);
    		}
    string[] raceGroupOrder;
    int raceGroupNoOrderNum;
    extractRaceGroupDataOrder(raceGroupData, out raceGroupOrder, out raceGroupNoOrderNum);


    // Assigned rather than added, so calling this again replaces the handler instead of stacking
    // duplicates.
    mapView.OnClickPanelButton = handleOnClickMapPanelButton;

    hasAct = raceGroupData.Count > 0;
    actMenu = ((ActMenuView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.ActMenu));
    if(hasAct == true) {
      actMenu.SetStartingState(raceGroupData, raceGroupOrder, actEventIDSelected.Value);
      actMenu.PlayViewEnterAnimation();

      // Replaces any earlier callback; the chosen act ID is stored before the group change so that
      // step can read it.
      actMenu.OnActChoose = (string _actID) => {
        actEventIDSelected.Value = _actID;
        changeGroupAction(0, MainUIController.ChangePanelSubmission.ChangeActionFlag.Default);
      };
    }
    else {
    			actMenu.SetEmpty();
    }
  }

  protected override void firstPageEntering()
  {
    // The act page is built inside the check's callback; base entry is called once the check has
    // been requested.
    checkgateIsGroupSet(()=>{
      moveToActPage();
    });

    base.firstPageEntering();
  }


  protected void handleOnClickMapPanelButton(int _mapBtnIdx)
  {
    // Pressing the point that is already highlighted does nothing, which avoids reloading the same
    // group.
    if(mapView.CurrentHighlightPoint == _mapBtnIdx)
      return;

    // The previous highlight is kept because the new point is highlighted at once; the popup
    // handlers use it to restore the map if switching cannot happen.
    int listHighlightPoint = mapView.CurrentHighlightPoint;
    mapView.HighLightMapPoint(_mapBtnIdx, true);
    if(_mapBtnIdx == 0) {
      MainUIController.ChangePanelSubmission changePaneSubmission;
      // Creating the submission queues it; its callback reloads story data and redraws the act
      // page.
      changePaneSubmission = new MainUIController.ChangePanelSubmission(
                                                                        MainUIController.PanelViewID.ActMenu,
                                                                        MainUIController.PanelViewID.ActMenu,
                                                                        MainUIController.ChangePanelSubmission.ChangeActionFlag.SkipEnterAnim,
                                                                        ()=>{
                                                                                  CurrentRaceGroup = RaceGroupEnum.Act;
                                                                                  raceGroupData = GameDataManager.StageDataManager.GetStoryUIData();

                                                                                  moveToActPage();
                                                                        },
                                                                        null);
    }
    else if(_mapBtnIdx == 1) {
      // Both a PvP event and a non-null stage ID are needed; otherwise a popup shows and
      // dismissing it restores the old highlight.
      if(GameDataManager.PvpDataManager.HasPvpEvent && GameDataManager.PvpDataManager.GetCurrentPvpStageId() != null)
      {
        changeAction(pvpEvent);
      }
      else
      {
        PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PVP_NOT_READY"));
        popup.onResponded = (PopupPanel.ResponseEnum respond) => {
          mapView.HighLightMapPoint(listHighlightPoint, true);
        };
      }

    }
    else if(_mapBtnIdx == 2) {

      // A loader page covers the two chained requests, which load activity events first and then
      // their progress.
      addPage(MainUIController.PageEnum.Loader, null, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
      EventAPIHandler.LoadActivityEvents((bool _success) => {
        EventAPIHandler.LoadCurrentEventsProgress((bool _isSuccess) => {
          MainUIController.ChangePanelSubmission changePaneSubmission;
          changePaneSubmission = new MainUIController.ChangePanelSubmission(
                                                                            MainUIController.PanelViewID.ActMenu,
                                                                            MainUIController.PanelViewID.ActMenu,
                                                                            MainUIController.ChangePanelSubmission.ChangeActionFlag.SkipEnterAnim,
                                                                            ()=>{
                                                                                      // The loader is removed inside the panel-change
                                                                                      // callback, just before the activity data is read
                                                                                      // and the page is rebuilt.
                                                                                      removePage(MainUIController.PageEnum.Loader, null,
                                                        														MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
                                                                                      CurrentRaceGroup = RaceGroupEnum.Event;
                                                                                      raceGroupData = GameDataManager.StageDataManager.GetActivityUIData();
                                                                                      moveToActPage();
                                                                            }
                                                                            , null);
        });
      });
    }
    else {
      // Any other button index shows a not-ready popup and restores the previous highlight when
      // answered.
      PopupPanel popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FUNCTION_NOT_READY"));
      popup.onResponded = (PopupPanel.ResponseEnum respond) => {
        mapView.HighLightMapPoint(listHighlightPoint, true);
      };
    }
  }
}
