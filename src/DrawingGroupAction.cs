/*
 * Shared base for the drawing-page actions. opponenetSelectedIdx is static, so every instance
 * reads and writes one value. Its overrides only defer to TwitchyGroupedAction.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class DrawingGroupAction:TwitchyGroupedAction{
	protected static int opponenetSelectedIdx = 0;

	protected override void groupFirstPageEntering (){
		base.groupFirstPageEntering ();
	}
	
	protected override void atBeginLeave (string _executingEvent){
		if(checkExecutedEventIsGroupInternal(_executingEvent)){
			
		}

		base.atBeginLeave (_executingEvent);
	}


	public override void OnExit ()
	{
		if(checkExecutedEventIsGroupInternal()){
		}

		base.OnExit ();
	}

}
