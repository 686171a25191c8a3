/*
 * Fills a reward popup with the player's badge rewards, a table of rewards for each badge and a
 * leaderboard, all read from loosely typed dictionaries and lists. SetRewardData picks the
 * player's reward list by the badge's enum name, then fills one rank cell for each remaining
 * badge, each with its requirement text and reward items. SetLeaderboard refreshes the player's
 * own record on every call but builds the top-player list only once, after the avatar icons load.
 * Leaderboard cell clicks and tab switches are passed outward through public actions.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using Twitchy;
using TouchScript.Gestures;
using Twitchy.Localization;

/// <summary>
/// Pvp reward pop panel.
/// </summary>
public class PvpRewardPopPanel : PopPanel
{
	[SerializeField]
	protected UITabbedFolderSeperate tabbedFolder;
	
	/// <summary>
	/// Gets or sets the on switch tab.
	/// </summary>
	/// <value>The on switch tab.</value>
	public Action<int> OnSwitchTab
	{
		// Reads and writes the tabbed folder's own action, so a value assigned here replaces any
		// handler the folder already had.
		get {
			return tabbedFolder.onSwitchTab;
		}
		set {
			tabbedFolder.onSwitchTab = value;
		}
	}
	
	/// <summary>
	/// The rank reward setter.
	/// </summary>
	[SerializeField]
	protected ItemCellSetter rankRewardSetter;
	
	/// <summary>
	/// The player reward.
	/// </summary>
	[SerializeField]
	protected RankRewardCell playerReward;
	
	/// <summary>
	/// Sets the player reward.
	/// </summary>
	/// <param name="playerBadge">Player badge.</param>
	/// <param name="rewardItems">Reward items.</param>
	private void SetPlayerReward(PvpDataManager.Badge playerBadge, List<object> rewardItems)
	{
		string playerBadgeName = playerBadge.GetName();
		
		// The badge's integer value indexes the badge sprite table, so the table must follow the
		// enum's order.
		playerReward.icon = UIResourceManager.BadgesSprites[(int)playerBadge];
		playerReward.RewardTitle = TwitchyDynamicLocalizer.Get(playerBadgeName);
		// A player with the Nothing badge keeps the title and icon but gets no reward items
		// filled.
		if (playerBadge !=  PvpDataManager.Badge.Nothing)
		{
			playerReward.SetItems(rewardItems.Count, delegate(int itemIdx, ItemCell rewardItem) {
				Dictionary<string, object> _reward = (Dictionary<string, object>)rewardItems[itemIdx];
				PartItemCell _rewardItem = (PartItemCell)rewardItem;
				// Each reward is a dictionary with a type string and a value. Only gems and coins
				// set an icon and text; other types keep the cell's existing ones, yet the icon
				// image is enabled either way.
				string rewardType = (string)_reward["type"];
				
				if (rewardType == "gems")
				{
					_rewardItem.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
					_rewardItem.Text = _reward["value"].ToString();	
				}
				else if (rewardType == "coins")
				{
					_rewardItem.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
					_rewardItem.Text = _reward["value"].ToString();		
				}
				
				_rewardItem.IconImage.enabled = true; 
				
				return true;
			});
		}
	}
	
	/// <summary>
	/// Sets the reward data.
	/// </summary>
	/// <param name="playerBadge">Player badge.</param>
	/// <param name="data">Data.</param>
	public void SetRewardData(PvpDataManager.Badge playerBadge, Dictionary<string, object> data)
	{
		TwitchyDebug.UpdateDictionary("Badge", data);
		// Enum.GetNames orders names by their values, so indexing by the badge's integer value
		// assumes values 0, 1, 2 and so on without gaps. The data must hold a list under every
		// name used.
		List<string> badgeNames = new List<string>(Enum.GetNames(typeof(PvpDataManager.Badge)));
		
		SetPlayerReward(playerBadge, (List<object>)data[badgeNames[(int)playerBadge]]);		
		// Dropping the lowest-valued name and reversing lists the rest from highest to lowest;
		// with names A, B, C, D the cells show D, C, B.
		badgeNames.RemoveAt(0);
		badgeNames.Reverse();
		
		rankRewardSetter.ItemContainer.gameObject.SetActive(false);
		rankRewardSetter.SetItems(badgeNames.Count, delegate(int idx, ItemCell item) {
			RankRewardCell rankRewardCell = (RankRewardCell)item;
			List<object> rewardItems = (List<object>)data[badgeNames[idx]];
			// The name is parsed back to the enum to look up the sprite and the requirement
			// numbers.
			PvpDataManager.Badge badge = Util.ParseTo<PvpDataManager.Badge>(badgeNames[idx]);
			
			rankRewardCell.icon = UIResourceManager.BadgesSprites[(int)badge];
			rankRewardCell.RewardTitle = TwitchyDynamicLocalizer.Get(badgeNames[idx]);
			
			string badgeReq;
			int badgeWin;
			int badgeTotal;
			GameDataManager.PvpDataManager.GetBadgeRequirement(badge, out badgeReq, out badgeWin, out badgeTotal);
			// The key is built from the upper-cased badge name, and the localized text receives
			// badgeWin as {0} and badgeTotal as {1}.
			rankRewardCell.Requirement = string.Format(TwitchyDynamicLocalizer.Get("PVP_"+badge.GetName().ToUpper()+"_REQ"), badgeWin, badgeTotal);

			rankRewardCell.SetItems(rewardItems.Count, delegate(int itemIdx, ItemCell rewardItem) {
				Dictionary<string, object> _reward = (Dictionary<string, object>)rewardItems[itemIdx];
				PartItemCell _rewardItem = (PartItemCell)rewardItem;
				string rewardType = (string)_reward["type"];
				
				if (rewardType == "gems")
				{
					_rewardItem.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
					_rewardItem.Text = _reward["value"].ToString();	
				}
				else if (rewardType == "coins")
				{
					_rewardItem.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
					_rewardItem.Text = _reward["value"].ToString();		
				}
				
				_rewardItem.IconImage.enabled = true; 
				
				return true;
			});
			
			// Once the callback reaches the last index, the container is moved back to its origin
			// so the list shows from its start.
			if (idx == badgeNames.Count - 1) {
				rankRewardSetter.ItemContainer.anchoredPosition = Vector2.zero;
			}
			
			return true;
		});
	}
		
	/// <summary>
	/// The top player setter.
	/// </summary>
	[SerializeField]
	protected ItemCellSetter topPlayerSetter;
	
	/// <summary>
	/// The player record.
	/// </summary>
	[SerializeField]
	protected PlayerRecordCell playerRecord;
	
	/// <summary>
	/// The frd player setter.
	/// </summary>
	[SerializeField]
	protected ItemCellSetter frdPlayerSetter;

	/// <summary>
	/// When click the button.
	/// </summary>
	public Action<int> OnClickLeaderboardButton;
	
	/// <summary>
	/// Sets the leaderboard.
	/// </summary>
	/// <param name="_leaderboardData">_leaderboard data.</param>
	/// <param name="_playerRecord">_player record.</param>
	/// <param name="_playerInfo">_player info.</param>
	public void SetLeaderboard
	(
		List<object> _leaderboardData, 
		Dictionary<string, object> _playerRecord, 
		Dictionary<string, object> _playerInfo
	)
	{
		// The player's record is refreshed on every call, before the early return below.
		SetPlayerRecord(_playerRecord, _playerInfo);
		// The flag is set only after a successful avatar icon load, so a failed load lets the next
		// call retry, while calls after success skip the list and its new data.
		if (isLeaderboardReady) return;
		ResourcesManager.LoadAvatarIcon(delegate(bool success) {
			if (success)
			{
				isLeaderboardReady = true;

				topPlayerSetter.SetItems(_leaderboardData.Count, delegate(int idx, ItemCell item) {
					PlayerRecordCell playerRecordCell = (PlayerRecordCell)item;
					
					Dictionary<string, object> _data = (Dictionary<string, object>)_leaderboardData[idx];
					Dictionary<string, object> _info = (Dictionary<string, object>)((Dictionary<string, object>)_data["info"]);

					int rank = Convert.ToInt32(_data["rank"]);
					int total = Convert.ToInt32(_data["total"]);
					int rankingPts = Convert.ToInt32(_data["rankingPts"]);
					int wins = Convert.ToInt32(_data["wins"]);
					
					PvpDataManager.Badge badge = GameDataManager.PvpDataManager.GetBadgeIdx(rankingPts, rank, total);
					
					playerRecordCell.icon = UIResourceManager.BadgesSprites[(int)badge];
					// Ranks here are zero-based, so a rank of 0 shows as No.1.
					playerRecordCell.Text = "No." + (rank + 1).ToString();
					// N0 groups thousands with no decimals: 12345 becomes 12,345 under a culture
					// using comma separators.
					playerRecordCell.Score = string.Format("{0:N0}", rankingPts);
					playerRecordCell.Win = wins.ToString();
					playerRecordCell.PlayerName = (string)_info["name"];
					playerRecordCell.AvatarImage.sprite = ResourcesManager.GetIcon((string)_info["avatarId"]);
					// Linked identities are optional; when present, the first one's identity is
					// passed with the avatar image for a profile picture.
					if (_info.ContainsKey("otherIds")) SetOtherIdAvatar((List<object>)_info["otherIds"], playerRecordCell.AvatarImage);

					// The cell index is bound here so a click reports that row's index through
					// OnClickLeaderboardButton.
					playerRecordCell.SetupButtonListener(idx, handleOnClickLeaderboardCellSubBtns);
					
					return true;
				});
			}
		});
	}
	
	/// <summary>
	/// Sets the other id avatar.
	/// </summary>
	/// <param name="otherIds">Other identifiers.</param>
	/// <param name="avatarImage">Avatar image.</param>
	private void SetOtherIdAvatar(List<object> otherIds, Image avatarImage)
	{
		// An empty list leaves the avatar as the caller set it.
		if (otherIds.Count > 0) {
			Dictionary<string, object> add1 = (Dictionary<string, object>)otherIds[0];
			
			string type = (string)add1["identity"];
			FacebookManager.SetProfilePicture(type, avatarImage);	
		}
	}
	
	/// <summary>
	/// The is leaderboard ready.
	/// </summary>
	private bool isLeaderboardReady;
	/// <summary>
	/// Handles the on click leaderboard cell sub bt.
	/// </summary>
	/// <param name="_idx">_idx.</param>
	/// <param name="cell">Cell.</param>
	protected void handleOnClickLeaderboardCellSubBtns(int _idx, PlayerRecordCell cell)
	{
		if (OnClickLeaderboardButton != null) OnClickLeaderboardButton(_idx);
	}
	
	/// <summary>
	/// Sets the player record.
	/// </summary>
	/// <param name="_data">_data.</param>
	/// <param name="_info">_info.</param>
	private void SetPlayerRecord(Dictionary<string, object> _data, Dictionary<string, object> _info)
	{
		// Without both dictionaries the record cell is hidden.
		if (_data != null && _info != null)
		{
			Dictionary<string, object> data = _data;
			
			int rank = Convert.ToInt32(data["rank"]);
			int total = Convert.ToInt32(data["total"]);
			int rankingPts = Convert.ToInt32(data["rankingPts"]);
			int wins = Convert.ToInt32(data["wins"]);
			
			PvpDataManager.Badge badge = GameDataManager.PvpDataManager.GetBadgeIdx(rankingPts, rank, total);
			
			playerRecord.icon = UIResourceManager.BadgesSprites[(int)badge];
			if (rank < 0) {
				// A negative rank disables the cell component and keeps its earlier rank text.
				playerRecord.enabled = false;
			} else {
				playerRecord.enabled = true;
				playerRecord.Text = "No." + rank.ToString();
			}
			
			playerRecord.Score = string.Format("{0:N0}", rankingPts);
			playerRecord.Win = wins.ToString();
			playerRecord.PlayerName = (string)_info["name"];
			UIResourceManager.SetAvatarIcon((string)_info["avatarId"], playerRecord.AvatarImage);
			if (FacebookManager.IsLoggedIn) {
				// When logged in, the sprite from this callback replaces the avatar set just above
				// once it arrives.
				FacebookManager.GetPlayerProfilePicture(delegate(Sprite sp) {
					playerRecord.AvatarImage.sprite = sp;
				});
			}
			
			playerRecord.gameObject.SetActive(true);
		}	else {
			playerRecord.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected override void OnEnable ()
	{
		base.OnEnable();
		FlurryTopManager.LogEnterPage("Race Select", "Pvp Reward");
	}
}
