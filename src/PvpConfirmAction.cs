/*
 * Shows the PvP confirm page. It plays the enter animations on the label panel and both cars, and
 * loads two portraits: the player's avatar and the opponent's. The opponent's avatar id comes from
 * stage enemy data or from PvP opponent data, depending on opponentIsNpc. After the panel's enter
 * animation completes, a one-second delay fires the done event.
 */
using System.Collections.Generic;

using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy.UI;

[ActionCategory("GameUI")]
public class PvpConfirmAction : PvpGroupAction
{
    [UIHint(UIHint.FsmEvent)]
    public FsmEvent done;

    [UIHint(UIHint.Variable)]
    public FsmString avatarId;

    /// <summary>
    /// The page is added with firstPageEntering as its callback and IgnoreTitle, which keeps the
    /// title unchanged.
    /// </summary>
    protected override void startFirstPage ()
    {
        addPage(startingPage, firstPageEntering, null, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
    }

    void HandleOnEnterAnimComplete()
    {
        // Waits one second after the enter animation before leaving through done.
        LeanTween.delayedCall(1.0f, () =>
        {
            changeAction(done);
        });
    }

    protected override void firstPageEntering()
    {
        PvpConfirmPanel panel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PvpConfirm) as PvpConfirmPanel;
        panel.OnEnterAnimComplete += HandleOnEnterAnimComplete;

        pvpGroupLabelPanel.PlayAnimation(enterAnimIdx, false);
        pvpWorld.Cars[0].Anims[0].RequestedStateIndex = enterAnimIdx;
        pvpWorld.Cars[1].Anims[0].RequestedStateIndex = enterAnimIdx;

        var pvpPortriats = panel.PvpPortraits;
        ResourcesManager.GetAvatarSprite(avatarId.Value, (Sprite sp) =>
        {
            pvpPortriats.imgs[0].sprite = sp;
        });
        string oppAvatarId = string.Empty;
        // opponentIsNpc is set in PvpGroupAction.changeOpponentCar when the selected opponent's
        // car is loaded.
        if (opponentIsNpc.Value)
        {
            Dictionary<string, object> npcData = GameDataManager.StageDataManager.GetEnemy(opponentIDSelected.Value);
            oppAvatarId = (string)npcData["avatarId"];
        }
        else
        {
            Dictionary<string, object> otherPlayerData = GameDataManager.PvpDataManager.GetOpponent(opponentIDSelected.Value);
            oppAvatarId = (string)otherPlayerData["avatarId"];
        }

        // Each sprite is assigned when its load finishes, which may be after this method returns.
        ResourcesManager.GetAvatarSprite(oppAvatarId, (Sprite sp) =>
        {
            pvpPortriats.imgs[1].sprite = sp;
        });
        base.firstPageEntering();
    }

    void changeToDoneAction()
    {
        changeAction(done);
    }
}
