/*
 * Turns a panel's button clicks into FSM events: button index n sends eventsToSent[n] to
 * eventTarget. The handler is added on enter and removed on exit.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class HandleViewButtonEvent:FsmStateAction{
	[UIHint(UIHint.Variable)]
	[RequiredField]
	public FsmObject targetViewObject;
	[RequiredField]
	public FsmEventTarget eventTarget;
	public FsmEvent[] eventsToSent;

	UIPanelView targetView;

	public override void OnEnter(){
		targetView = (UIPanelView)targetViewObject.Value;
		targetView.OnClickPanelButton += HandleOnClickPanelButton;

		Finish();
	}

	public override void OnExit(){
		targetView.OnClickPanelButton -= HandleOnClickPanelButton;
	}

	private void HandleOnClickPanelButton(int value){
		// An index beyond the array, or a null entry, is ignored. For example, index 2 with a
		// two-element array sends nothing.
		if(value < eventsToSent.Length
		   && eventsToSent[value] != null
		){
			Fsm.Event(eventTarget,eventsToSent[value]);
		}
	}
}
