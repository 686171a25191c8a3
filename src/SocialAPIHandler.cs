/*
 * Wraps each social server call in ServerCommManager so that callers get back a single success
 * flag, or the found player's data for a search, while list results are written into
 * GameDataManager.SocialManager. Most methods share one shape. On success they unwrap or store the
 * response's "data" entry and invoke the callback. On failure they show a localized confirm popup
 * whose Retry re-runs the same method with the same arguments and callback, and whose other answer
 * invokes the callback with false. Sending and accepting a friend request chain into
 * GetFriendRequests and GetFriendList, so the local lists are refreshed before the caller hears
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// - file handler between APIManager 
/// - do not handle server polling time out
/// </summary>
public static class SocialAPIHandler
{
    /// <summary>
    /// Nothing is stored locally here: on success the inner "data" dictionary of the response is
    /// handed straight to the caller, and on a cancelled failure the caller gets false with null
    /// data.
    /// </summary>
    public static void SearchPlayerByFriendCode(string friendCode, Action<bool, Dictionary<string, object>> callback)
    {
        ServerCommManager.GetPlayerInfo(
                friendCode,
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        // The cast assumes a successful response always carries "data" as a
                        // dictionary; a missing key or another type throws inside this response
                        // handler.
                        callback(true, (Dictionary<string, object>)_data["data"]);
                    }
                    else
                    {
                        // The blank title is a single space, and the message, Retry and Cancel
                        // labels are all looked up through the localizer by key, so the text shown
                        // depends on the current language tables.
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("SEARCH_FRIENDS_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            // Only an explicit Yes retries; any other response value, not just
                            // Cancel, ends the chain with a failure result.
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                // The retry passes the same callback along, so the caller is
                                // notified once, after the attempt the user stops on; there is no
                                // cap, and each Retry adds another server round trip.
                                SearchPlayerByFriendCode(friendCode, callback);
                            }
                            else
                            {
                                callback(false, null);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// The callback only reports success, so callers read the fetched friends from
    /// GameDataManager.SocialManager afterwards, not from the callback.
    /// </summary>
    public static void GetFriendList(Action<bool> callback)
    {
        ServerCommManager.ListFriends(
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        // Here "data" is expected to be a list, unlike the dictionaries used by
                        // the search and request calls; a different shape makes the cast throw.
                        GameDataManager.SocialManager.DeserializeFriendList((List<object>)_data["data"]);
                        callback(true);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("LIST_FRIENDS_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                GetFriendList(callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// Follows the same pattern as GetFriendList but fills the random-player list; the caller again
    /// reads the result from SocialManager.
    /// </summary>
    public static void GetRandomPlayer(Action<bool> callback)
    {
        ServerCommManager.ListRandomPlayer(
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        GameDataManager.SocialManager.DeserializeRandomPlayerList((List<object>)_data["data"]);
                        callback(true);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("LIST_RANDOM_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                GetRandomPlayer(callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// SendFriendRequest calls this after a successful send to refresh local request state, so a
    /// failure here can show a second popup in that flow.
    /// </summary>
    public static void GetFriendRequests(Action<bool> callback)
    {
        ServerCommManager.GetFriendRequests(
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        // The requests payload is a dictionary, not a list, and is passed whole to
                        // SocialManager to split up.
                        GameDataManager.SocialManager.DeserializeFriendRequests((Dictionary<string,object>)_data["data"]);
                        callback(true);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("LIST_REQUESTS_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                GetFriendRequests(callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// The two identifiers have separate roles: friendId goes to the server, while friendCode keys
    /// the local gift-time update after success.
    /// </summary>
    public static void SendGiftPoints(string friendCode, string friendId, Action<bool> callback)
    {
        ServerCommManager.SendGiftPoints(
                friendId,
                (_isSuccess, _data) => {
					// The full response is logged before the success check, so failures are logged
					// too.
					Debug.Log("SendGiftPoints=\n" + MiniJSON.Json.Serialize(_data));
                    if (_isSuccess)
                    {
                        GameDataManager.SocialManager.UpdateGiftTime(friendCode);
                        callback(true);
                    }
                    else
                    {
                        // desc stays empty when the server sends no "desc" entry; the Contains
                        // check below is then false and the flow falls through to the retry popup.
                        string desc = string.Empty;
                        if (_data.ContainsKey("desc"))
                        {
                            desc = (string)_data["desc"];
                        }
                        // A description containing "Not eligible" is shown as an already-sent
                        // message and reported to the caller as true, with no retry offered; the
                        // match is ordinal and case-sensitive against the server's text.
                        if(desc.Contains("Not eligible"))
                        {
                            var popup2 = PopupController.AddMessagePopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("GIFT_ALREADY_SENT"));
                            popup2.onResponded = (_response) => {
                                callback(true);
                            };
                        }else
                        {
                            var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("SEND_GIFT_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                            popup.onResponded = (_response) => {
                                if (_response == PopupPanel.ResponseEnum.Yes)
                                {
                                    SendGiftPoints(friendCode, friendId, callback);
                                }
                                else
                                {
                                    callback(false);
                                }
                            };
                        }
                    }
                }
            );
    }

    /// <summary>
    /// Local state is checked before any network call, so a known duplicate or reverse request
    /// never reaches the server.
    /// </summary>
    public static void SendFriendRequest(string friendCode, Action<bool> callback)
    {
        // Already-sent requests report true after a message popup, so the caller treats the friend
        // as requested.
        if (GameDataManager.SocialManager.IsRequestSent(friendCode))
        {
            var popup = PopupController.AddMessagePopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("REQUEST_ALREADY_SENT"));
            popup.onResponded = (_response) => {
                callback(true);
            };
        }
        else if(GameDataManager.SocialManager.IsRequestReceived(friendCode))
        {
            // If this player has already sent us a request, the send is refused locally and the
            // caller gets false once the message is dismissed.
            var popup = PopupController.AddMessagePopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("SEND_REQUESTS_RECEIVED"));
            popup.onResponded = (_response) => {
                callback(false);
            };
        }else
        {    
            ServerCommManager.SendFriendRequest(
                    friendCode,
                    (_isSuccess, _data) => {
                        if (_isSuccess)
                        {
                            // After a successful send the caller receives the result of the
                            // request-list refresh, not of the send itself. For example, the send
                            // succeeds, the refresh fails and the user cancels, and the callback
                            // gets false.
                            GetFriendRequests(success => {
                                callback(success);
                            });
                        }
                        else
                        {
                            string desc = string.Empty;
                            if (_data.ContainsKey("desc"))
                            {
                                desc = (string)_data["desc"];
                            }
                            // A server description containing "already sent" is handled like the
                            // local already-sent case above and reports true.
                            if(desc.Contains("already sent"))
                            {
                                var popup2 = PopupController.AddMessagePopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("REQUEST_ALREADY_SENT"));
                                popup2.onResponded = (_response) => {
                                    callback(true);
                                };
                            }else
                            {
                                var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("SEND_REQUESTS_FAIL")
                                                                        , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                        , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                                popup.onResponded = (_response) => {
                                    if (_response == PopupPanel.ResponseEnum.Yes)
                                    {
                                        SendFriendRequest(friendCode, callback);
                                    }
                                    else
                                    {
                                        callback(false);
                                    }
                                };
                            }
                        }
                    }
                );
        }
    }

    /// <summary>
    /// recordId identifies the request on the server; friendCode is used only for the local request
    /// removal.
    /// </summary>
    public static void AcceptFriendRequest(string friendCode, string recordId, Action<bool> callback)
    {
        ServerCommManager.AcceptFriendRequest(
                recordId,
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        // The request is removed locally before the friend list is fetched, so it
                        // stays gone even if the fetch then fails. The callback reports the
                        // outcome of that fetch.
                        GameDataManager.SocialManager.RemoveRequest(friendCode);
                        GetFriendList(success => {
                            callback(success);
                        });
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("ACCEPT_REQUESTS_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                AcceptFriendRequest(friendCode, recordId, callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// Unlike accepting, rejecting does not refetch any list; only the local request entry is
    /// dropped.
    /// </summary>
    public static void RejectFriendRequest(string friendCode, string recordId, Action<bool> callback)
    {
        ServerCommManager.RejectFriendRequest(
                recordId,
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        GameDataManager.SocialManager.RemoveRequest(friendCode);
                        callback(true);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("REJECT_REQUESTS_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                RejectFriendRequest(friendCode, recordId, callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }

    /// <summary>
    /// friendId is sent to the server's delete call, while friendCode removes the friend from the
    /// local list once the server confirms.
    /// </summary>
    public static void RemoveFriend(string friendCode, string friendId, Action<bool> callback)
    {
        ServerCommManager.DeleteFriend(
                friendId,
                (_isSuccess, _data) => {
                    if (_isSuccess)
                    {
                        GameDataManager.SocialManager.RemoveFriend(friendCode);
                        callback(true);
                    }
                    else
                    {
                        var popup = PopupController.AddConfirmPopup(" ", Twitchy.Localization.TwitchyDynamicLocalizer.Get("REMOVE_FRIEND_FAIL")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("RETRY")
                                                                    , Twitchy.Localization.TwitchyDynamicLocalizer.Get("CANCEL"));
                        popup.onResponded = (_response) => {
                            if (_response == PopupPanel.ResponseEnum.Yes)
                            {
                                RemoveFriend(friendCode, friendId, callback);
                            }
                            else
                            {
                                callback(false);
                            }
                        };
                    }
                }
            );
    }
}
