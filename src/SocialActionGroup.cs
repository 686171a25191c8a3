/*
 * Social screen actions that share one tabbed group page. SocialGroupAction adds that page when
 * the group is first entered, keeps its panel in a static field and switches the group's action
 * when a tab is clicked. AddFriendsAction handles received requests, suggested players and a
 * friend-code search that chains an input pop panel, a loader and a result pop panel.
 * FriendsAction loads friends, requests, random players and avatar icons in sequence behind a
 * loader, then handles gifting and removing friends or sent requests. Each action subscribes its
 * handlers on first page entry and unsubscribes them in atBeginLeave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MiniJSON;

using Twitchy;
using Twitchy.Localization;
using Twitchy.Android;
using Twitchy.NGUIExtensions;

using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class AddFriendsAction : SocialGroupAction
{
	private SocialAddFriendPanel addFriendPanel;

	/// <summary>
	/// Rejects the player's own code, and any code whose length differs from it, before searching;
	/// both cases show a popup and add no loader. The search starts from the callback passed to
	/// addPage. The result panel opens only on success, while the loader is removed either way.
	/// </summary>
	protected void searchingFriend(string _friendToSearch)
	{
		if (_friendToSearch == GameDataManager.PlayerDataManager.FriendCode)
        {
			PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("ADD_SELF_ERROR"));
			return;
        }
		else if (_friendToSearch.Length != GameDataManager.PlayerDataManager.FriendCode.Length)
        {
			PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FRIENDCODE_FORMAT_ERROR"));
			return;
        }

		addPage(MainUIController.PageEnum.Loader, null,
			() =>
			{
			    SocialAPIHandler.SearchPlayerByFriendCode(_friendToSearch, (bool success, Dictionary<string, object> infoData) =>
			    {
					if (success == true)
			        {
						popSearchFriendResultPopPanel(_friendToSearch, infoData);
					}
					removePage(MainUIController.PageEnum.Loader);
			    });
			});
	}

	protected void popSearchFriendPopPanel()
	{
		// Declared as null first so the lambda can refer to itself. It unsubscribes from both the
		// dim background and the back button before removing the pop panel, so either way of
		// closing leaves no stale handler.
		System.Action popPanelBack = null;
		popPanelBack = ()=>{
			((PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground)).OnClickDimBackground -= popPanelBack;
			((SocialSearchFriendPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialSearchFriendPopPanel)).OnClickBackButton -= popPanelBack;
			removePage(MainUIController.PageEnum.SocialSearchFriendPopPanel);
		};

		addPage(MainUIController.PageEnum.SocialSearchFriendPopPanel,
			() =>
			{
				SocialSearchFriendPopPanel searchFriendUI = (SocialSearchFriendPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialSearchFriendPopPanel);
				PopPanelDimBackgroundPanel popBack = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);

				popBack.OnClickDimBackground += popPanelBack;
				searchFriendUI.OnClickBackButton += popPanelBack;

				// Submitting detaches the close handlers and removes the pop panel. Only then, in
				// the removal callback, does it start the search, so the loader and result panels
				// open after the input panel is gone.
				searchFriendUI.OnSearch = (string _friendToSearch) =>{
					popBack.OnClickDimBackground -= popPanelBack;
					searchFriendUI.OnClickBackButton -= popPanelBack;
					removePage(MainUIController.PageEnum.SocialSearchFriendPopPanel,  ()=>{
						searchingFriend(_friendToSearch);
					});
				};
			}
		);
	}

	/// <summary>
	/// Uses the same self-unsubscribing close pattern as the search pop panel. The add and home
	/// handlers are removed before being added, so reopening the result panel for another search
	/// leaves one subscription each.
	/// </summary>
	protected void popSearchFriendResultPopPanel(string _friendToSearch, Dictionary<string, object> infoData)
	{
		System.Action popPanelBack = null;
		popPanelBack = ()=>{
			((PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground)).OnClickDimBackground -= popPanelBack;
			((SocialSearchFriendResultPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialSearchFriendResultPopPanel)).OnClickBackButton -= popPanelBack;
			removePage(MainUIController.PageEnum.SocialSearchFriendResultPopPanel);
		};

		addPage(MainUIController.PageEnum.SocialSearchFriendResultPopPanel,
			() =>
			{
				SocialSearchFriendResultPopPanel searchFriendUI = (SocialSearchFriendResultPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialSearchFriendResultPopPanel);
				PopPanelDimBackgroundPanel popBack = (PopPanelDimBackgroundPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PopPanelDimBackground);

				searchFriendUI.PlayAnimation(0, true);

				popBack.OnClickDimBackground += popPanelBack;
				searchFriendUI.OnClickBackButton += popPanelBack;
				searchFriendUI.OnClickAddPlayer -= HandleOnClickAddFriend;
				searchFriendUI.OnClickAddPlayer += HandleOnClickAddFriend;
				searchFriendUI.OnClickPlayerHome -= HandleOnClickFriendHome;
				searchFriendUI.OnClickPlayerHome += HandleOnClickFriendHome;

				searchFriendUI.SetFriendData(_friendToSearch, infoData);
				searchFriendUI.PlayViewEnterAnimation();
			}
		);
	}

	/// <summary>
	/// Handlers are added with += here and taken off again in atBeginLeave, so they do not pile up
	/// across entries.
	/// </summary>
	protected override void firstPageEntering()
	{

		addFriendPanel = (SocialAddFriendPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialAddFriend);
		addFriendPanel.OnEnterAnimComplete += HandleOnPanelEnterAnimationEnd;
		addFriendPanel.OnClickAddPlayer += HandleOnClickAddFriend;
		addFriendPanel.OnClickPlayerHome += HandleOnClickFriendHome;
		addFriendPanel.OnClickRemovePlayer += HandleOnClickRemoveFriend;
		addFriendPanel.OnClickAcceptPlayer += HandleOnClickAcceptFriend;
		addFriendPanel.OnClickPanelButton += HandleOnClickPanelButton;

		// The entry animation starts after the handlers are subscribed; the panel's data is filled
		// only when OnEnterAnimComplete fires, not here.
		addFriendPanel.PlayAnimation(0, true);
		addFriendPanel.PlayViewEnterAnimation();

		base.firstPageEntering();
	}

	protected override void atBeginLeave(string _executingEvent)
	{
		addFriendPanel.OnEnterAnimComplete -= HandleOnPanelEnterAnimationEnd;
		addFriendPanel.OnClickAddPlayer -= HandleOnClickAddFriend;
		addFriendPanel.OnClickPlayerHome -= HandleOnClickFriendHome;
		addFriendPanel.OnClickRemovePlayer -= HandleOnClickRemoveFriend;
		addFriendPanel.OnClickAcceptPlayer -= HandleOnClickAcceptFriend;
		addFriendPanel.OnClickPanelButton -= HandleOnClickPanelButton;
		base.atBeginLeave(_executingEvent);
	}

	private void HandleOnPanelEnterAnimationEnd()
	{
		addFriendPanel.SetData(GameDataManager.SocialManager.ReceivedRequestsList, GameDataManager.SocialManager.RandomPlayerList);
	}

	/// <summary>
	/// Null or empty codes are ignored. On success the entry is dropped from the add-friend panel;
	/// the search result pop panel's add button also routes here.
	/// </summary>
	private void HandleOnClickAddFriend(string friendCode)
	{
		if (!Util.IsNullOrEmpty(friendCode))
		{
			addPage(MainUIController.PageEnum.Loader, null,
			        () =>
			        {
				SocialAPIHandler.SendFriendRequest(friendCode, (bool success) =>
				{
					if (success == true)
					{
						addFriendPanel.RemoveFriendInfo(friendCode);
					}
					removePage(MainUIController.PageEnum.Loader);
				});
			});	
		}
	}

	/// <summary>
	/// Takes the request ID from the cached received-requests list; a null list or a code not in it
	/// does nothing. On success the entry is dropped from the panel, and the loader is removed
	/// either way.
	/// </summary>
	private void HandleOnClickRemoveFriend(string friendCode)
	{
		if (GameDataManager.SocialManager.ReceivedRequestsList != null && GameDataManager.SocialManager.ReceivedRequestsList.ContainsKey(friendCode))
		{
			Dictionary<string, object> friendInfo = (Dictionary<string, object>)GameDataManager.SocialManager.ReceivedRequestsList[friendCode];
			string requestId = (string)friendInfo["requestId"];
			addPage(MainUIController.PageEnum.Loader, null,
			        () =>
			        {
				SocialAPIHandler.RejectFriendRequest(friendCode, requestId, (bool success) =>
				{
					if (success == true)
					{
						addFriendPanel.RemoveFriendInfo(friendCode);
					}
					removePage(MainUIController.PageEnum.Loader);
				});
			});	
		}
	}

	private void HandleOnClickFriendHome(string friendCode)
	{
	}

	/// <summary>
	/// Same lookup and loader flow as HandleOnClickRemoveFriend, but it calls AcceptFriendRequest.
	/// </summary>
	private void HandleOnClickAcceptFriend(string friendCode)
	{
		if (GameDataManager.SocialManager.ReceivedRequestsList != null && GameDataManager.SocialManager.ReceivedRequestsList.ContainsKey(friendCode))
		{
			Dictionary<string, object> friendInfo = (Dictionary<string, object>)GameDataManager.SocialManager.ReceivedRequestsList[friendCode];
			string requestId = (string)friendInfo["requestId"];
			addPage(MainUIController.PageEnum.Loader, null,
			        () =>
			        {
				SocialAPIHandler.AcceptFriendRequest(friendCode, requestId, (bool success) =>
				{
					if (success == true)
					{
						addFriendPanel.RemoveFriendInfo(friendCode);
					}
					removePage(MainUIController.PageEnum.Loader);
				});
			});	
		}
	}

	/// <summary>
	/// Only button 0 (search) is handled; other indexes do nothing.
	/// </summary>
	protected void HandleOnClickPanelButton(int _idx)
	{
		if (_idx == 0)	//Search
        {
			popSearchFriendPopPanel();
        }
	}
}

[ActionCategory("GameUI")]
public class FriendsAction : SocialGroupAction
{
	protected Dictionary<string, Dictionary<string, object>> playerPartDictDict;
	protected Dictionary<PartsType, List<string>> playerPartsTypeList;

	private SocialFriendPanel friendPanel;

	/// <summary>
	/// Loads four items in order by calling itself with the next index from each API callback:
	/// friend list, friend requests, random players, then avatar icons. Success flags are ignored,
	/// so a failed step still moves on. Example: starting at 0, after four callbacks _loadItemIdx
	/// is 4, and the default case runs _callback if it is not null.
	/// </summary>
	protected override void pageLoading (int _loadItemIdx, Action _callback, Action<float> _completionRatioCallback)
	{
		switch(_loadItemIdx)
		{
		case 0:
			SocialAPIHandler.GetFriendList((bool _isSuccess) =>{
				pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
			});
			break;
		case 1:
			SocialAPIHandler.GetFriendRequests((bool _isSuccess) =>{
				pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
			});
			break;
		case 2:
			//Here use == null and Count == 0
			if (GameDataManager.SocialManager.RandomPlayerList == null || GameDataManager.SocialManager.RandomPlayerList.Count == 0)
			{
				SocialAPIHandler.GetRandomPlayer((bool _isSuccess) =>{
					pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
				});
			}
			else
			{
				pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
			}
			break;
		case 3:
			ResourcesManager.LoadAvatarIcon((bool success) =>{
				pageLoading (_loadItemIdx + 1, _callback, _completionRatioCallback);
			});
			break;
		default:
			if (_callback != null)
				_callback();
			break;
		}
	}

	/// <summary>
	/// Adds the loader, runs the load chain from the addPage callback and removes the loader when
	/// the chain ends. Data is set here or in the enter animation handler, whichever finds
	/// SentRequestsList non-null; both check DataReady before calling SetData.
	/// </summary>
	protected override void groupFirstPageEntering()
	{
		addPage(MainUIController.PageEnum.Loader, null, ()=>{
			pageLoading(()=>{
				if (GameDataManager.SocialManager.SentRequestsList != null && friendPanel.DataReady == false)
				{
					friendPanel.SetData(GameDataManager.SocialManager.SentRequestsList, GameDataManager.SocialManager.FriendList);
				}
				removePage(MainUIController.PageEnum.Loader);
				
			}, null);
		});

		base.groupFirstPageEntering();
	}

	protected override void firstPageEntering()
	{
		friendPanel = (SocialFriendPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialFriend);

		friendPanel.OnEnterAnimComplete += HandleOnPanelEnterAnimationEnd;

		friendPanel.PlayAnimation(0, true);
		friendPanel.PlayViewEnterAnimation();

		friendPanel.OnClickGiftPlayer += HandleOnClickGiftFriend;
		friendPanel.OnClickPlayerHome += HandleOnClickFriendHome;
		friendPanel.OnClickRemovePlayer += HandleOnClickRemoveFriend;

		base.firstPageEntering();
	}

	protected override void atBeginLeave(string _executingEvent)
	{
		friendPanel.OnEnterAnimComplete -= HandleOnPanelEnterAnimationEnd;
		friendPanel.OnClickGiftPlayer -= HandleOnClickGiftFriend;
		friendPanel.OnClickPlayerHome -= HandleOnClickFriendHome;
		friendPanel.OnClickRemovePlayer -= HandleOnClickRemoveFriend;
		base.atBeginLeave(_executingEvent);
	}

	/// <summary>
	/// Needs the friendId from the cached friend list; codes not in it do nothing. On success the
	/// shown gift expiry is set to one day from now in UTC, so a gift sent at 10:00 UTC shows 10:00
	/// UTC the next day.
	/// </summary>
	private void HandleOnClickGiftFriend(string friendCode)
	{
		if (GameDataManager.SocialManager.FriendList != null && GameDataManager.SocialManager.FriendList.ContainsKey(friendCode))
		{
			Dictionary<string, object> friendInfo = (Dictionary<string, object>)GameDataManager.SocialManager.FriendList[friendCode];
			string friendId = (string)friendInfo["friendId"];

			addPage(MainUIController.PageEnum.Loader, null,
			        ()=>{
				SocialAPIHandler.SendGiftPoints(friendCode, friendId, (bool success) =>
				{
					if (success == true)
					{
						friendPanel.SetGiftExpireTime(friendCode, DateTime.UtcNow.AddDays(1));
					}
					removePage(MainUIController.PageEnum.Loader);
				});
			});
		}
	}

	private void HandleOnClickFriendHome(string friendCode)
	{
		
	}

	/// <summary>
	/// A code in the sent-requests list cancels that request through RejectFriendRequest with no
	/// confirmation. Otherwise, a code in the friend list asks for Yes/No confirmation, naming the
	/// friend from profile["name"], before RemoveFriend runs. Codes in neither list do nothing, and
	/// a No answer adds no loader.
	/// </summary>
	private void HandleOnClickRemoveFriend(string friendCode)
	{
		if (GameDataManager.SocialManager.SentRequestsList != null && GameDataManager.SocialManager.SentRequestsList.ContainsKey(friendCode))
		{
			Dictionary<string, object> friendInfo = (Dictionary<string, object>)GameDataManager.SocialManager.SentRequestsList[friendCode];
			string requestId = (string)friendInfo["requestId"];

			addPage(MainUIController.PageEnum.Loader, null,
			        () =>
			        {
				SocialAPIHandler.RejectFriendRequest(friendCode, requestId, (bool success) =>
				{
					if (success == true)
					{
						friendPanel.RemoveFriendInfo(friendCode);
					}
					removePage(MainUIController.PageEnum.Loader);
				});
			});
		}
		else if (GameDataManager.SocialManager.FriendList != null && GameDataManager.SocialManager.FriendList.ContainsKey(friendCode))
		{
			Dictionary<string, object> friendInfo = (Dictionary<string, object>)GameDataManager.SocialManager.FriendList[friendCode];
			string friendId = (string)friendInfo["friendId"];
			Dictionary<string, object> profile = (Dictionary<string, object>)friendInfo["profile"];

			PopupPanel socialisedPopup = PopupController.AddConfirmPopup(String.Empty, String.Format(TwitchyDynamicLocalizer.Get("DELETE_FRIEND_COMFIRM"), (string)profile["name"]), TwitchyDynamicLocalizer.Get("Yes"), TwitchyDynamicLocalizer.Get("No"));
			socialisedPopup.onResponded = ( PopupPanel.ResponseEnum _response ) =>
			{
				if (_response == PopupPanel.ResponseEnum.Yes)
				{
					addPage(MainUIController.PageEnum.Loader, null,
					        ()=> {
						SocialAPIHandler.RemoveFriend(friendCode, friendId, (bool success) =>
						{
							if (success == true)
							{
								friendPanel.RemoveFriendInfo(friendCode);
							}
							removePage(MainUIController.PageEnum.Loader);
						});
					});
				}
			};
		}
	}

	private void HandleOnPanelEnterAnimationEnd()
	{
		if (GameDataManager.SocialManager.SentRequestsList != null && friendPanel.DataReady == false)
		{
			friendPanel.SetData(GameDataManager.SocialManager.SentRequestsList, GameDataManager.SocialManager.FriendList);
		}
	}
}

[ActionCategory("GameUI")]
public class SocialGroupAction : TwitchyGroupedAction
{
	/// <summary>
	/// Static, so every social action shares the one group panel that is assigned when the group
	/// page is added.
	/// </summary>
	protected static SocialGroupPanel socialGroupPanel;

	/// <summary>
	/// Highlights the clicked tab, then switches to the group action at the same index while
	/// leaving the title unchanged.
	/// </summary>
	protected void handleOnClickTab(int _idx)
	{
		socialGroupPanel.ChangeSelectedTab(_idx);
		changeGroupAction(_idx, MainUIController.ChangePanelSubmission.ChangeActionFlag.IgnoreTitle);
	}

	/// <summary>
	/// Subscribes the tab handler after the base call. atBeginLeave removes it before its own base
	/// call, so each entry holds one subscription.
	/// </summary>
	protected override void firstPageEntering()
	{
		base.firstPageEntering();
		socialGroupPanel.OnClickTab += handleOnClickTab;
	}

	protected override void atBeginLeave(string _executingEvent)
	{
		socialGroupPanel.OnClickTab -= handleOnClickTab;
		base.atBeginLeave(_executingEvent);
	}

	/// <summary>
	/// Tab 0 is selected when the group page is added. Gift points are shown in the player info bar
	/// while in the group, and groupLeaving switches the bar back to stamina.
	/// </summary>
	protected override void groupFirstPageEntering()
	{
		addGroupPage(MainUIController.PageEnum.SocialGroup, () =>
			{
				socialGroupPanel = (SocialGroupPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.SocialGroup);
				socialGroupPanel.ChangeSelectedTab(0);
				socialGroupPanel.PlayViewEnterAnimation();
			}
		);

		MenuPairManager.PlayerInfo.ShowGiftPoints(GameDataManager.PlayerDataManager.GetCurrency(StoreDataManager.Currency.giftpoints));

		base.groupFirstPageEntering();
	}

	protected override void groupLeaving()
	{
		MenuPairManager.PlayerInfo.ChangeTicketType(TicketTimer.TicketTypeEnum.Stamina);
		base.groupLeaving();
	}
}
