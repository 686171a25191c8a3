/*
 * Shows one searched player in a single FriendInfoCell and turns its button clicks into events
 * that carry the searched code. SetFriendData must run before any click, because it stores that
 * code and attaches the handler.
 */
using System;
using System.Collections.Generic;
using Twitchy.Localization;
using Twitchy.UI;
using UnityEngine;
using UnityEngine.UI;

public class SocialSearchFriendResultPopPanel : UIPanelView
{
    public Action<string> OnClickPlayerHome;
    public Action<string> OnClickAddPlayer;
    public Action<string> OnClickRemovePlayer;
    public Action<string> OnClickAcceptPlayer;

    protected string friendToSearch;

    [SerializeField]
    protected FriendInfoCell friendInfoCell;

    public void SetFriendData(string _friendToSearch, Dictionary<string, object> playerData)
    {
        friendToSearch = _friendToSearch;
        // Here playerData holds name, exp and avatarId at the top level, without a nested profile.
        friendInfoCell.PlayerName = (string)playerData["name"];
        friendInfoCell.Level = GameDataManager.PlayerDataManager.GetLevel(Convert.ToInt32(playerData["exp"])).ToString();
        friendInfoCell.icon = ResourcesManager.GetIcon((string)playerData["avatarId"]);
        // Index 0 is passed because there is only one cell; the handler ignores it and uses
        // friendToSearch.
        friendInfoCell.SetButtonListener(FriendInfoCell.ButtonMode.New, 0, HandeleOnClickPlayerButton);
    }

    /// <summary>
    /// Events without a subscriber are skipped; a button kind not listed here, such as Gift, throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void HandeleOnClickPlayerButton(int idx, FriendInfoCell.ButtonIdx btnIdx)
    {
        switch (btnIdx)
        {
            case FriendInfoCell.ButtonIdx.Home:
                if (OnClickPlayerHome != null)
                {
                    OnClickPlayerHome(friendToSearch);
                }
                break;
            case FriendInfoCell.ButtonIdx.Add:
                if (OnClickAddPlayer != null)
                {
                    OnClickAddPlayer(friendToSearch);
                }
                break;
            case FriendInfoCell.ButtonIdx.Remove:
                if (OnClickRemovePlayer != null)
                {
                    OnClickRemovePlayer(friendToSearch);
                }
                break;
            case FriendInfoCell.ButtonIdx.Accept:
                if (OnClickAcceptPlayer != null)
                {
                    OnClickAcceptPlayer(friendToSearch);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
