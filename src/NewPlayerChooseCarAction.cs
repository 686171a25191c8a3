/*
 * Lets a new player pick one of the starting packs listed in the shared beginningData.
 * SetBeginningCars builds one preview model car per pack, fills each from that pack's "car" entry,
 * and hands body ids, cars and specs to the car-select panel. Panel setup runs as soon as the data
 * is ready, and the enter animation waits until every car model reports loaded. Picking a car
 * copies that pack into the shared newPlayerPack and switches to group action 0. The preview cars
 * live until OnExit destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Twitchy;
using Twitchy.Math;

[ActionCategory("GameUI")]
public class NewPlayerChooseCarAction : NewPlayerGroupAction 
{
    /// <summary>
    /// Pack dictionaries from beginningData["startPack"]; index i here lines up with index i of
    /// beginningCars, carSpecsList and carNameKey.
    /// </summary>
    protected List<object> startingPacks;
    protected ModelCarUIInterface[] beginningCars; // for animation
    protected CarSpecs[] carSpecsList;

    /// <summary>
    /// Body part id per pack; an entry stays null when that pack's car has no body part.
    /// </summary>
    private string[] carNameKey;

    protected override void firstPageEntering() {
        var panel = (FirstCarSelectPanel)(MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.FirstCarSelect));

        panel.ButtonList[0].onClick.AddListener(() => { pageBacked(); });
        panel.OnClickBackButton = pageBacked;

        // The panel's selected index is used directly as an index into startingPacks, so panel
        // order must match pack order.
        panel.onSelectCar = (_carSelectedIdx)=>{
            NewPlayerGroupAction.newPlayerPack = (Dictionary<string,object>)(startingPacks[_carSelectedIdx]);
            this.changeGroupAction(0);
        };

        // The first callback runs synchronously at the end of SetBeginningCars, possibly before
        // the models finish loading; the second runs only after every car's load callback has
        // arrived.
        SetBeginningCars(
            () => {

                panel.SetPartsData(carNameKey,beginningCars,carSpecsList, MainUIController.Instance.Main3DCamera);
                panel.PlayAnimation(0, true);
            },()=>{
                panel.PlayViewEnterAnimation();
            }
        );

        base.firstPageEntering();
    }
    protected void SetBeginningCars(System.Action _dataReadyCallback,System.Action _carSetCallback)
    {

        startingPacks = (List<object>)beginningData["startPack"];

        // Counts finished car loads; with 3 packs, the third callback brings the count to 3 and
        // fires _carSetCallback. With no packs no load runs, so _carSetCallback is never called.
        int loadCarModelCnt = 0;

        System.Action<string> loadCarModelCallback = (carName) =>{
            ++loadCarModelCnt;

            if(loadCarModelCnt >= startingPacks.Count) 
            {
                if(_carSetCallback != null) _carSetCallback();
            }

        };

        carNameKey = new string[startingPacks.Count];
        beginningCars = new ModelCarUIInterface[startingPacks.Count];
        carSpecsList = new CarSpecs[startingPacks.Count];

        // Every preview car is created and placed on the 3D camera's layer before any SetupRaceCar
        // call starts loading models into them.
        for(int i=0;i<startingPacks.Count;++i)
        {
            ModelCar newRacer = CarRoomController.Instance.CreateModelCar();
            newRacer.gameObject.SetLayerRecursively(MainUIController.Instance.Main3DCamera.gameObject.layer);
            ModelCarUIInterface mc = CarRoomController.Instance.CreateModelCarUIInterface(newRacer);

            beginningCars[i] = mc;

        }

        for(int i=0;i<startingPacks.Count;++i)
        {
            // Each pack holds its car description as a nested dictionary under "car", which is
            // parsed into RaceCarData.
            RaceCarData beginningCarData = GameDataManager.PartsDataManager.GetRaceCarData((Dictionary<string, object>)((Dictionary<string, object>)(startingPacks[i]))["car"]);
            if (beginningCarData.partsDict.ContainsKey(EditablePartTypeEnum.body)){
                carNameKey[i] = beginningCarData.partsDict [EditablePartTypeEnum.body].partsId;
            }

            carSpecsList[i] = new CarSpecs(beginningCarData,GameDataManager.PartsDataManager.RaceStaticFactors);

            CarManager.SetupRaceCar(beginningCars[i].car, beginningCarData,loadCarModelCallback);

        }

        // This runs right after the loops, while model loads may still be pending.
        if (_dataReadyCallback != null)
            _dataReadyCallback();
        
    }
    /// <summary>
    /// Destroys the preview cars made in SetBeginningCars, so each entry into this page builds a
    /// fresh set.
    /// </summary>
    public override void OnExit() 
    {
        for(int i=0;i<beginningCars.Length;++i)
        {
            GameObject.Destroy(beginningCars[i].gameObject);

        }
        
        base.OnExit();
    }
    public override void OnEnter() 
    {
        base.OnEnter();

        LightingController.SetSignUp();
    }
}
