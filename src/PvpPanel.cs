using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Twitchy.Localization;
using Twitchy.UI;

/// <summary>
/// Pvp panel.
/// </summary>
public class PvpPanel : UIPanelView {
	/// <summary>
	/// The data layout element.
	/// </summary>
	[SerializeField]
	protected LayoutElement dataLayoutElement;
	/// <summary>
	/// The power up holder.
	/// </summary>
	[SerializeField]
	protected GameObject powerUpHolder;
	/// <summary>
	/// The player info box.
	/// </summary>
	[SerializeField]
	protected RacerInfoBox playerInfoBox;
	/// <summary>
	/// The opponents info boxes.
	/// </summary>
	[SerializeField]
	protected RacerInfoBox[] opponentsInfoBoxes;
	/// <summary>
	/// The opponents holder.
	/// </summary>
	[SerializeField]
	protected GameObject opponentsHolder;
	/// <summary>
	/// The rules holder.
	/// </summary>
	[SerializeField]
	protected GameObject rulesHolder;
	
	/// <summary>
	/// The target powerup buttons.
	/// </summary>
	private TwitchyButton targetPowerupButtons;
	/// <summary>
	/// Gets the target powerup buttons.
	/// </summary>
	/// <value>The target powerup buttons.</value>
	public TwitchyButton TargetPowerupButtons {
		get {
			return targetPowerupButtons;
		}
	}
	
	/// <summary>
	/// Gets the ready button lable.
	/// </summary>
	/// <value>The ready button lable.</value>
	public Text ReadyButtonLable
	{
		get {
			return valueAry[0];
		}
	}
	
	/// <summary>
	/// When opponent selected.
	/// </summary>
	public System.Action<int> OnOpponentSelected;
	/// <summary>
	/// When info buttons selected.
	/// </summary>
	public System.Action<int> OnOpponentInfoBtnClicked;
	

	// At opponent selected.
	protected void atOpponentSelected(int _idx)
	{
		// Only the chosen opponent button is put in state 1, so exactly one appears selected.
		for (int i = 0; i < InternalButtonAry[0][0].Btns.Count; i++)
		{
			if (i == _idx) internalButtonAry[0][0][i].SetState (1);
			else internalButtonAry[0][0][i].SetState (0);
		}
		
		if (OnOpponentSelected != null) OnOpponentSelected(_idx);
	}
	
	// At opponent info button clicked.
	protected void atOpponentInfoBtnClicked(int _idx)
	{
		if (OnOpponentInfoBtnClicked != null) OnOpponentInfoBtnClicked(_idx);
	}
	
	/// <summary>
	/// Setups the powerup active.
	/// </summary>
	/// <param name="_idx">_idx.</param>
	/// <param name="b">The blue component.</param>
	public void setPowerupActive(int _idx, bool b)
	{
		// Both changers on the button follow the same on/off state.
		targetPowerupButtons[_idx].TwitchyChangerAry[0].CurrentStateIndex = (b?1:0);
		targetPowerupButtons[_idx].TwitchyChangerAry[1].CurrentStateIndex = (b?1:0);
	}
	
	/// <summary>
	/// Sets the internal btn.
	/// </summary>
	protected override void SetInternalBtns()
	{		
		// Handlers are attached before the base call; the base implementation is not shown here.
		internalButtonAry[0][0].onSubBtnClicked += atOpponentSelected;
		internalButtonAry[0][1].onSubBtnClicked += atOpponentInfoBtnClicked;
		
		base.SetInternalBtns();
	}
	
	/// <summary>
	/// Set this instance.
	/// </summary>
	protected override void Set()
	{
		base.Set();
	}
	
	/// <summary>
	/// Setups the starting opponent.
	/// </summary>
	/// <param name="_idx">_idx.</param>
	public void SetStartingOpponent(int _idx)
	{
		
		// Goes through the selection path, so OnOpponentSelected fires for the starting choice
		// too.
		atOpponentSelected(_idx);
		
    }
	/// <summary>
	/// Sets the player info.
	/// </summary>
	/// <param name="info">Info.</param>
	public void SetPlayerInfo(Dictionary<string, object> info)
	{
		playerInfoBox.SetupInfo(info);
	}
	
	/// <summary>
	/// Sets the opponent info.
	/// </summary>
	/// <param name="_opponentIdx">Opponent idx.</param>
	/// <param name="info">Info.</param>
	public void SetOpponentInfo(int _opponentIdx, Dictionary<string, object> info)
	{
		// Showing any opponent swaps the rules view for the opponents view.
		rulesHolder.gameObject.SetActive(false);
		opponentsHolder.gameObject.SetActive(true);
		
		
		// The index must be within opponentsInfoBoxes; the box is filled before it is made
		// visible.
		opponentsInfoBoxes[_opponentIdx].SetupInfo(info);
		
		opponentsInfoBoxes[_opponentIdx].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Disables the opponents.
	/// </summary>
	public void DisableOpponents()
	{
		rulesHolder.gameObject.SetActive(true);
		opponentsHolder.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		
		
		dataLayoutElement.preferredHeight = 394f;
		powerUpHolder.SetActive(true);
		
		// Taken on every enable, so TargetPowerupButtons is null until the panel has first been
		// enabled.
		targetPowerupButtons = internalButtonAry[1];
		
		FlurryTopManager.LogEnterPage("Race Select", "Pvp");
	}
}
