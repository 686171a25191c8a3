using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Twitchy.Localization;
using UnityEngine.UI;
using System;

/// <summary>
/// Pvp group label panel.
/// </summary>
public class PvpGroupLabelPanel : UIPanelView
{
	/// <summary>
	/// Sub-button indices of internal button 0 reported by OnClickCarBtns: the left (player's) car
	/// buttons first, then the right (opponent's).
	/// </summary>
	public enum LeftCarButtonControls : byte
	{
		UpgradeCarButton
	}

	public enum RightCarButtonControls : byte
	{
		RightUpgradeCarButton = 1
	}

	/// <summary>
	/// When the timer expired.
	/// </summary>
	public System.Action onExpiredTimer;
	/// <summary>
	/// When click the car buttons.
	/// </summary>
	public System.Action<int> OnClickCarBtns;
	
	/// <summary>
	/// Gets the left name.
	/// </summary>
	/// <value>The left name.</value>
	public Text LeftName
	{
		get 
		{
			return valueAry[0];
		}
	}

	/// <summary>
	/// Gets the right name.
	/// </summary>
	/// <value>The right name.</value>
	public Text RightName
	{
		get 
		{
			return valueAry[1];
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected void Start()
	{
		RightName.text = string.Empty;
	}
	
	/// <summary>
	/// Sets the internal button.
	/// </summary>
	protected override void SetInternalBtns()
	{
		base.SetInternalBtns();
		
		internalButtonAry[0].onSubBtnClicked += delegate(int _idx) {
			if (OnClickCarBtns != null) OnClickCarBtns(_idx);
		};
	}
	
	/// <summary>
	/// Sets the pvp expired timer.
	/// </summary>
	/// <param name="_time">_time.</param>
	public void SetPvpExpiredTimer(float _time)
	{
		// Any earlier countdown is stopped so only one timer writes the label and fires expiry.
		StopAllCoroutines();
		if (_time < 0)
		{
			// A negative time shows zero and never raises onExpiredTimer.
			valueAry[2].text = "00:00";
		}
		else
		{
			StartCoroutine (pvpExpiredTimer (_time));
		}
	}
	
	/// <summary>
	/// Pvps the expired timer.
	/// </summary>
	/// <returns>The expired timer.</returns>
	/// <param name="_time">_time.</param>
	protected System.Collections.IEnumerator pvpExpiredTimer(float _time)
	{
		float timePassed = 0;
		// Uses <=, so a time of 0 still draws one frame and then expires.
		while(timePassed <= _time)
		{
			// Rounded up so the label reads 01:30 from 90 seconds down to just above 89; 125
			// seconds shows 02:05.
			int timeLeft = Mathf.CeilToInt(_time-timePassed);
			valueAry[2].text = " " + (timeLeft/60).ToString("00") + ":" + (timeLeft%60).ToString("00");

			yield return null;
			timePassed += Time.deltaTime;
		}
		
		if (onExpiredTimer != null) onExpiredTimer();
	}
	
	/// <summary>
	/// Sets the round number.
	/// </summary>
	/// <param name="_no">_no.</param>
	public void SetRoundNo(int _no, int max)
	{
		// A negative round number clears the label.
		if (_no < 0)
		{
			valueAry[3].text = string.Empty;
		}
		else
		{
			valueAry[3].text = TwitchyDynamicLocalizer.Get("ROUND") + "  "+ _no + "/" + max;
		}
	}
}
