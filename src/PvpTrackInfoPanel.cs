using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Twitchy.Localization;
using Twitchy.UI;


/// <summary>
/// Pvp track info panel.
/// </summary>
public class PvpTrackInfoPanel : UIPanelView
{
	public enum AnimStateIndex
	{
		Idle,
		Enter
	}

	/// <summary>
	/// The start button is the third one, the button the action releases when a race cannot start.
	/// </summary>
	public enum ButtonID
	{
		StartPvc = 2
	}

	/// <summary>
	/// When change lane.
	/// </summary>
	public Action<bool> OnChangeLane;

	/// <summary>
	/// The stage data.
	/// </summary>
	protected Dictionary<string, object> stageData;
	/// <summary>
	/// The track mini map spr.
	/// </summary>
	protected Sprite trackMiniMapSpr;
	
	/// <summary>
	/// The change lane toggle.
	/// </summary>
	[SerializeField]
	private Toggle changeLaneToggle;
	
	
	/// <summary>
	/// Sets the internal button.
	/// </summary>
	protected override void SetInternalBtns()
	{
		changeLaneToggle.onValueChanged.AddListener(HandleOnLaneToggleChanged);
		base.SetInternalBtns();
	}
	
	/// <summary>
	/// Sets the automatic localization.
	/// </summary>
	protected override void SetAutoLocalization()
	{
		// Needs stageData, so SetPartsData must run before the auto localization.
		textDict.Add(interfaces[0].Txts[0], (string)stageData["track_id"]);
		
		base.SetAutoLocalization();
	}
	
	/// <summary>
	/// Set this instance.
	/// </summary>
	protected override void Set()
	{
		// The minimap sprite comes from SetPartsData, which has to come first.
		interfaces[1].GetComponent<TwitchyPhotoFrame>().FrameSprite(trackMiniMapSpr);
		
		base.Set();
	}
	
	/// <summary>
	/// Sets the parts data.
	/// </summary>
	/// <param name="_stageData">_stage data.</param>
	/// <param name="_trackMiniMapSpr">_track mini map spr.</param>
	public void SetPartsData(Dictionary<string, object> _stageData, Sprite _trackMiniMapSpr)
	{
		trackMiniMapSpr = _trackMiniMapSpr;
		stageData = _stageData;
		
		string stageId = (string)stageData["stage_id"];
		string trackId = (string)stageData["track_id"];
		
		Dictionary<string, object> trackData = GameDataManager.StageDataManager.GetTrack(trackId);
		
		TwitchyDynamicLocalizer.AutoLocalize(interfaces[0].Txts[0], (string)trackData["name"]);
		TwitchyDynamicLocalizer.AutoLocalize(interfaces[0].Txts[1], (string)trackData["type"]);
		
		string winType = (string)stageData["win_type"];
		int winValue = System.Convert.ToInt32(stageData["win_value"]);
		
		string winTypeSring = string.Empty;
		if (winType == "win_opponent") {
			// A win value of 1 takes its own text, separate from the plural form.
			if (winValue == 1) {
				winTypeSring = string.Format(TwitchyDynamicLocalizer.Get("win_opp_req_first"), winValue);
			}else{
				winTypeSring = string.Format(TwitchyDynamicLocalizer.Get("win_opp_req"), winValue);
			}
		}else{
			// Up to 60 seconds show as seconds only; 95 shows as 1 minute 35.
			if (winValue <= 60) {
				winTypeSring = string.Format(TwitchyDynamicLocalizer.Get("time_att_req_sec"), winValue);
			}else{
				winTypeSring = string.Format(TwitchyDynamicLocalizer.Get("time_att_req"), winValue/60, winValue%60);
			}
		}
		
		interfaces[0].Txts[2].text = winTypeSring;
		TwitchyDynamicLocalizer.AutoLocalize(interfaces[0].Txts[3], stageId + "_DECS");
		
		int difficult = System.Convert.ToInt32(trackData["difficulty"]);

		// Changers below the difficulty count are lit: difficulty 3 lights the first three and
		// clears the rest.
		for (int i = 0; i < interfaces[0].changers.Length; i++)
		{
			if (i < difficult)
			{
				interfaces[0].changers[i].CurrentStateIndex = 1;
			}
			else
			{
				interfaces[0].changers[i].CurrentStateIndex = 0;
			}
		}
	}
	
	/// <summary>
	/// Sets the change lane.
	/// </summary>
	/// <param name="isOn">See <see langword="true"/> if is on.</param>
	public void SetChangeLane(bool isOn) 
	{
		// Setting isOn raises the toggle's change event, so OnChangeLane fires as well.
		changeLaneToggle.isOn = isOn;
	}
	
	

	/// <summary>
	/// Handles the on lane toggle changed.
	/// </summary>
	/// <param name="isOn">See <see langword="true"/> if is on.</param>
	private void HandleOnLaneToggleChanged(bool isOn) 
	{
		if (OnChangeLane != null) OnChangeLane(isOn);
	}
}
