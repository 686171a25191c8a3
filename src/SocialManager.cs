/*
 * Keeps the player's social lists in memory, each a dictionary from friend code to the raw entry
 * received: friends, random players, sent requests and received requests. Each list stays null
 * until its Deserialize method runs, and the properties hand out those same dictionary objects.
 * Random players are filtered against the player's own code and the other three lists when built,
 * so friends and requests should be loaded first; requests loaded later still remove matching
 * random players. The other methods query or edit entries in place by friend code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 社交管理遊戲數據
/// </summary>
public class SocialManager : MonoBehaviour
{
	/// <summary>
	/// Keyed by the friendCode inside each entry's profile; the value is the whole entry
	/// dictionary. The request lists use the same shape.
	/// </summary>
	private Dictionary<string, object> friendDict;
	/// <summary>
	/// Keyed by the entry's top-level friendCode, unlike the other three lists, which read it from
	/// profile.
	/// </summary>
	private Dictionary<string, object> randomPlayerDict;
	private Dictionary<string, object> sentRequestsDict;
	private Dictionary<string, object> receivedRequestsDict;
	
	public Dictionary<string, object> FriendList{ get { return friendDict; } }
	public Dictionary<string, object> RandomPlayerList{ get { return randomPlayerDict; } }
	public Dictionary<string, object> SentRequestsList{ get { return sentRequestsDict; } }
	public Dictionary<string, object> ReceivedRequestsList{ get { return receivedRequestsDict; } }

	#region Public Method
	
	/// <summary>
	/// 檢查朋友要求是否已寄送過
	/// </summary>
	/// <param name="friendCode">Friend code.</param>
	public bool IsRequestSent(string friendCode){
		// False both when the code is absent and when requests have not been deserialized yet.
		if(sentRequestsDict != null && sentRequestsDict.ContainsKey(friendCode)){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 檢查朋友要求是否有接收過
	/// </summary>
	/// <param name="friendCode">Friend code.</param>
	public bool IsRequestReceived(string friendCode){
		if(receivedRequestsDict != null && receivedRequestsDict.ContainsKey(friendCode)){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 朋友清單反序列化
	/// </summary>
	/// <param name="list">朋友清單資料</param>
	public void DeserializeFriendList(List<object> list)
	{
		// A new dictionary replaces the old one, so earlier friends are dropped; a friend code
		// seen twice keeps its last entry.
		this.friendDict = new Dictionary<string, object>();
		foreach (object obj in list) {
			var temp = (Dictionary<string, object>)obj;
			Dictionary<string, object> profile = (Dictionary<string, object>)(temp["profile"]);
			String friendCode = (String)profile["friendCode"];
			this.friendDict [friendCode] = temp;
		}
		
	}

	/// <summary>
	/// 隨機玩家清單反序列化
	/// </summary>
	/// <param name="list">隨機玩家清單資料</param>
	public void DeserializeRandomPlayerList(List<object> list){
		this.randomPlayerDict = new Dictionary<string, object>();
		foreach(object data in list){
			var temp = (Dictionary<string, object>)data;
			String friendCode = (String)temp["friendCode"];
			// Skips the player's own entry, existing friends and anyone with a pending request
			// either way; lists that are still null filter nothing.
			if(friendCode == GameDataManager.PlayerDataManager.FriendCode){
				continue;
			}
			if(friendDict != null && friendDict.ContainsKey(friendCode)){
				continue;
			}
			if(sentRequestsDict != null && sentRequestsDict.ContainsKey(friendCode)){
				continue;
			}
			if(receivedRequestsDict != null && receivedRequestsDict.ContainsKey(friendCode)){
				continue;
			}
			this.randomPlayerDict[friendCode] = temp;
		}
	}
	
	/// <summary>
	/// 朋友要求反序列化
	/// </summary>
	/// <param name="requestsdata">朋友要求資料</param>
	public void DeserializeFriendRequests(Dictionary<string, object> requestsdata){
        TwitchyDebug.Log("DeserializeFriendRequests:" + MiniJsonTools.ToJson(requestsdata));
		this.sentRequestsDict = new Dictionary<string, object>();
		this.receivedRequestsDict = new Dictionary<string, object>();
		if(requestsdata.ContainsKey("sent")){
			List<object> sendList = (List<object>)(requestsdata["sent"]);
			foreach(object obj in sendList){
				Dictionary<string, object> temp = (Dictionary<string, object>)obj;
				Dictionary<string, object> profile = (Dictionary<string, object>)(temp["profile"]);
				String friendCode = (String)profile["friendCode"];
				this.sentRequestsDict[friendCode] = temp;
				
				// Deserializing requests after the random list prunes it the same way its own
				// filter would.
				if(this.randomPlayerDict != null && this.randomPlayerDict.ContainsKey(friendCode)){
					this.randomPlayerDict.Remove(friendCode);
				}
			}
		}
		if(requestsdata.ContainsKey("received")){
			List<object> receiveList = (List<object>)(requestsdata["received"]);
			foreach(object obj in receiveList){
				Dictionary<string, object> temp = (Dictionary<string, object>)obj;
				Dictionary<string, object> profile = (Dictionary<string, object>)(temp["profile"]);
				String friendCode = (String)profile["friendCode"];
				this.receivedRequestsDict[friendCode] = temp;
				
				if(this.randomPlayerDict != null && this.randomPlayerDict.ContainsKey(friendCode)){
					this.randomPlayerDict.Remove(friendCode);
				}
			}
		}
	}
	
	/// <summary>
	/// 更新用于赠送的时间
	/// </summary>
	/// <param name="friendCode">朋友代碼</param>
	public void UpdateGiftTime(string friendCode){
		if(this.friendDict != null && this.friendDict.ContainsKey(friendCode)){
			Dictionary<string, object> friend = (Dictionary<string, object>)this.friendDict[friendCode];
			// The stored giftTime must be a string Convert.ToDateTime can parse, otherwise this
			// throws before the new time is written.
			DateTime oldTime= Convert.ToDateTime((string)friend["giftTime"]);
            // UtcNow is formatted with the current culture's default format and written into the
            // cached entry itself.
            friend["giftTime"] = DateTime.UtcNow.ToString();
			this.friendDict[friendCode] = friend;
		}
	}
	
	/// <summary>
	/// 刪除朋友
	/// </summary>
	/// <param name="friendCode">朋友代碼</param>
	public void RemoveFriend(string friendCode){
		if(this.friendDict != null && this.friendDict.ContainsKey(friendCode)){
			this.friendDict.Remove(friendCode);
		}
	}
	
	/// <summary>
	/// 刪除寄出及收到的朋友要求
	/// </summary>
	/// <param name="friendCode">朋友代碼</param>
	public void RemoveRequest(string friendCode){
		// Clears the code from both request lists, so one call serves both sent and received
		// requests.
		if(this.sentRequestsDict != null && this.sentRequestsDict.ContainsKey(friendCode)){
			this.sentRequestsDict.Remove(friendCode);
		}
		if(this.receivedRequestsDict != null && this.receivedRequestsDict.ContainsKey(friendCode)){
			this.receivedRequestsDict.Remove(friendCode);
		}
	}
	#endregion
}
