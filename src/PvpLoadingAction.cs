/*
 * Loads the PvP event list, copies the current PvP event id into the FSM variable, then requests
 * the player's rank records and the ticket record for that id in nested callbacks. Only when the
 * rank and ticket requests succeed and the id is non-empty does the action fire DONE; otherwise it
 * backs out of the page.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using DG.Tweening;
using FBWrapper.JSON;
using Meta.AnimeAssets;

/// <summary>
/// Sociality start loading action.
/// </summary>
[ActionCategory("GameUI")]
public class PvpLoadingAction : TwitchyAction {
	/// <summary>
	/// The sociality identifier.
	/// </summary>
	[UIHint(UIHint.Variable)]
	public FsmString pvpEventId;
	
	protected override void firstPageEntering () {
		EventAPIHandler.LoadPvpEvents(
			(success) => {
				pvpEventId.Value = GameDataManager.PvpDataManager.GetPvpEventId();


			RaceAPIHandler.GetPlayerRankRecords(pvpEventId.Value, isSuccess => {
					if (isSuccess) {
						if (!string.IsNullOrEmpty(pvpEventId.Value)) {
							GameDataManager.PvpDataManager.GetPvpTicketRecord((_success, _data) => {
								if(_success){
									changeAction("DONE");
								}
								else{
									pageBacked();
								}
							});
						} else {
							pageBacked();
						}
					} else {
						pageBacked();
					}
				});
			}
		);
		// This runs right after the event request is issued, not from inside its callbacks.
		base.firstPageEntering ();
	}
}

/// <summary>
/// Pvp reward action.
/// </summary>
[ActionCategory("GameUI")]
public class PvpRewardAction : TwitchyAction {
	/// <summary>
    /// The done event.
    /// </summary>
	[UIHint(UIHint.FsmEvent)]
	public FsmEvent done;
}
