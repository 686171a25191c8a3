/*
 * Points the decompose panel's back button at pageBacked before the inherited first-page entry
 * runs.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class PartDecomposeAction : CarEditGroupAction
{
    protected override void firstPageEntering()
    {
        PartDecomposePanel _panel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PartDecompose) as PartDecomposePanel;
        _panel.OnClickBackButton = pageBacked;

        base.firstPageEntering();
    }
}
