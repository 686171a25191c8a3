/*
 * PlayMaker action that assigns the society panel's button callback when its state is entered,
 * then finishes at once. A click builds a panel-change submission that uses the event name at the
 * clicked index of eventsToSent, with the society panel as the only controllable view. The index
 * must therefore be within that array's bounds.
 */
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

using Twitchy;
using Twitchy.Localization;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class SocietyAction : FsmStateAction
{
	[RequiredField]
	public FsmEventTarget eventTarget;
	public FsmEvent[] eventsToSent;

	protected SocietyPanelView societyPanel;
	
	private void HandleOnClickPanelButton(int value)
	{
		List<MainUIController.PanelViewID> tmpControllableViewsPIDs = new List<MainUIController.PanelViewID>();
		tmpControllableViewsPIDs.Add(MainUIController.PanelViewID.Society);
		MainUIController.ChangePanelSubmission submission = new MainUIController.ChangePanelSubmission(eventsToSent[value].Name, tmpControllableViewsPIDs );	
	}
	
	// Code that runs on entering the state.
	public override void OnEnter()
	{
		societyPanel = (SocietyPanelView)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.Society);
		societyPanel.OnClickPanelButton = HandleOnClickPanelButton;
		Finish ();
	}
	
	// Code that runs on exit the state.
	public override void OnExit()
	{
	}
}
