/*
 * Destroys the panel view chosen by id, either at once when the state is entered or when it exits,
 * depending on destroyViewOnExit, and finishes immediately in both cases.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class DestroyPanelView:FsmStateAction{
	[RequiredField]public MainUIController.PanelViewID id;
	public FsmBool destroyViewOnExit;

	public override void OnEnter(){
		if(!destroyViewOnExit.Value){
			MainUIController.Instance.DestroyPanelView(id);
		}

		Finish();
	}

	public override void OnExit(){
		if(destroyViewOnExit.Value){
			MainUIController.Instance.DestroyPanelView(id);
		}
	}
}
