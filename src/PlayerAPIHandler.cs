/*
 * Wraps the player-account server calls: signup, login, Facebook link and unlink, player data
 * reloads, daily bonus, mail, stamina and avatar. Most methods follow one pattern: they call
 * ServerCommManager, and on success they write the result into GameDataManager.PlayerDataManager
 * or GameLocalSaveManager and then call callback(true). On failure they show a popup whose Retry
 * answer re-invokes the same method with the same arguments and whose other answer calls
 * callback(false). HandleSignup and HandleLogin are the shared result handlers, and WithoutSecret
 * masks credentials before a response is logged. On failure paths the callback fires only after
 * the player answers the popup, so callers should be ready to wait on it.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Twitchy.Localization;
using UnityEngine;



/// <summary>
/// Player APIH andler.
/// </summary>
public static class PlayerAPIHandler
{
	/// <summary>
	/// Copy of the data with the player secret masked, for logging.
	/// </summary>
	static Dictionary<string, object> WithoutSecret(Dictionary<string, object> data)
	{
		// A null response, which the Facebook ERROR paths pass along, gives null instead of a
		// copy.
		if(data == null) return null;
		// This is a shallow copy, so masking never changes the caller's dictionary, but nested
		// dictionaries are still shared with the original; that is why "data" is copied again
		// below rather than edited in place.
		Dictionary<string, object> _copy = new Dictionary<string, object>(data);
		// Only the top-level "secret" is masked here. For example,
		// {"secret":"abc","data":{"secret":"x"}} becomes {"secret":"***","data":{"secret":"***"}}
		// through the recursion on the next lines.
		if(_copy.ContainsKey("secret")) _copy["secret"] = "***";
		// The as-cast gives null when "data" is missing or is not a dictionary, such as a list,
		// and such values are left as they are.
		Dictionary<string, object> _inner = _copy.ContainsKey("data") ? _copy["data"] as Dictionary<string, object> : null;
		if(_inner != null) _copy["data"] = WithoutSecret(_inner);
		return _copy;
	}

	/// <summary>
	/// Signup result.
	/// </summary>
	static void HandleSignup (bool _isSuccess, Dictionary<string, object> _returnData, Action<bool> _callback, Action _retryCallback)
	{
		// A successful response must contain "friendCode" and "startingData"; the Dictionary
		// indexer throws KeyNotFoundException if either is absent.
		if(_isSuccess)
		{
			// Credentials are saved only when both "playerId" and "secret" are present, so a
			// partial response keeps whatever credential was stored before.
			if(_returnData.ContainsKey("playerId") && _returnData.ContainsKey("secret"))
			{
				// playerId goes through Convert.ToString because the parsed JSON may hold it as a
				// number, while secret is cast directly to string.
				GameLocalSaveManager.SetPlayerCredential(
					Convert.ToString(_returnData["playerId"]),
					(string)_returnData["secret"]
					);
			}
			GameDataManager.PlayerDataManager.SetFriendCode((string)_returnData["friendCode"]);
			GameDataManager.PlayerDataManager.SetStartingData((Dictionary<string, object>)_returnData["startingData"]);
			
            // Initialize virtual store manager
			VirtualStoreManager.Initialize((a, b) => {
				// The inventory is queried only when store initialization reports success in its
				// first argument, and the query result is ignored. The signup callback does not
				// wait for either step.
				if (a) VirtualStoreManager.QueryInventory((success, invdata) => {});
			});
			// The saved beta key is cleared once signup succeeds.
			GameLocalSaveManager.SaveBetaKey(string.Empty, string.Empty);
 
			_callback(true);
		}
		else
		{
			// This is the message used when there is no response data, as on the Facebook ERROR
			// path, or when it has no "desc".
			string _popupTextKey = "SIGNUP_FAIL";
			if(_returnData != null && _returnData.ContainsKey("desc"))
			{
				string _desc = (string)_returnData["desc"];
				// The popup text is chosen by a substring match on the server's "desc" text, so
				// any change to that wording on the server falls through to CONNECT_ERROR.
				if(_desc.Contains("Voucher code not found"))
				{
					// The stored beta key is cleared when the voucher is not found, so the same
					// bad key is not sent again. A reserved voucher keeps its key.
					GameLocalSaveManager.SaveBetaKey(string.Empty, string.Empty);
					_popupTextKey = "BETA_KEY_ERROR";
				}
				else if(_desc.Contains("Voucher already reserved"))
				{
					_popupTextKey = "BETA_KEY_INUSE";
				}
				else
				{
					_popupTextKey = "CONNECT_ERROR";
				}
			}

			// Retry runs the whole original signup again through _retryCallback, using the
			// arguments the caller first gave.
			PopupPanel _popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get(_popupTextKey), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
			_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				if(_response == PopupPanel.ResponseEnum.Yes)
				{
					_retryCallback();
				}
				else 
				{
					_callback(false);
				}
			};
		}
	}

	/// <summary>
	/// Signups the by normal way.
	/// </summary>
	/// <param name="playerName">Player name.</param>
	/// <param name="avatarId">Avatar identifier.</param>
	/// <param name="startPackId">Start pack identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void Signup(string playerName, string avatarId, string startPackId, Action<bool> callback)
	{
		// The retry delegate captures the original arguments, so each retry repeats the same
		// request.
		ServerCommManager.Signup(playerName, avatarId, startPackId, (_isSuccess, _returnData) => {
			HandleSignup(_isSuccess, _returnData, callback, delegate {
				Signup(playerName, avatarId, startPackId, callback);
			});
		});
	}

	/// <summary>
	/// Signups the by normal way with beta key.
	/// </summary>
	/// <param name="playerName">Player name.</param>
	/// <param name="avatarId">Avatar identifier.</param>
	/// <param name="startPackId">Start pack identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void SignupBeta(string playerName, string avatarId, string startPackId, string betaKey, string rsvKey, Action<bool> callback)
	{
		// This works like Signup but also sends the beta key and rsvKey, and retries resend both.
		ServerCommManager.SignupBeta(playerName, avatarId, startPackId, betaKey, rsvKey, (_isSuccess, _returnData) => {
			HandleSignup(_isSuccess, _returnData, callback, delegate {
				SignupBeta(playerName, avatarId, startPackId, betaKey,  rsvKey, callback);
			});
		});
	}

	/// <summary>
	/// Signup by facebook.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="avatarId">Avatar identifier.</param>
	/// <param name="startPack">Start pack.</param>
	/// <param name="callback">Callback.</param>
	public static void SignupByFacebook(string name, string avatarId, string startPack, Action<bool> callback)
	{
		// Only "SUCCESSFUL" and "ERROR" are handled as outcomes. Any other state is treated as a
		// cancel and calls callback(false) without a popup.
		FacebookManager.Login((loginState, fbid, fbtoken) => {
			if(loginState == "SUCCESSFUL")
			{
				ServerCommManager.SignupByFacebook(fbid, fbtoken, name, avatarId, startPack, (_isSuccess, _returnData) => {
					if(_isSuccess)
					{
						// Facebook access is saved only when the server accepts the signup, and it
						// is saved before HandleSignup stores the player credentials.
						GameLocalSaveManager.SetFacebookAccess(fbid, fbtoken);
					}
					HandleSignup(_isSuccess, _returnData, callback, delegate {
						SignupByFacebook(name, avatarId, startPack, callback);
					});
				});
			}
			else if(loginState == "ERROR")
			{
				// Passing null data makes HandleSignup show the default SIGNUP_FAIL popup, and
				// Retry restarts from the Facebook login.
				HandleSignup(false, null, callback, delegate {
					SignupByFacebook(name, avatarId, startPack, callback);
				});
			}
			else 
			{
				callback(false);
			}
		});
	}


	/// <summary>
	/// Login result.
	/// </summary>
	static void HandleLogin (bool _isSuccess, Dictionary<string, object> _returnData, Action<bool> _callback, Action _retryCallback, bool fbLogin = false)
	{
		// The response is logged with its secret masked.
		Debug.Log ("HandleLogin=\n" + Json.Serialize (WithoutSecret(_returnData)));
		if(_isSuccess)
		{
			if(_returnData.ContainsKey("playerId") && _returnData.ContainsKey("secret"))
			{
				GameLocalSaveManager.SetPlayerCredential(
					Convert.ToString(_returnData["playerId"]),
					(string)_returnData["secret"]
					);
			}
			GameDataManager.PlayerDataManager.SetFriendCode((string)_returnData["friendCode"]);
			GameDataManager.PlayerDataManager.SetStartingData((Dictionary<string, object>)_returnData["startingData"]);
			// Initialize virtual store manager
			VirtualStoreManager.Initialize((a, b) => {
				if (a) VirtualStoreManager.QueryInventory((success, invdata) => {});
			});	
			_callback(true);
		}
		else
		{
			// fbLogin is true only on the server-response path of LoginWithFacebook.
			if(fbLogin)
			{
				// A failed Facebook login ends the Facebook session and wipes the local player
				// data before any popup is shown.
				FacebookManager.Logout();
				GameLocalSaveManager.RemovePlayerLocalData();
				// This reads the server's "error" code, so the response must be non-null and hold
				// a string "error".
				if((string)_returnData["error"] == "SRVERR_IDNOTFOUND")
				{
					// An unknown Facebook id gets a message-only popup with no retry, and the
					// return skips the generic LOGIN_FAIL retry popup.
					PopupPanel _popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FB_ID_NOT_FOUND"));
					_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
						_callback(false);
					};
					return;
				}
			}

			PopupPanel popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("LOGIN_FAIL"), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
			popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				if(_response == PopupPanel.ResponseEnum.Yes)
				{
					_retryCallback();
				}
				else 
				{
					_callback(false);
				}
			};
		}
	}

	/// <summary>
	/// Login by normal way.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void Login(Action<bool> callback)
	{
		// Saved Facebook access takes priority over stored player credentials.
		if(GameLocalSaveManager.HasFacebookAccess())
		{
			LoginWithFacebook(callback);
		}
		else 
		{
			Dictionary<string, object> playerCredentials = GameLocalSaveManager.GetPlayerCredential();
			// With no stored credentials there is no server call; a message popup appears and any
			// answer gives callback(false).
			if(playerCredentials == null)
			{
				PopupPanel _popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("PLAYER_CREDENTIAL_NULL"));
				_popup.onResponded = (_response) => {
					callback(false);
				};
				return;
			}
			ServerCommManager.LoginByCredentials(playerCredentials,  (_isSuccess, _returnData) => {
				// Retry calls Login(callback) again, which re-reads local storage, so it can
				// switch to the Facebook path if access was saved in the meantime.
				HandleLogin(_isSuccess, _returnData, callback, delegate {
					Login(callback);
				});
			});
		}
	}

	/// <summary>
	/// Login by normal way.
	/// </summary>
	public static void Login(Dictionary<string, object> playerCredentials, Action<bool> callback)
	{
		// This overload uses the credentials it is given rather than the saved ones, and retries
		// resend the same dictionary.
		ServerCommManager.LoginByCredentials(playerCredentials,  (_isSuccess, _returnData) => {
			HandleLogin(_isSuccess, _returnData, callback, delegate {
				Login(playerCredentials, callback);
			});
		});
	}

	/// <summary>
	/// Login by facebook.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void LoginWithFacebook(Action<bool> callback)
	{
		FacebookManager.Login((loginState, fbUserID, fbAccessToken) => {
			if(loginState == "SUCCESSFUL")
			{
				// Local player data is removed before the server login; on success HandleLogin
				// stores fresh credentials from the response.
				GameLocalSaveManager.RemovePlayerLocalData();
				ServerCommManager.LoginByFacebook(fbUserID, fbAccessToken, (_isSuccess, _returnData) => {
					if(_isSuccess)
					{
						GameLocalSaveManager.SetFacebookAccess(fbUserID, fbAccessToken);
					}
					// Passing true turns on the Facebook-specific cleanup in HandleLogin when the
					// login fails.
					HandleLogin(_isSuccess, _returnData, callback, delegate {
						LoginWithFacebook(callback);
					}, true);
				});
			}
			else if(loginState == "ERROR")
			{
				// The ERROR path leaves fbLogin false, so no logout or data wipe happens, and the
				// null data gives the LOGIN_FAIL retry popup.
				HandleLogin(false, null, callback, delegate {
					LoginWithFacebook(callback);
				});
			}
			else 
			{
				callback(false);
			}
		});
	}


	/// <summary>
	/// Connects the facebook.
	/// </summary>
	/// <param name="force">If set to <c>true</c> force.</param>
	/// <param name="callback">Callback.</param>
	public static void ConnectFacebook(bool force, Action<bool, Dictionary<string, object>> callback)
	{
		// The shared failure popup. Its Retry restarts the whole flow, Facebook login included,
		// with the same force flag.
		Action retryCallback = () => {
			PopupPanel _popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("CONNECT_FB_FAIL"), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
			_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				if(_response == PopupPanel.ResponseEnum.Yes)
				{
					ConnectFacebook(force, callback);
				}
				else 
				{
					callback(false, null);
				}
			};
		};

		FacebookManager.Login((loginState, fbUserID, fbAccessToken) => {
			if(loginState == "SUCCESSFUL")
			{
				// force is passed straight to the server; its meaning is decided there.
				ServerCommManager.ConnectFacebook(fbUserID, fbAccessToken, force, (_isSuccess, _returnData) => {
					if(_isSuccess)
					{
						GameLocalSaveManager.SetFacebookAccess(fbUserID, fbAccessToken);
						callback(true, _returnData);
					}
					else 
					{
						// On server failure the Facebook session and the stored Facebook access
						// are both cleared before the error is examined.
						FacebookManager.Logout();
						GameLocalSaveManager.RemoveFacebookAccess();
						// SRVERR_DUPID shows a message popup and calls callback(false, null) at
						// once, without waiting for the popup to be answered.
						if((string)_returnData["error"] == "SRVERR_DUPID")
						{
							PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FB_AC_USED"));
							callback(false, null);
						}
						else 
						{
							retryCallback();
						}
					}
				});
			}
			else if(loginState == "ERROR")
			{
				retryCallback();
			}
			else 
			{
				callback(false, null);
			}
		});
	}


	/// <summary>
	/// Disconnects the facebook.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void DisconnectFacebook(Action<bool, Dictionary<string, object>> callback)
	{
		string _id = string.Empty;
		string _token = string.Empty;
		// The current Facebook session id and token are required; without a session the code takes
		// the local-only branch below.
		if(FacebookManager.GetFBSessionDetail(out _id, out _token))
		{
			ServerCommManager.DisconnectFacebook(_id, _token, (_isSuccess, _returnData) => {
				// Stored Facebook access is removed whether or not the server call succeeded.
				GameLocalSaveManager.RemoveFacebookAccess();
				TwitchyDebug.Log("DisconnectFacebook:" + MiniJsonTools.ToJson(WithoutSecret(_returnData)));
				if(_isSuccess)
				{
					// After unlinking, the new credentials are nested under "data", unlike signup
					// and login, where they sit at the top level.
					Dictionary<string, object> _acData = (Dictionary<string, object>)_returnData["data"];
					if(_acData.ContainsKey("playerId") && _acData.ContainsKey("secret"))
					{
						GameLocalSaveManager.SetPlayerCredential(
							Convert.ToString(_acData["playerId"]),
							(string)_acData["secret"]
							);
					}
					// The Facebook logout happens only on success; on failure only the stored
					// access has been cleared.
					FacebookManager.Logout();
					callback(true, _returnData);
				}
				else 
				{
					PopupPanel _popup = PopupController.AddConfirmPopup(" ", TwitchyDynamicLocalizer.Get("DISCONNECT_FAIL"), TwitchyDynamicLocalizer.Get("RETRY"), TwitchyDynamicLocalizer.Get("CANCEL"));
					_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
						if(_response == PopupPanel.ResponseEnum.Yes)
						{
							DisconnectFacebook(callback);
						}
						else 
						{
							callback(false, null);
						}
					};
				}
			});
		}
		else 
		{
			// Without a Facebook session, the unlink is still reported as successful once the
			// popup is answered: the avatar icon is refreshed, the access is removed and
			// callback(true, null) is called with no data.
			PopupPanel _popup = PopupController.AddMessagePopup(" ", TwitchyDynamicLocalizer.Get("FB_AC_NOT_FOUND"));
			_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
				// The icon loads asynchronously, and the callback below does not wait for it.
				ResourcesManager.GetIcon(GameDataManager.PlayerDataManager.AvatarId, (Sprite _avatarIcon) => {
					MenuPairManager.PlayerInfo.UpdateAvatarIcon(_avatarIcon);
				});
				GameLocalSaveManager.RemoveFacebookAccess();
				callback(true, null);
			};
		}
	}

	/// <summary>
	/// Reloads all player data.
	/// </summary>
	/// <param name="callback">是否成功從伺服器取得玩家資料.</param>
	public static void ReloadAllPlayerData(Action<bool> callback)
	{
		ServerCommManager.GetAllPlayerData((_isSuccess, _data) => {
			if(_isSuccess)
			{
				// The full player state is replaced from "data" through SetStartingData, the same
				// setter used after signup and login.
				GameDataManager.PlayerDataManager.SetStartingData((Dictionary<string, object>)_data["data"]);
				callback(true);
			}
			else 
			{
				// The error popup is built from the failed server response itself.
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						ReloadAllPlayerData(callback);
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
	/// Reloads the player parts data.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void ReloadPlayerPartsData(Action<bool> callback)
	{
		ServerCommManager.GetPartsList((_isSuccess, _data) => {
			if(_isSuccess)
			{
				TwitchyDebug.UpdateDictionary("PartsData", _data);
				// "data" is optional here; without it the parts list is left unchanged but
				// callback(true) still fires.
				if(_data.ContainsKey("data"))
				{
					GameDataManager.PlayerDataManager.UpdatePartsList((Dictionary<string, object>)_data["data"]);
				}
				callback(true);
			}
			else 
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						ReloadAllPlayerData(callback);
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
	/// Reloads the player basic data.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void ReloadPlayerBasicData(Action<bool> callback)
	{
		ServerCommManager.GetBasicData((_isSuccess, _data) => {
			if(_isSuccess)
			{
				// "data" is optional; when it is missing, the player info is not updated and the
				// reload still reports success.
				if(_data.ContainsKey("data"))
				{
					GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string, object>)_data["data"]);
				}
				callback(true);
			}
			else 
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						ReloadAllPlayerData(callback);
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
	/// Gets the daily bonus data.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetDailyBonusData(Action<bool> callback)
	{
		ServerCommManager.GetDailyBonusData((_isSuccess, _data) => {
			if(_isSuccess)
			{
				// An empty "data" value means there is no bonus record; this reports false without
				// showing a popup.
				if(string.IsNullOrEmpty(_data["data"].ToString()))
				{
					callback(false);
					return;
				}
				GameDataManager.PlayerDataManager.UpdateDailyBonusRecord((Dictionary<string, object>)_data["data"]);
				callback(true);
			}
			else 
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						GetDailyBonusData(callback);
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
	/// Gets the daily bonus item.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetDailyBonusItem(Action<bool> callback)
	{
		ServerCommManager.GetDailyBonusItem((_isSuccess, _data) => {
			if(_isSuccess)
			{
				// "data" must be a list of bonus items, which are added to the player's data.
				GameDataManager.PlayerDataManager.AddDailyBonusItem((List<object>)_data["data"]);
				callback(true);
			}
			else 
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						GetDailyBonusItem(callback);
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
	/// Gets the mail messages.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetMailMessages(Action<bool> callback)
	{
		ServerCommManager.GetMailMessages((_isSuccess, _data) => {
			if(_isSuccess)
			{
				// The whole response is stored, not only its "data" entry.
				GameDataManager.PlayerDataManager.SetMailData(_data);
				callback(true);
			}
			else 
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(_data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						GetMailMessages(callback);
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
	/// Mails the action.
	/// </summary>
	/// <param name="action">Action.</param>
	/// <param name="msgIds">Message identifiers.</param>
	/// <param name="callback">Callback.</param>
	public static void MailAction(string action, List<string> msgIds, Action<bool, Dictionary<string, object>> callback)
	{
		// This forwards straight to the server with no popup or data update; the caller handles
		// the result and any failure.
		ServerCommManager.MailAction(action, msgIds, callback);
	}

	/// <summary>
	/// Redeem the specified mail.
	/// </summary>
	/// <param name="msgIds">Message identifiers.</param>
	/// <param name="callback">Callback.</param>
	public static void RedeemMail(List<string> msgIds, Action<bool, Dictionary<string, object>> callback)
	{
		// The same as MailAction with the action fixed to "redeem".
		ServerCommManager.MailAction("redeem", msgIds, callback);
	}

	/// <summary>
	/// Deletes the mail.
	/// </summary>
	/// <param name="msgIds">Message identifiers.</param>
	/// <param name="callback">Callback.</param>
	public static void DeleteMail(List<string> msgIds, Action<bool, Dictionary<string, object>> callback)
	{
		// The same as MailAction with the action fixed to "delete".
		ServerCommManager.MailAction("delete", msgIds, callback);
	}

	/// <summary>
	/// Reads the mail.
	/// </summary>
	/// <param name="msgIds">Message identifiers.</param>
	/// <param name="callback">Callback.</param>
	public static void ReadMail(List<string> msgIds, Action<bool, Dictionary<string, object>> callback)
	{
		// The same as MailAction with the action fixed to "read".
		ServerCommManager.MailAction("read", msgIds, callback);
	}


	/// <summary>
	/// Gets the stamina data.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void GetStaminaData(Action<bool, Dictionary<string, object>> callback)
	{
		// The server result goes straight to the caller, with no data update or popup.
		ServerCommManager.GetStaminaData(callback);
	}

	/// <summary>
	/// Restores the stamina.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static void RestoreStamina(Action<bool, Dictionary<string, object>> callback)
	{

	}

	/// <summary>
	/// Sets the avatar.
	/// </summary>
	/// <param name="_avatarID">Avatar identifier.</param>
	/// <param name="callback">Callback.</param>
	public static void SetAvatar(string _avatarID, Action<bool> callback)
	{
		ServerCommManager.SetAvatar(_avatarID, (success, data) => {
			if (success)
			{
				// A successful response's "data" updates the player info, avatar included.
				GameDataManager.PlayerDataManager.UpdateInfo((Dictionary<string, object>)data["data"]);
				callback(true);
			}
			else
			{
				PopupPanel _popup = PopupController.AddErrorConfirmPopup(data);
				_popup.onResponded = (PopupPanel.ResponseEnum _response) => {
					if(_response == PopupPanel.ResponseEnum.Yes)
					{
						SetAvatar(_avatarID, callback);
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
