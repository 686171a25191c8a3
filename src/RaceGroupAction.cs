/*
 * Picks the race data for the selected stage when a race group is first entered. It reads the
 * stage from story, activity or PvP data according to raceGroup being 0, 1 or 2.
 */
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;
using BestHTTP;
using FBWrapper.JSON;

[ActionCategory("GameUI")]
public class RaceGroupAction : TwitchyGroupedAction {
	#region FSMVariables
	/// <summary>
	/// The stage identifier selected.
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmString stageIDSelected;
	/// <summary>
	/// The race group (story, activity or pvp stage).
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmInt raceGroup;
	#endregion
	#region constant
	#endregion
	/// <summary>
	/// Static, so every instance shares it; other raceGroup values leave the previous data in
	/// place.
	/// </summary>
	protected static Dictionary<string, object> raceData;

	protected override void groupFirstPageEntering () {
		if (raceGroup.Value == 0) {
			raceData = GameDataManager.StageDataManager.GetStoryStage(stageIDSelected.Value);
		} else if (raceGroup.Value == 1) {
			raceData = GameDataManager.StageDataManager.GetActivityStage(stageIDSelected.Value);
		} else if (raceGroup.Value == 2) {
			raceData = GameDataManager.PvpDataManager.GetPvpStage(stageIDSelected.Value);
		}
	}

}
