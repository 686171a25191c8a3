/*
 * Sets up the story map screen: it stores "STORY" as the last selected race, hides the car, opens
 * the map and act menu panels and then finishes right away. After that, the map's button callback
 * drives navigation. OnExit destroys both panels.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class StoryPanelAction : FsmStateAction
{
    [UIHint(UIHint.Variable)]
    public FsmString lastSelectRace;
    [UIHint(UIHint.Variable)]
    public FsmString lastSelectStory;
    [UIHint(UIHint.Variable)]
    public FsmString lastSelectCar;

    public override void OnEnter()
    {
        lastSelectRace.Value = "STORY";

        CarRoomController.Instance.HideCar();

        MapPanelView mapPanelView = (MapPanelView)
        MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.MapMenu);
        mapPanelView.HighLightMapPoint(0, true);
        // Index 1 sends "RANKS" and index 2 sends "EVENTS"; any other index, including 0, sends no
        // event.
        mapPanelView.OnClickPanelButton = (idx) =>
        {
            if (idx == 1)
            {
                Fsm.Event("RANKS");
            }
            else if (idx == 2)
            {
                Fsm.Event("EVENTS");
            }
        };

        ActMenuView actMenuView = (ActMenuView)
            MainUIController.Instance.AddPanelView(MainUIController.PanelViewID.ActMenu);

        Finish();
    }

    public override void OnExit()
    {
        MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.MapMenu);
        MainUIController.Instance.DestroyPanelView(MainUIController.PanelViewID.ActMenu);
    }
}
