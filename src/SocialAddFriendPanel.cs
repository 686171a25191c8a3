/*
 * Fills a divided scrolling list with two sections, received friend requests and then recommended
 * players, and turns button clicks on those cells into events that carry the player's code.
 * SetData builds friendCodeList with the received keys first and the recommended keys after them.
 * That makes each cell's index also its position in friendCodeList, and the click handler and
 * RemoveFriendInfo both rely on this. Each cell is registered with the scroll listener as it is
 * set up, and the listener is enabled when a section's last cell is filled. SetData must run
 * before RemoveFriendInfo or any click, because it creates friendCodeList.
 */
using System;
using System.Collections.Generic;
using ListScrollerCollections;
using Twitchy.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SocialAddFriendPanel : UIPanelView
{
    public Action<string> OnClickPlayerHome;
    public Action<string> OnClickAddPlayer;
    public Action<string> OnClickRemovePlayer;
    public Action<string> OnClickAcceptPlayer;

    [SerializeField]
    protected DividedItemCellSetter friendCellSetter;
    [SerializeField]
    protected ScrollRectItemListener scrollRectItemListener;

    /// <summary>
    /// Player codes in display order, received request keys and then recommended player keys; a new
    /// list is made on every SetData call.
    /// </summary>
    private List<string> friendCodeList;

    public void SetData(Dictionary<string, object> receivedRequestsList, Dictionary<string, object> randomPlayerList)
    {
        friendCodeList = new List<string>();
        if (receivedRequestsList != null)
        {
            friendCodeList.AddRange(receivedRequestsList.Keys);
        }
        if (randomPlayerList != null)
        {
            friendCodeList.AddRange(randomPlayerList.Keys);
        }

        // Divider and item callbacks are registered in the order the sections appear: received
        // heading, received cells, recommended heading, recommended cells.
        friendCellSetter.AddDivider((idx, item) =>
        {
            ItemTextCell itemText = (ItemTextCell)item;
            itemText.Text = TwitchyDynamicLocalizer.Get("RECEIVED_REQ");
            return true;
        });

        if (receivedRequestsList != null)
        {
            friendCellSetter.SetItems(receivedRequestsList.Count, (idx, item) =>
            {
                // Received request entries keep the player fields under a nested "profile"
                // dictionary, while recommended entries below hold them at the top level.
                Dictionary<string, object> friendInfo = (Dictionary<string, object>)receivedRequestsList[friendCodeList[idx]];
                Dictionary<string, object> profile = (Dictionary<string, object>)friendInfo["profile"];

                FriendInfoCell friendItem = (FriendInfoCell)item;
                friendItem.PlayerName = (string)profile["name"];
                friendItem.Level = GameDataManager.PlayerDataManager.GetLevel(Convert.ToInt32(profile["exp"])).ToString();
                friendItem.icon = ResourcesManager.GetIcon((string)profile["avatarId"]);
                if (profile.ContainsKey("otherIds"))
                {
                    SetOtherIdAvatar((List<object>)profile["otherIds"], friendItem.IconImage);
                }
                friendItem.SetButtonListener(FriendInfoCell.ButtonMode.Pending, idx, HandeleOnClickPlayerButton);

                scrollRectItemListener.AddItem(item.GetComponent<ScrollRectItem>());
                // The scroll listener is enabled once the cell with the last received index has
                // been set up.
                if (idx == receivedRequestsList.Count - 1)
                {
                    scrollRectItemListener.EnableItems();
                }
                return true;
            });
        }

        friendCellSetter.AddDivider((idx, item) =>
        {
            ItemTextCell itemText = (ItemTextCell)item;
            itemText.Text = TwitchyDynamicLocalizer.Get("RECOMMEND");
            return true;
        });

        if (randomPlayerList != null)
        {
            friendCellSetter.AddItems(randomPlayerList.Count, (idx, item) =>
            {
                // Recommended cells count from zero, so the received count is added to find their
                // place in friendCodeList: with 3 received requests, recommended idx 0 reads
                // friendCodeList[3]; with a null received list the offset is 0.
                int listIdx = idx + (receivedRequestsList != null ? receivedRequestsList.Count : 0);

                Dictionary<string, object> playerInfo = (Dictionary<string, object>)randomPlayerList[friendCodeList[listIdx]];

                FriendInfoCell addFriendCard = (FriendInfoCell)item;
                addFriendCard.PlayerName = (string)playerInfo["name"];
                addFriendCard.Level = GameDataManager.PlayerDataManager.GetLevel(Convert.ToInt32(playerInfo["exp"])).ToString();
                addFriendCard.icon = ResourcesManager.GetIcon((string)playerInfo["avatarId"]);
                if (playerInfo.ContainsKey("otherIds"))
                {
                    SetOtherIdAvatar((List<object>)playerInfo["otherIds"], addFriendCard.IconImage);
                }
                // listIdx rather than idx is passed so the click handler looks up the recommended
                // player's code, not a received one.
                addFriendCard.SetButtonListener(FriendInfoCell.ButtonMode.New, listIdx, HandeleOnClickPlayerButton);

                scrollRectItemListener.AddItem(item.GetComponent<ScrollRectItem>());
                if (idx == randomPlayerList.Count - 1)
                {
                    scrollRectItemListener.EnableItems();
                }
                return true;
            });
        }
    }

    /// <summary>
    /// Only the first otherIds entry is used; an empty list leaves the icon that was set from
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
    /// Unknown codes are ignored. The cell is hidden and dropped from the scroll listener, but
    /// friendCodeList is left unchanged, so the indexes of the other cells do not shift.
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
    /// Maps the clicked cell's index back to its player code and raises the matching event if it
    /// has a subscriber; a button kind not listed here, such as Gift, throws
    /// ArgumentOutOfRangeException.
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
            case FriendInfoCell.ButtonIdx.Add:
                if (OnClickAddPlayer != null)
                {
                    OnClickAddPlayer(friendCodeList[idx]);
                }
                break;
            case FriendInfoCell.ButtonIdx.Remove:
                if (OnClickRemovePlayer != null)
                {
                    OnClickRemovePlayer(friendCodeList[idx]);
                }
                break;
            case FriendInfoCell.ButtonIdx.Accept:
                if (OnClickAcceptPlayer != null)
                {
                    OnClickAcceptPlayer(friendCodeList[idx]);
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
