/*
 * Keeps a static, lazily built list of top guilds, each with a name, member count, member limit
 * and score. The list is filled from four guilds defined in code, which ObjHandler turns into
 * dictionaries, MiniJSON serializes and deserializes, and the dictionary constructor rebuilds.
 * AcceptLoadGuildsBriefingData pages through the list and loads it first if needed, while
 * GetRankedPlayerDataTotalNum reloads it and reports its size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using Twitchy.ObjHandler;

public class GuildData 
{
	// ------------------
	// -- Constructors
	// ------------------
	
	public GuildData(string _name, int _memberNum, int _maxMemberNum, int _score)
	{
		Constructor(_name, _memberNum, _maxMemberNum, _score);
	}
	
	/// <summary>
	/// Needs the keys name, memberNum, maxMemberNum and score; a missing key throws
	/// KeyNotFoundException, and a number outside int range makes Convert.ToInt32 throw
	/// OverflowException.
	/// </summary>
	public GuildData(Dictionary<string, System.Object> _paramsDict)
	{
		Constructor(
			Convert.ToString(_paramsDict["name"]),
			Convert.ToInt32(_paramsDict["memberNum"]),
			Convert.ToInt32(_paramsDict["maxMemberNum"]),
			Convert.ToInt32(_paramsDict["score"])
		);
	}
	
	// ------------------------
	// -- Properties
	// ------------------------
	protected string name = string.Empty;
	protected int memberNum;
	protected int maxMemberNum;
	protected int score;
	/// <summary>
	/// Null until the first load; each load assigns a new list, so a list read earlier through
	/// TopGuilds keeps its old entries.
	/// </summary>
	protected static List<GuildData> topGuilds;
	
	public string Name
	{
		get{return name;}
	}
	
	public int MemberNum
	{
		get{return memberNum;}
	}
	
	public int MaxMemberNum
	{
		get{return maxMemberNum;}
	}
	
	public int Score
	{
		get{return score;}
	}
	
	public static List<GuildData> TopGuilds
	{
		get{return topGuilds;}
	}
	
	// -------------------
	// -- Private Methods
	// -------------------
	protected static void ReportLoadGuildsBriefingData()
	{
		// Every call discards the previous list. Entries keep the order they are added, which here
		// is also descending score, but nothing sorts them.
		topGuilds = new List<GuildData>();
		List<GuildData> myCustomTopGuilds = new List<GuildData>();

		myCustomTopGuilds.Add(new GuildData("Avengers", 20, 20, 11229405));
    myCustomTopGuilds.Add(new GuildData("Power Ranger", 19, 20, 10305125));
    myCustomTopGuilds.Add(new GuildData("Mamamia", 37, 50, 200327));
    myCustomTopGuilds.Add(new GuildData("Criken", 12, 50, 173));

    // Only the objects rebuilt from the round trip enter topGuilds; the four guilds built above
    // are dropped.
    Dictionary<string, System.Object> myCustomTopGuildsDict = ObjHandler.GenerateObjsDictionary(myCustomTopGuilds.ConvertAll<System.Object>(new Converter<GuildData, System.Object>(ObjHandler.CastToSystemObject)));
    string myCustomTopGuildsJsonString = Json.Serialize(myCustomTopGuildsDict);
    Dictionary<string, System.Object> myCustomTopGuildsDeserDict = Json.Deserialize(myCustomTopGuildsJsonString) as Dictionary<string, System.Object>;
    List<Dictionary<string, System.Object>> myCustomTopGuildsDictList = ObjHandler.GenerateObjDictionaryList(typeof(GuildData), myCustomTopGuildsDeserDict);

    foreach(Dictionary<string, System.Object> iters in myCustomTopGuildsDictList)
    {
			topGuilds.Add(new GuildData(iters));
		}   
	}
	
	// -------------------
	// -- Public Methods
	// -------------------
	
	protected void Constructor(string _name, int _memberNum, int _maxMemberNum, int _score)
	{
		// Both constructors end up here; values are stored as given, with no check of memberNum
		// against maxMemberNum.
		this.name = _name;
		this.memberNum = _memberNum;
		this.score = _score;
		this.maxMemberNum = _maxMemberNum;
	}
	
	/// <summary>
	/// Returns entries from startingIndex to startingIndex plus count minus one, stopping at the end
	/// of the list; top guilds not yet loaded are loaded first. With 4 guilds, start 2 and count 2
	/// returns the last two.
	/// </summary>
	public static List<GuildData> AcceptLoadGuildsBriefingData(int _startingIndex, int _count)
	{
		List<GuildData> rankedGuildData = new List<GuildData>();
		if(topGuilds == null)
		{
			ReportLoadGuildsBriefingData();
		}
		// A count of zero or less yields an empty list, and a negative start throws
		// ArgumentOutOfRangeException from the list indexer.
		for(int i = _startingIndex; i < _startingIndex + _count && i < topGuilds.Count; i++)
		{
			rankedGuildData.Add(TopGuilds[i]);
		}
		return rankedGuildData;
	}
	
	public static int GetRankedPlayerDataTotalNum()
	{
		// Reloads on every call, so with the guilds above it returns 4 and replaces any list read
		// earlier.
		ReportLoadGuildsBriefingData();
		return TopGuilds.Count;
	}
}
