using System;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using ThirdPartyHandleAPI;
using ThirdPartyHandleAPI.Util;
using Ralmero;

  [ActionCategory("InGame")]
  public class LoadInGameAction : RaceGroupAction
  {
    [UIHint(UIHint.Variable)] public FsmString selectedCarID;
    public RaceMode raceMode = RaceMode.STORY;
    private LoadingPanelView loadingPanelView;

    public override void OnEnter()
    {
      loadingPanelView = (LoadingPanelView)MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.Loading);
      LoadInGame ();
    }

    private void LoadInGame(){
      // 0, 1 and 2 map to STORY, ACTIVITY and PVC. Other values keep the field's current mode,
      // STORY by default.
      if (raceGroup.Value == 0) {
        raceMode = RaceMode.STORY;
      } else if (raceGroup.Value == 1) {
        raceMode = RaceMode.ACTIVITY;
      } else if (raceGroup.Value == 2) {
        raceMode = RaceMode.PVC;
      }

      // Frees unused assets and avatar icons before the race assets load.
      Resources.UnloadUnusedAssets ();
      ResourcesManager.UnloadAllIconAssets (ResourcesManager.avatarIconAssetName);
      RaceCarData selectedCar = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
      List<RaceCarData> cars = new List<RaceCarData> ();
      // Dictionary.Add throws if a battery entry already exists, so the car data must not already
      // have one.
      selectedCar.partsDict.Add (EditablePartTypeEnum.battery, new BatteryData (GameDataManager.PartsDataManager.GetPartsDict ("E0001")));
      cars.Add (selectedCar);

    // At most two opponents are used, and empty IDs are skipped. The list holds one to three cars,
    // with the player at index 0, matching the index passed to Load.
    List<object> enemy_car_id_list = (List<object>)raceData ["enemy_id"];
    int enemyCount = 2;
    for (int opp = 0; opp < enemyCount; opp++) {
    if (opp < enemy_car_id_list.Count)
        {
       string enemyCardid = (string)enemy_car_id_list[opp];
      if (!String.IsNullOrEmpty(enemyCardid))
       {
        RaceCarData enemyData = GameDataManager.StageDataManager.GetEnemyRaceCarData (enemyCardid);
       enemyData.partsDict.Add (EditablePartTypeEnum.battery, new BatteryData (GameDataManager.PartsDataManager.GetPartsDict ("E0001")));
        cars.Add (enemyData);
       }
      }
     }

      loadingPanelView.SetLoadingPercentage (0.1f);
      RaceManager.Instance.Load (raceMode,
                                  0,
                                  raceData,
                                  cars, 0,
                                  (float finPc, string msg) => {
        loadingPanelView.SetLoadingPercentage (finPc);
        // At full progress the 3D camera's listener replaces the UI camera's, keeping a single
        // active AudioListener.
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
