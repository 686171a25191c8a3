/*
 * Base for the act and event menu pages. It tracks which race group is shown, and that group's UI
 * data, in static fields shared by all such pages. groupSet picks story acts (also for PvP) or
 * activity events and loads the data. When arriving from GoToStageMenu, it advances the selected
 * stage to the next one, or to the first stage of the next act. extractRaceGroupDataOrder turns
 * the ORDER fields into an array of IDs.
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
public class RaceMenuGroupAction : TwitchyGroupedAction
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
  public FsmString actEventIDSelected;
  
  #endregion
  /// <summary>
  /// True only when the previous FSM state was GoToStageMenu.
  /// </summary>
  protected static bool isAutoJumpToNextStage = false;

  protected static RaceGroupEnum currentRaceGroup = RaceGroupEnum.Act; //default should be act
  protected static System.Collections.Generic.Dictionary<string, object> raceGroupData = null;

  protected void extractRaceGroupDataOrder(System.Collections.Generic.Dictionary<string, object> _itemsDict, out string[] _order, out int _noOrderNum)
  {
    // The array has one slot per entry, and each ID lands at its ORDER index; ORDER values 1, 0, 2
    // for A, B, C give [B, A, C]. Each entry without ORDER is counted and leaves a slot null, a
    // duplicate ORDER overwrites, and an ORDER of Count or more throws.
    _order = new string[_itemsDict.Count];
    _noOrderNum = 0;
    foreach(KeyValuePair<string, object> event_item in _itemsDict)
    {
      Dictionary<string,object> storyEventBlock = (Dictionary<string, object>)_itemsDict[event_item.Key];
      if(storyEventBlock.ContainsKey("ORDER"))
      {
        _order[Convert.ToInt32(storyEventBlock["ORDER"])] = event_item.Key.ToString();
      }
      else
      {
        _noOrderNum++;
      }
    }
  }

  /// <summary>
  /// Setting the group also writes it as an int to the raceGroup FSM variable and to
  /// MainUIController, which keeps all three in step.
  /// </summary>
  protected RaceGroupEnum CurrentRaceGroup
{
  set{
      currentRaceGroup = value;
      raceGroup.Value = (int)currentRaceGroup;
      MainUIController.Instance.CurrentDisplayedRaceGroup = currentRaceGroup;
  }
}
  protected override void groupFirstPageEntering()
  {
    // Each group entry starts with the player's main car selected.
    selectedCarID.Value = GameDataManager.PlayerDataManager.MainCarId;
    
    base.groupFirstPageEntering();
  }
  
  protected override void groupSet()
  {
    isAutoJumpToNextStage = MainUIController.Instance.UIFsm.Fsm.PreviousActiveState.Name == "GoToStageMenu" ? true : false;

    if(currentRaceGroup == RaceGroupEnum.Act || currentRaceGroup == RaceGroupEnum.Pvp) {
      // PvP is folded into Act, so story data is loaded for both.
      CurrentRaceGroup = RaceGroupEnum.Act;

      raceGroupData = GameDataManager.StageDataManager.GetStoryUIData();
      if(isAutoJumpToNextStage)
      {
        // Throws if actEventIDSelected isn't a key of the story data.
        Dictionary<string,object> actEventBlock = (Dictionary<string, object>)raceGroupData[actEventIDSelected.Value];
        List<object> stages = (List<object>)actEventBlock["STAGES"];
        int number_of_stages = (int)stages.Count;
        int pos_of_stages = 0;
        // Finds the current stage within the act, and pos_of_stages stays 0 if it isn't found.
        // With three stages, position 1 moves to the stage at position 2, while position 2 jumps
        // to the next act.
        for (int pos = 0; pos < number_of_stages; pos++)
        {
          if((string)((Dictionary<string,object>)stages[pos])["STAGE_ID"] == stageIDSelected.Value)
          {
            pos_of_stages = pos;
            break;
          }
        }
        // After the last stage, the selection moves to the act at array index ORDER+1, wrapping
        // around, and starts at the first stage of that act.
        if(pos_of_stages >= number_of_stages - 1)
        {
          // jump to the next tap.

          string[] current_acts_order;
          int noOrderNum;
          int current_pos = Convert.ToInt32(actEventBlock["ORDER"]);
          extractRaceGroupDataOrder(raceGroupData,out current_acts_order,out noOrderNum);
          actEventIDSelected.Value = current_acts_order[MathGeneral.IndexLoop(current_acts_order.Length, current_pos,1)];
          List<object> next_act_stages = (List<object>)((Dictionary<string, object>)raceGroupData[actEventIDSelected.Value])["STAGES"];
          stageIDSelected.Value = (string)((Dictionary<string,object>)next_act_stages[0])["STAGE_ID"];
        }
        else
        {
          // jump to the next stage.

          stageIDSelected.Value = (string)((Dictionary<string,object>)stages[MathGeneral.IndexLoop(number_of_stages, pos_of_stages,1)])["STAGE_ID"];
        }
      }

      base.groupSet();
    }
    else {
      CurrentRaceGroup = RaceGroupEnum.Event;

      // Any other group uses activity data and never auto-advances.
      raceGroupData = GameDataManager.StageDataManager.GetActivityUIData();

      base.groupSet();
    }
  }
}
