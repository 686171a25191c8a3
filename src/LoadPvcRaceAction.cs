using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using Ralmero;
using ThirdPartyHandleAPI.Util;

  [ActionCategory("InGame")]
  public class LoadPvcRaceAction : RaceGroupAction
  {
    [UIHint(UIHint.Variable)] public FsmString opponentIDSelected;
    [UIHint(UIHint.Variable)] public FsmBool opponentIsNpc;
    [UIHint(UIHint.Variable)] public FsmString selectedCarID;
    [UIHint(UIHint.Variable)] public FsmString pvpEventId;
    [UIHint(UIHint.Variable)] public FsmString raceID;
    [UIHint(UIHint.Variable)] public FsmInt powerupsUsed;
    [UIHint(UIHint.Variable)] public FsmInt playerCarIndex;
    private LoadingPanelView loadingPanelView;

    public override void OnEnter()
    {
      loadingPanelView = (LoadingPanelView)MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.Loading);
      // The load runs after a 0.01 s LeanTween delay, so base.OnEnter completes first.
      LeanTween.delayedCall(0.01f,()=>{
         LoadPvc();
       });
      base.OnEnter();
    }

    private void LoadPvc () {
      // Flags 0, 1 and 2 of powerupsUsed choose autostart, battery E0002 over E0001, and oil O0002
      // over O0001. All three keys are always sent.
      Dictionary<string,object> powerups = new Dictionary<string,object>();
      if (Util.GetBool (powerupsUsed.Value, 0)) {
        powerups.Add ("autostart", true);
      }else{
        powerups.Add ("autostart", false);
      }
      if (Util.GetBool (powerupsUsed.Value, 1)) {
        powerups.Add ("battery", "E0002");
      } else {
        powerups.Add ("battery", "E0001");
      }
      if (Util.GetBool (powerupsUsed.Value, 2)) {
        powerups.Add ("oil", "O0002");
      } else {
        powerups.Add ("oil", "O0001");
      }
      // On failure the loading panel is removed and the page goes back.
      RaceAPIHandler.StartRankedRace (pvpEventId.Value, opponentIDSelected.Value, opponentIsNpc.Value, powerups, (bool succeed, string data) => {
        if (succeed) {
          // raceID holds the string the server returned.
          raceID.Value = data;
          LoadInGame ();
        } else {
          MainUIController.Instance.DestroyPanelView (MainUIController.PanelViewID.Loading);
          pageBacked ();
        }
      });
    }

    private void LoadInGame(){
      RaceCarData selectedCar = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
#pragma warning disable 618
      List<RaceCarData> cars = new List<RaceCarData> ();
      // The local battery follows the same flag as the request, so it matches what the server was
      // sent.
      if (Util.GetBool (powerupsUsed.Value, 1)) {
        selectedCar.partsDict.Add (EditablePartTypeEnum.battery, new BatteryData (GameDataManager.PartsDataManager.GetPartsDict ("E0002")));
      }else{
        selectedCar.partsDict.Add (EditablePartTypeEnum.battery, new BatteryData (GameDataManager.PartsDataManager.GetPartsDict ("E0001")));
      }
      if (Util.GetBool (powerupsUsed.Value, 2)) {
      }
#pragma warning restore 618
      cars.Add (selectedCar);
      // The opponent always gets E0001, whatever powerups the player chose. Add throws if its data
      // already has a battery.
      RaceCarData enemyData = GameDataManager.PvpDataManager.GetRaceCarData(opponentIDSelected.Value);
      enemyData.partsDict.Add (EditablePartTypeEnum.battery, new BatteryData (GameDataManager.PartsDataManager.GetPartsDict ("E0001")));
      cars.Add (enemyData);

      loadingPanelView.SetLoadingPercentage (0.1f);
      // powerupsUsed and playerCarIndex pass through unchanged. cars holds the player first, then
      // the opponent.
      RaceManager.Instance.Load (RaceMode.PVC,
                  powerupsUsed.Value,
                                  raceData,
                                  cars, playerCarIndex.Value,
                                  (float finPc, string msg) => {
        loadingPanelView.SetLoadingPercentage (finPc);
        if (finPc >= 1)
        {
          (MainUIController.Instance.FrontUICanvas.worldCamera.GetComponent<AudioListener> ()).enabled =false;
          (MainUIController.Instance.Main3DCamera.GetComponent<AudioListener> ()).enabled = true;
          MainUIController.Instance.DestroyPanelView (MainUIController.PanelViewID.Loading);
          this.Finish();
        }
      });
    }
  }
