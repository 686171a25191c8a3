/*
 * Enters the News page when the state starts, keeps its panel view and finishes the state at once;
 * exiting does nothing.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy;
[ActionCategory("GameUI")]
public class NewsAction : FsmStateAction
{
    protected UIPanelView newsPanel;
    public override void OnEnter()
    {

        MainUIController.ChangePanelSubmission.NewEnterPanelSubmission(MainUIController.PageEnum.News);
        newsPanel = MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.News);
        Finish();
    }

    public override void OnExit()
    {
    }
}
