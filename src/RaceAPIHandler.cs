/*
 * Wraps the server race and ranking calls with local game-state updates and an error popup that
 * can retry. Each public start or finish method sends its request through ServerCommManager and
 * passes the reply to HandleRaceStart or HandleRaceFinish, together with a closure that calls the
 * same public method again with the same arguments. On success those handlers update stamina,
 * inventory, rewards, stage records or PVC tickets and rankings in GameDataManager, then invoke
 * the caller's callback. On failure the caller's callback runs only after the player declines a
 * retry in the popup, so a single call may send several requests before it completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class RaceAPIHandler
{
    /// <summary>
    /// Starts a story-mode race and passes the server's race id to _callback. An empty string is
    /// passed if the player gives up after an error.
    /// </summary>
    public static void StartStoryRace(string _stageID, Dictionary<string, object> extraData, Action<bool, string> _callback)
    {
        ServerCommManager.StartStoryRace(_stageID, extraData, (_isSuccess, _data) =>
        {
            // The retry lambda captures the original arguments, so choosing Yes on the error popup
            // sends a fresh StartStoryRace request instead of reusing this reply.
            HandleRaceStart(RaceMode.STORY, _stageID, _isSuccess, _data, _callback, () =>
            {
                StartStoryRace(_stageID, extraData, _callback);
            });
        });
    }

    // 完成巨鷹戰
    public static void FinishStoryRace(string stageID, string storyRaceID, int rank, Dictionary<string, object> raceData, 
                                        Action<bool, Dictionary<string, object>> _callback)
    {
        // The server request is keyed by storyRaceID, not stageID. stageID is used only locally,
        // for the stage record and for FlurryTopManager logging in HandleRaceFinish.
        ServerCommManager.FinishStoryRace(storyRaceID, rank, raceData, (_isSuccess, _data) =>
        {
            HandleRaceFinish(RaceMode.STORY, stageID, storyRaceID, rank, _isSuccess, _data, _callback, () =>
            { 
                FinishStoryRace(stageID, storyRaceID, rank, raceData, _callback);
            });
        });
    }

    /// <summary>
    /// Works like StartStoryRace, but the server request also needs the event id and level. The
    /// reply is handled with RaceMode.ACTIVITY, which reads the race id from the same "raceId"
    /// field.
    /// </summary>
    public static void StartActivityRace(string _eventID, string _stageID, int _level, Dictionary<string, object> extraData, Action<bool, string> _callback)
    {
        ServerCommManager.StartEventRaces(_eventID, _stageID, _level, extraData, (_isSuccess, _data) =>
        {
            HandleRaceStart(RaceMode.ACTIVITY, _stageID, _isSuccess, _data, _callback, () =>
            {
                StartActivityRace(_eventID, _stageID, _level, extraData, _callback);
            });
        });
    }

    public static void FinishActivityRace(string eventID, string stageID, string raceID, int rank, Dictionary<string, object> extraData,
                                          Action<bool, Dictionary<string, object>> _callback)
    {
        // The server call takes eventID and raceID. stageID travels only to HandleRaceFinish for
        // the stage record and reward logging.
        ServerCommManager.FinishEventRaces(eventID, raceID, rank, extraData, (_isSuccess, _data) =>
        {
            HandleRaceFinish(RaceMode.ACTIVITY, stageID, raceID, rank, _isSuccess, _data, _callback, () =>
            {
                FinishActivityRace(eventID, stageID, raceID, rank, extraData, _callback);
            });
        });
    }

    /// <summary>
    /// Returns true straight away, with no request, once PvpDataManager already holds the player's
    /// record. A fetch happens only the first time or when that record is missing.
    /// </summary>
    public static void GetPlayerRankRecords(string eventID, Action<bool> callback)
    {
        if (GameDataManager.PvpDataManager.HasPlayerRaceRecord)
        {
            callback(true);
        }
        else 
        {
            // The list holds only the current player's id, so the reply only fills in the local
            // player's own record.
            var playerIDs = new List<string>() { GameDataManager.PlayerDataManager.PlayerId };
            ServerCommManager.GetRankRecords(eventID, playerIDs, (isSuccess, data) =>
            {
                if (isSuccess)
                {
                    // The "data" field must be a list, or the cast throws inside the response
                    // lambda.
                    GameDataManager.PvpDataManager.UpdataPlayerRecord((List<object>)data["data"]);
                    callback(true);
                }
                else
                {
                    var popup = PopupController.AddErrorConfirmPopup(data);
                    popup.onResponded = (_response) =>
                    {
                        if (_response == PopupPanel.ResponseEnum.Yes)
                        {
                            // Yes on the popup calls this method again, which checks the cached
                            // record again before it sends another request.
                            GetPlayerRankRecords(eventID, callback);
                        }
                        else
                        {
                            callback(false);
                        }
                    };
                }
            });
        }
    }

    public static void GetRankRecords(string eventID, List<string> playerIds, Action<bool, Dictionary<string, object>> callback)
    {
        ServerCommManager.GetRankRecords(eventID, playerIds, (_isSuccess, data) =>
        {
            if (_isSuccess)
            {
                
            }
            else
            {
                // On failure the player may retry the same event and player list. Declining
                // reports false with a null dictionary.
                var popup = PopupController.AddErrorConfirmPopup(data);
                popup.onResponded = (_response) =>
                {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
                        GetRankRecords(eventID, playerIds, callback);
                    }
                    else
                    {
                        callback(false, null);
                    }
                };
            }
        });
    }

    /// <summary>
    /// Fetches the event leaderboard and passes on the raw "data" list. On failure, a retry sends
    /// the same request again, and declining passes false with null.
    /// </summary>
    public static void GetLeaderboard(string eventID, Action<bool, List<object>> callback)
    {
        ServerCommManager.GetLeaderboard(eventID, (_isSuccess, data) =>
        {
            if (_isSuccess)
            {
                callback(true, (List<object>)data["data"]);
            }
            else
            {
                var popup = PopupController.AddErrorConfirmPopup(data);
                popup.onResponded = (_response) =>
                {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
                        GetLeaderboard(eventID, callback);
                    }
                    else
                    {
                        callback(false, null);
                    }
                };
            }
        });
    }

    /// <summary>
    /// [API_GET_TICKET_RECORD] - 取得通行證
    /// </summary>
    public static void GetTicketRecord(string eventID, Action<bool, Dictionary<string, object>> callback)
    {
        // The caller must handle three results: true with a dictionary, true with null (no ticket)
        // and false with null (error not retried).
        ServerCommManager.GetTicketRecord(eventID, (_isSuccess, data) =>
        {
            if (_isSuccess)
            {
                callback(true, (Dictionary<string, object>)data["data"]);
            }
            // 玩家無通行證
            else if (data.ContainsKey("desc") && ((string)data["desc"] == "Tournament Record Not Found."))
            {
                // This one server description is treated as a normal result, with no popup, so a
                // player without a pass gets success and a null record.
                callback(true, null);
            }
            else
            {
                var popup = PopupController.AddErrorConfirmPopup(data);
                popup.onResponded = (_response) =>
                {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
                        GetTicketRecord(eventID, callback);
                    }
                    else
                    {
                        callback(false, null);
                    }
                };
            }
        });
    }

    /// <summary>
    /// [API_REGISTER_RACE] - 參加比賽
    /// </summary>
    public static void RegisterRankedRace(string eventID, Action<bool> callback)
    {
        // Registers the player for the ranked event. Local ticket state changes only after the
        // server confirms, so a failed or retried request never spends a ticket twice.
        ServerCommManager.RegisterRankedRace(eventID, (_isSuccess, data) =>
        {
            if (_isSuccess)
            {
                // Spends one PVC ticket locally, then stores the ticket record from the reply,
                // passing true as the flag.
                GameDataManager.PlayerDataManager.UsePvcTicket();
                GameDataManager.PvpDataManager.UpdataTicketRecords((Dictionary<string, object>)data["data"], true);
                callback(true);
            }
            else
            {
                var popup = PopupController.AddErrorConfirmPopup(data);
                popup.onResponded = (_response) =>
                {
                    if (_response == PopupPanel.ResponseEnum.Yes)
                    {
                        RegisterRankedRace(eventID, callback);
                    }
                    else
                    {
                        callback(false);
                    }
                };
            }
        });
    }

    /// <summary>
    /// Starts a PVC race against opponentId. isNpc is sent to the server with the request.
    /// </summary>
    public static void StartRankedRace(string eventID, string opponentId, bool isNpc, Dictionary<string, object> extraData, Action<bool, string> callback)
    {
        ServerCommManager.StartRankedRace(eventID, opponentId, isNpc, extraData, (_isSuccess, _returndata) =>
        {
            // eventID is passed in the stage-id slot. HandleRaceStart does not use that argument
            // in its PVC branch.
            HandleRaceStart(RaceMode.PVC, eventID, _isSuccess, _returndata, callback, () =>
            {
                StartRankedRace(eventID, opponentId, isNpc, extraData, callback);
            });
        });
    }

    // 完成PVC比賽
    public static void FinishRankedRaces(string eventID, string stageID, string raceID, int rank, Dictionary<string, object> extraData, Action<bool, Dictionary<string, object>> callback)
    {
        // Sends the finish to the server by eventID and raceID. stageID is used only on the client
        // side.
        ServerCommManager.FinishRankedRaces(eventID, raceID, rank, extraData, (_isSuccess, _data) =>
        {
            HandleRaceFinish(RaceMode.PVC, stageID, raceID, rank, _isSuccess, _data, callback, () =>
            {
                FinishRankedRaces(eventID, stageID, raceID, rank, extraData, callback);
            });
        });
    }

    /// <summary>
    /// 比賽開始
    /// </summary>
    private static void HandleRaceStart(RaceMode mode, string _stageID, bool _isSuccess, Dictionary<string, object> _returndata,
                                                        Action<bool, string> _callback, Action _retryCallback)
    {
        // The whole server reply is serialized to the debug log before it is handled, on failure
        // as well as success.
        TwitchyDebug.Log("HandleRaceStart=\n" + MiniJSON.Json.Serialize(_returndata));
        if (_isSuccess)
        {
            // In story and activity replies, "data" is a dictionary that may carry "stamina" and
            // must carry "raceId". In a PVC reply, "data" is the race id itself.
            if (mode == RaceMode.STORY || mode == RaceMode.ACTIVITY)
            {
                var dataDict = ((Dictionary<string, object>)_returndata ["data"]);
                string raceID = string.Empty;

                // update stamina
                if (dataDict.ContainsKey("stamina"))
                {
                    var _data = (Dictionary<string, object>) dataDict["stamina"];
                    GameDataManager.PlayerDataManager.UpdateStamina(_data);
                }

                // The cast throws if "raceId" is missing. Stamina has already been updated by
                // then.
                raceID = (string) dataDict["raceId"];
                _callback(_isSuccess, raceID);
            }
            else if (mode == RaceMode.PVC)
            {
                // PVC比賽開始-成功
                GameDataManager.PvpDataManager.RemoveTicketRecord();
                // The ticket record is removed before the id is read. The id is taken with
                // ToString, so a numeric id also comes through as a string.
                var raceId = _returndata["data"].ToString();
                _callback(_isSuccess, raceId);
            }
        }
        else
        {
            // The popup takes the raw error reply, and the outcome waits on the player's answer.
            var popup = PopupController.AddErrorConfirmPopup(_returndata);
            popup.onResponded = (_response) =>
            {
                if (_response == PopupPanel.ResponseEnum.Yes)
                {
                    // Re-runs the whole public start method, which sends a new server request that
                    // ends back in this handler.
                    _retryCallback();
                }
                else
                {
                    // Declining reports failure with an empty race id, not null.
                    _callback(false, string.Empty);
                }
            };
        }
    }

    /// <summary>
    /// 比賽結束
    /// </summary>
    private static void HandleRaceFinish(RaceMode mode, string stageID, string storyRaceID, int rank, bool _isSuccess,
                                        Dictionary<string, object> _returndata, Action<bool, Dictionary<string, object>> _callback, Action _retryCallback)
    {
        TwitchyDebug.Log("HandleRaceFinish=\n" + MiniJSON.Json.Serialize(_returndata));
        if (_isSuccess)
        {
            // On success "data" must be a dictionary. Each section below is applied only if its
            // key is present.
            var data = (Dictionary<string, object>)_returndata["data"];

            // These start empty so that the result dictionary can always include "stamina" and can
            // test infoData.Count even when the server left those keys out.
            var infoData = new Dictionary<string, int>();
            var staminaData = new Dictionary<string, int>();
            var callbackDict = new Dictionary<string, object>();

            // 玩家資訊
            if (data.ContainsKey("info"))
            {
                infoData = GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string, object>) data["info"]);
            }

            // 玩家倉庫上限
            if (data.ContainsKey("stamina"))
            {
                staminaData = GameDataManager.PlayerDataManager.UpdateStamina((Dictionary<string, object>) data["stamina"]);
            }

            // 倉庫資訊
            if (data.ContainsKey("limits"))
            {
                GameDataManager.PlayerDataManager.UpdateInventory((Dictionary<string, object>) data["limits"]);       
            }

            // 本次獎勵
            var rewardsDict = new List<object>();
            // Rewards are added to the player before the logging loop, so a cast error in the loop
            // comes after the rewards are already granted.
            if (data.ContainsKey("rewards"))
            {
                rewardsDict = (List<object>)data["rewards"];
                GameDataManager.PlayerDataManager.AddRewards(rewardsDict);

                // 用於統計關卡中獲得道具的次數  
                foreach (var rewardDict in rewardsDict)
                {
                    Dictionary<string, object> _item = (Dictionary<string, object>)rewardDict;
                    // Coins, exp and any zero-quantity entry are skipped for drop logging. Their
                    // amounts were still passed to AddRewards above.
                    if ((string)_item["type"] == "coins")
                        continue;

                    if ((string)_item["type"] == "exp")
                        continue;

                    // 避免掉落量0的item
                    if (Convert.ToInt32(_item["qty"]) == 0)
                        continue;
                    string rewardType = (string)_item["type"];
                    int rewardAmount = Convert.ToInt32(_item["qty"]);
                    // Part rewards keep their id in a nested "data.partId". Material and fragment
                    // rewards keep it in "id". For example, {type:"mat", id:"m1", qty:2} logs
                    // (stageID, "mat", "m1"), and any other type is not logged.
                    if (rewardType == "part" || rewardType == "rndpart")
                    {
                        Dictionary<string, object> _tempDict = (Dictionary<string, object>)_item["data"];
                        var _rewardId = (string)_tempDict ["partId"];
                        FlurryTopManager.LogRewardDropped(stageID, "part", _rewardId);
                    }
                    else if (rewardType == "mat" || rewardType == "rndmat")
                    {
                        var _rewardId = (string)_item["id"];
                        FlurryTopManager.LogRewardDropped(stageID, "mat", _rewardId);
                    }
                    else if (rewardType == "frag" || rewardType == "rndfrag")
                    {
                        var _rewardId = (string)_item["id"];
                        FlurryTopManager.LogRewardDropped(stageID, "frag", _rewardId);
                    }
                }
            }
            // 戰鬥過後成就獎勵檢查 ex.第一次過關
            if (mode == RaceMode.STORY || mode == RaceMode.ACTIVITY)
            {
                // 關卡排名
                if (rank > 0)
                {
                    // A stage record is kept only for rank 1 or higher. A rank of 0 or below
                    // records nothing.
                    GameDataManager.PlayerDataManager.AddStageRecord(stageID, rank);
                }
            }
            // PVC
            else if (mode == RaceMode.PVC)
            {
                // 玩家PVC資訊
                if (data.ContainsKey("ranking"))
                {
                    // The same ranking dictionary goes both to the caller and to PvpDataManager's
                    // stored ranking.
                    callbackDict.Add("ranking", (Dictionary<string, object>)data["ranking"]);
                    GameDataManager.PvpDataManager.UpdataPlayerRanking((Dictionary<string, object>)data["ranking"]);
                }
            }

            // The mode goes in by its enum name, for example "PVC", so callers can branch on it
            // without the enum value.
            callbackDict.Add("mode", Enum.GetName(typeof(RaceMode), mode));
            // "update" and "rewards" are added only when not empty, so callers must test for the
            // keys. "stamina" is always present.
            if (infoData.Count > 0)
            {
                callbackDict.Add("update", infoData);
            }

            if (rewardsDict.Count > 0)
            {
                callbackDict.Add("rewards", rewardsDict);
            }
            // 倉庫是否已滿
            callbackDict.Add("stamina", staminaData);

            // Flurry recorded
            FlurryTopManager.LogRaceResult(mode, stageID, "No Error");

            // A success is logged to FlurryTopManager as "No Error" before the caller is notified.
            _callback(_isSuccess, callbackDict);
        }
        else
        {
            // A failed finish is logged only once the player declines a retry, so an error that is
            // later retried successfully leaves no failure entry.
            var popup = PopupController.AddErrorConfirmPopup(_returndata);
            popup.onResponded = (_response) =>
            {
                if (_response == PopupPanel.ResponseEnum.Yes)
                {
                    // Retrying sends the finish again with the same rank and data, and the reply
                    // passes through this handler once more.
                    _retryCallback();
                }
                else
                {
                    // Flurry recorded - 出現UI才記錄
                    FlurryTopManager.LogRaceResult(mode, stageID, (string)_returndata["error"]);
                    // Before this call, the failure is logged with the reply's "error" field cast
                    // to a string.
                    _callback(_isSuccess, null);
                }
            };
        }
    }
}
