using UnityEngine;
using Twitchy.Localization;
using Twitchy.UI;
using UnityEngine.UI;


/// <summary>
/// Pvp info panel.
/// </summary>
public class PvpInfoPanel : UIPanelView
{
	[SerializeField]
	protected SelectCarPanel_CarDataDisplay carDataDisplay;
	
	/// <summary>
	/// Sets the parts data.
	/// </summary>
	/// <param name="oppData">Opp data.</param>
	/// <param name="playerData">Player data.</param>
	public void SetPartsData(RaceCarData oppData, RaceCarData playerData)
	{
		// Player values are set as the comparison baseline before the opponent values are
		// displayed against them.
		carDataDisplay.SetCompareValues(playerData);
		carDataDisplay.AcceptDisplayValues(oppData);
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		FlurryTopManager.LogEnterPage("Race Select", "Opponent Info");
	}
}
