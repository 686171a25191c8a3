/*
 * Shows the parts of the selected opponent's race car beside the player's selected car, with the
 * back button going to pageBacked. The player car replays its enter animation. The opponent car is
 * reloaded through changeOpponentCar when the slot whose info was asked for differs from
 * opponenetSelectedIdx. Otherwise it only replays its enter animation.
 */
using UnityEngine;

using HutongGames.PlayMaker;
using Twitchy.UI;


[ActionCategory("GameUI")]
public class PvpInfoAction : PvpGroupAction
{
    protected override void firstPageEntering()
    {
        PvpInfoPanel panel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpInfo) as PvpInfoPanel;
        panel.OnClickBackButton = pageBacked;

        var opponenetRaceCarData = GameDataManager.PvpDataManager.GetRaceCarData(opponentIDSelected.Value);
        var playerRaceCarData = GameDataManager.PlayerDataManager.GetRaceCarData(selectedCarID.Value);
        panel.SetPartsData(opponenetRaceCarData, playerRaceCarData);

        pvpWorld.Cars[0].Anims[0].RequestedStateIndex = enterAnimIdx;
        if (opponenetInfoSelectedIdx == opponenetSelectedIdx)
        {
            pvpWorld.Cars[1].Anims[0].RequestedStateIndex = enterAnimIdx;
        }
        else
        {
            changeOpponentCar(opponenetInfoSelectedIdx);
        }
        pvpGroupLabelPanel.PlayAnimation(enterAnimIdx, false);

        base.firstPageEntering();
    }
}
