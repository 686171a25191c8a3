/*
 * Shows the friend list page under a "SOCIAL" title and submits its panel entry. Its back button
 * submits a "BACK" change for that page. The action finishes at once, so the FSM doesn't wait on
 * it.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Twitchy.Localization;

[ActionCategory("GameUI")]
public class FriendListAction : FsmStateAction {
	protected FriendListPanelView friendListPanel;
	
	public override void OnEnter (){
		MainUIController.Instance.SetMenuTitle("SOCIAL",true,true);
		MainUIController.ChangePanelSubmission.NewEnterPanelSubmission(MainUIController.PageEnum.FreindList,MainUIController.ChangePanelSubmission.ChangeActionFlag.Default,null,null);
		friendListPanel = (FriendListPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.FreindList);
		friendListPanel.OnClickBackButton = ()=>{
			new MainUIController.ChangePanelSubmission("BACK",MainUIController.PageEnum.FreindList,MainUIController.ChangePanelSubmission.ChangeActionFlag.Default,null,null);

		};
		Finish();
	}
}
