/*
 * Shows a divided scrolling list of sent friend requests followed by current friends, with a gift
 * timer on each friend, and raises home, remove and gift events with the clicked player's code.
 * SetData puts the sent request keys and then the friend keys into friendCodeList. Each cell's
 * index therefore doubles as its position in that list for the click handler, RemoveFriendInfo and
 * SetGiftExpireTime. DataReady becomes true only at the end of SetData, after all four section
 * callbacks are registered.
 */
using System;
using System.Collections.Generic;
using ListScrollerCollections;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SocialFriendPanel : UIPanelView
{
    public Action<string> OnClickPlayerHome;
    public Action<string> OnClickRemovePlayer;
    public Action<string> OnClickGiftPlayer;

    [SerializeField]
    protected DividedItemCellSetter friendCellSetter;
    [SerializeField]
    protected ScrollRectItemListener scrollRectItemListener;

    /// <summary>
    /// Codes in display order, sent requests first; created in SetData, which must run before any
    /// lookup by code.
    /// </summary>
    private List<string> friendCodeList;

    /// <summary>
    /// Nothing in this class sets it back to false once SetData has finished.
    /// </summary>
    private bool dataReady = false;
    public bool DataReady
    {
        get { return dataReady; }
    }

    public void SetData(Dictionary<string, object> sentRequestsList, Dictionary<string, object> currentFriendList)
    {
        friendCodeList = new List<string>();
        // Null lists are skipped only while collecting codes; the SetItems and AddItems calls
        // below read Count on both lists, so both must be non-null here.
        if (sentRequestsList != null)
        {
            friendCodeList.AddRange(sentRequestsList.Keys);
        }
        if (currentFriendList != null)
        {
            friendCodeList.AddRange(currentFriendList.Keys);
        }

        friendCellSetter.AddDivider((idx, item) =>
        {
            ItemTextCell itemText = (ItemTextCell)item;
            itemText.Text = TwitchyDynamicLocalizer.Get("SENT_REQ");
            return true;
        });

        friendCellSetter.SetItems(sentRequestsList.Count, (idx, item) =>
        {
            // Sent request entries keep the player fields under a nested "profile" dictionary.
            Dictionary<string, object> friendInfo = (Dictionary<string, object>)sentRequestsList[friendCodeList[idx]];
            Dictionary<string, object> profile = (Dictionary<string, object>)friendInfo["profile"];

            FriendInfoCell friendItem = (FriendInfoCell)item;
            friendItem.PlayerName = (string)profile["name"];
            friendItem.Level = GameDataManager.PlayerDataManager.GetLevel(Convert.ToInt32(profile["exp"])).ToString();
            friendItem.icon = ResourcesManager.GetIcon((string)profile["avatarId"]);
            if (profile.ContainsKey("otherIds"))
            {
                SetOtherIdAvatar((List<object>)profile["otherIds"], friendItem.IconImage);
            }
            // Sent requests use the Waiting button mode and friends below use InList; the handler
            // here reacts only to Home, Remove and Gift.
            friendItem.SetButtonListener(FriendInfoCell.ButtonMode.Waiting, idx, HandeleOnClickPlayerButton);

            scrollRectItemListener.AddItem(item.GetComponent<ScrollRectItem>());
            if (idx == sentRequestsList.Count - 1)
            {
                scrollRectItemListener.EnableItems();
            }
            return true;
        });

        friendCellSetter.AddDivider((idx, item) =>
        {
            ItemTextCell itemText = (ItemTextCell)item;
            itemText.Text = TwitchyDynamicLocalizer.Get("FRIEND");
            return true;
        });

        friendCellSetter.AddItems(currentFriendList.Count, (idx, item) =>
        {
            // Friend cells are numbered from zero, so the sent count is added: with 2 sent
            // requests, friend idx 0 reads friendCodeList[2].
            int listIdx = idx + sentRequestsList.Count;

            TwitchyDebug.Log("friendCellSetter.AddItems:" + friendCodeList[listIdx]);
            // Friend entries also hold "profile", with giftTime beside it at the top level.
            Dictionary<string, object> friendGameplayInfo = (Dictionary<string, object>)currentFriendList[friendCodeList[listIdx]];
            Dictionary<string, object> profile = (Dictionary<string, object>)friendGameplayInfo["profile"];

            FriendInfoCell friendItem = (FriendInfoCell)item;
            friendItem.PlayerName = (string)profile["name"];
            friendItem.Level = GameDataManager.PlayerDataManager.GetLevel(Convert.ToInt32(profile["exp"])).ToString();
            friendItem.icon = ResourcesManager.GetIcon((string)profile["avatarId"]);
            if (profile.ContainsKey("otherIds"))
            {
                SetOtherIdAvatar((List<object>)profile["otherIds"], friendItem.IconImage);
            }
            friendItem.SetButtonListener(FriendInfoCell.ButtonMode.InList, listIdx, HandeleOnClickPlayerButton);

            // giftTime is parsed from a string and the timer is set to one day after it; a missing
            // key or a string that cannot be parsed throws here.
            DateTime dateTime = Convert.ToDateTime((string)friendGameplayInfo["giftTime"]);
            friendItem.SetGiftTimer(dateTime.AddDays(1));

            scrollRectItemListener.AddItem(item.GetComponent<ScrollRectItem>());
            // The scroll listener is enabled once the cell with the last friend index has been set
            // up.
            if (idx == currentFriendList.Count - 1)
            {
                scrollRectItemListener.EnableItems();
            }
            return true;
        });

        dataReady = true;
    }

    /// <summary>
    /// Uses only the identity of the first otherIds entry; an empty list keeps the icon set from
    /// avatarId.
    /// </summary>
    private void SetOtherIdAvatar(List<object> otherIds, Image avatarImage)
    {
        if (otherIds.Count > 0)
        {
            Dictionary<string, object> otherId = (Dictionary<string, object>)otherIds[0];
            string identity = (string)otherId["identity"];
            FacebookManager.SetProfilePicture(identity, avatarImage);
        }
    }

    /// <summary>
    /// Hides the cell and unregisters it from the scroll listener but leaves friendCodeList
    /// untouched, so the other cells' indexes do not shift; unknown codes do nothing.
    /// </summary>
    public void RemoveFriendInfo(string code)
    {
        int idx = friendCodeList.IndexOf(code);
        if (idx != -1)
        {
            ItemCell cellItem = friendCellSetter.GetItem(idx);
            cellItem.gameObject.SetActive(false);
            scrollRectItemListener.RemoveItem(cellItem.GetComponent<ScrollRectItem>());
        }
    }

    /// <summary>
    /// Replaces the timer on a shown cell; the found cell is cast to FriendInfoCell, and codes that
    /// are not in the list are ignored.
    /// </summary>
    public void SetGiftExpireTime(string code, DateTime expireTime)
    {
        int idx = friendCodeList.IndexOf(code);
        if (idx != -1)
        {
            ItemCell item = friendCellSetter.GetItem(idx);
            ((FriendInfoCell)item).SetGiftTimer(expireTime);
        }
    }

    /// <summary>
    /// Turns the cell index back into a code; events without a subscriber are skipped, and other
    /// button kinds such as Add or Accept throw ArgumentOutOfRangeException.
    /// </summary>
    private void HandeleOnClickPlayerButton(int idx, FriendInfoCell.ButtonIdx btnIdx)
    {
        switch (btnIdx)
        {
            case FriendInfoCell.ButtonIdx.Home:
                if (OnClickPlayerHome != null)
                {
                    OnClickPlayerHome(friendCodeList[idx]);
                }
                break;
            case FriendInfoCell.ButtonIdx.Remove:
                if (OnClickRemovePlayer != null)
                {
                    OnClickRemovePlayer(friendCodeList[idx]);
                }
                break;
            case FriendInfoCell.ButtonIdx.Gift:
                if (OnClickGiftPlayer != null)
                {
                    OnClickGiftPlayer(friendCodeList[idx]);
                }
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}
