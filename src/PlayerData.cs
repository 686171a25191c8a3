/*
 * Supplies player records for the current player, their friends and a ranking list, all built from
 * values written in this class. Each loader creates PlayerData or CarData objects, turns them into
 * dictionaries with ObjHandler, serializes and deserializes them with MiniJSON, and rebuilds them
 * through the dictionary constructor. The current player sits in the static myPlayer and is loaded
 * lazily by MyPlayer or on request by the Accept methods; cars and friends are per-instance lists
 * filled on demand. The ranked list is static and shared by all callers.
 */
using UnityEngine;
using System; 
using System.Collections.Generic;
using Twitchy.ObjHandler;
using MiniJSON;
using LogicalClasses;

public class PlayerData
{
	protected int level;
	protected int rank;
	protected int rankingPoint;
	protected int league;
	protected int coin;
	protected int gem;
	protected int exp;
	protected int maxExp;
	protected int stamina;
	protected int maxStamina;
	protected int energy;
	protected int gameWonCount;
	protected int gameLostCount;
	protected int gameTieCount;
	protected List<CarData> cars;
	protected List<PlayerData> friends;
	protected List<PlayerData> pendingFriends;
	protected static List<PlayerData> rankedPlayers;
	protected string id = string.Empty;
	protected string name = string.Empty;
	protected string avatarID = string.Empty;

	// ===============
	// == Constructor
	// ===============
	protected static PlayerData myPlayer = null;
	
	/// <summary>
	/// The league is stored as its int value; coin, gem, energy and the game counts are set by
	/// neither constructor and start at zero.
	/// </summary>
	public PlayerData(string _id, string _name, int _level, int _rank, int _rankingPoint, LeagueEnum _league)
	{
		Constructor(_id, _name, _level, _rank, _rankingPoint, (int) _league);
	}
	
	/// <summary>
	/// Reads exactly the six keys id, name, level, rank, rankingPoint and league; a missing key
	/// throws KeyNotFoundException, and a number outside int range makes Convert.ToInt32 throw
	/// OverflowException. Every loader rebuilds its objects through this constructor after the JSON
	/// round trip.
	/// </summary>
	public PlayerData(Dictionary<string, System.Object> _paramDictionary)
	{
		Constructor(Convert.ToString(_paramDictionary["id"]), Convert.ToString(_paramDictionary["name"]), Convert.ToInt32(_paramDictionary["level"]),
		            Convert.ToInt32(_paramDictionary["rank"]), 
		            Convert.ToInt32(_paramDictionary["rankingPoint"]), Convert.ToInt32(_paramDictionary["league"]));
	}
	
	// =====================================
	// == Properties, Getters and Setters
	// =====================================
	public static PlayerData MyPlayer
	{
		// The first read builds the default player with its details and cars; later reads return
		// the same object until AcceptLoadMyPlayerData(true) or AcceptCreateNewMyPlayerData
		// replaces it.
		get
		{
			if (myPlayer == null)
			{
				ReportLoadMyPlayerData();
			}
			
			return PlayerData.myPlayer;
		}
	}
	
	public string ID
	{
		get{return this.id;}
	}
	
	public string Name
	{
		get{return this.name;}
	}
	
	public int Level
	{
		get{return this.level;}
	}
	
	public int Rank
	{
		get{return this.rank;}
	}
	
	public int RankingPoint
	{
		get{return this.rankingPoint;}
	}
	
	/// <summary>
	/// Casts the stored int back, so a stored 1 reads as SILVER.
	/// </summary>
	public LeagueEnum League
	{
		get{return (LeagueEnum) this.league;}
	}
	
	public int Coin
	{
		get{return this.coin;}
	}
	
	public int Gem
	{
		get{return this.gem;}
	}
	
	public int Exp
	{
		get{return this.exp;}
	}
	
	public int Stamina
	{
		get{return this.stamina;}
	}
	
	public int Energy
	{
		get{return this.energy;}
	}
	
	public int GameWonCount
	{
		get{return this.gameWonCount;}
	}
	
	public int GameLostCount
	{
		get{return this.gameLostCount;}
	}
	
	public int GameTieCount
	{
		get{return this.gameTieCount;}
	}
	
	/// <summary>
	/// Null until ReportLoadCarData runs; the player loaders call it for myPlayer, but other
	/// instances, such as friends, keep null until AcceptLoadCarData is called on them.
	/// </summary>
	public List<CarData> Cars
	{
		get{return this.cars;}
	}
	
	/// <summary>
	/// Null until AcceptLoadFriendData runs on this instance; nothing else fills it or
	/// PendingFriends.
	/// </summary>
	public List<PlayerData> Friends
	{
		get{return this.friends;}
	}
	
	public List<PlayerData> PendingFriends
	{
		get{return this.pendingFriends;}
	}
	
	/// <summary>
	/// Null until AcceptRetrieveRankedPlayerData or GetRankedPlayerDataTotalNum first loads it;
	/// each reload puts a new list here, so a list obtained earlier keeps its old entries.
	/// </summary>
	public static List<PlayerData> RankedPlayers
	{
		get{return PlayerData.rankedPlayers;}
	}

	// ==================
	// == Local method
	// ==================
	
	/// <summary>
	/// Reports the others my player detail.
	/// </summary>
	protected static void ReportMyPlayerDetail()
	{
		// Does nothing when no player is loaded. It must run after myPlayer is rebuilt, because
		// the dictionary constructor fills only six fields and would leave coin, gem, energy and
		// the game counts at zero.
		if(myPlayer == null)
		{
			return;
		}
		
		myPlayer.coin = 1000;
		myPlayer.gem = 1;
		myPlayer.energy = 100;
		myPlayer.gameWonCount = 2;
		myPlayer.gameLostCount = 1;
		myPlayer.gameTieCount = 1;
	}
	
	/// <summary>
	/// Same steps as ReportLoadMyPlayerData but with the given name; the new object replaces
	/// myPlayer, so its friends list starts null again.
	/// </summary>
	protected static void CreateNewMyPlayerData(string _name)
	{
		// Only the fields this object passes through the JSON round trip reach myPlayer; the
		// object itself is discarded.
		PlayerData defC = new PlayerData("1", _name, 22, 630, 29405, PlayerData.LeagueEnum.GOLD);
		Dictionary<string, System.Object> dicC = ObjHandler.GenerateObjDictionary(defC);
		string jsonStringC = Json.Serialize(dicC);
		
		Dictionary<string, System.Object> deserializedDataDicC = Json.Deserialize(jsonStringC) as Dictionary<string, System.Object>;
		
		// myPlayer must be set before the next two calls: ReportMyPlayerDetail returns early on
		// null, and ReportLoadCarData runs on this instance.
		myPlayer = new PlayerData(deserializedDataDicC);
		
		ReportMyPlayerDetail();
		
		myPlayer.ReportLoadCarData();
	}
	
	/// <summary>
	/// Builds the default player named Rookie; MyPlayer calls it when no player is loaded, and
	/// AcceptLoadMyPlayerData calls it to replace any earlier player.
	/// </summary>
	protected static void ReportLoadMyPlayerData()
	{
		PlayerData defC = new PlayerData("1", "Rookie", 22, 630, 29405, PlayerData.LeagueEnum.GOLD);
		Dictionary<string, System.Object> dicC = ObjHandler.GenerateObjDictionary(defC);
		string jsonStringC = Json.Serialize(dicC);
		
		Dictionary<string, System.Object> deserializedDataDicC = Json.Deserialize(jsonStringC) as Dictionary<string, System.Object>;
		
		myPlayer = new PlayerData(deserializedDataDicC);
		
		ReportMyPlayerDetail();
		
		myPlayer.ReportLoadCarData();
	}
	
	protected void ReportLoadCarData()
	{
		// Replaces any existing list, so a reload drops earlier cars. Every CarData constructor
		// also appends to the static CarData.Cars, so each call adds six entries there, the three
		// built below and their three rebuilt copies, while this.cars gets three.
		cars = new List<CarData>();
		
		List<LogicalClasses.CarData> myCarData = new List<LogicalClasses.CarData>();
		myCarData.Add(new CarData("32", 7, 17, 23, 18, 10, 6, "Emperor"));
		myCarData.Add(new CarData("39", 11, 18, 33, 16, 12, 11, "Tiger"));
		myCarData.Add(new CarData("121", 16, 38, 43, 26, 32, 41, "Sonic"));
		
		Dictionary<string, System.Object> myCarDataDict = 
			ObjHandler.GenerateObjsDictionary(myCarData.ConvertAll<System.Object>(new Converter<LogicalClasses.CarData, System.Object>(ObjHandler.CastToSystemObject)));
		string myCarDataJSONString = Json.Serialize(myCarDataDict);
		Dictionary<string, System.Object> myCarDataDeDict = Json.Deserialize(myCarDataJSONString) as Dictionary<string, System.Object>;
		// These dictionaries go to the CarData dictionary constructor, so they must hold its keys
		// id, level, speed, acceleration, weight, handling, traction and name.
		List<Dictionary<string, System.Object>> myCarDataDictList = ObjHandler.GenerateObjDictionaryList(typeof(CarData), myCarDataDeDict);
		
		foreach(Dictionary<string, System.Object> iters in myCarDataDictList)
		{
			cars.Add(new LogicalClasses.CarData(iters));
		}
	}
	
	protected void ReportLoadFriendData()
	{
		// Both lists are replaced on each call; entries keep insertion order and IDs need not be
		// unique, as two friends below share ID 7.
		this.friends = new List<PlayerData>();
		this.pendingFriends = new List<PlayerData>();
		
		List<PlayerData> myPlayerFriends = new List<PlayerData>();
		myPlayerFriends.Add(new PlayerData("2", "MarioLol", 13, 111, 234442, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("3", "Kinky", 6, 1121, 234123, PlayerData.LeagueEnum.SILVER));
		myPlayerFriends.Add(new PlayerData("104", "Zep", 1, 11331, 232342, PlayerData.LeagueEnum.BRONZE));
		myPlayerFriends.Add(new PlayerData("5", "Luke", 2, 211, 1234442, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("6", "HOHOHOHO", 15, 11, 2311, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("7", "@@XXX", 44, 222, 123445, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("10", "MightyMe", 11, 1732, 12, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("123", "Franco", 9, 100, 333, PlayerData.LeagueEnum.SILVER));
		myPlayerFriends.Add(new PlayerData("22", "Yoshi", 23, 90, 44534, PlayerData.LeagueEnum.GOLD));
		myPlayerFriends.Add(new PlayerData("7", "Yoshinia", 7, 90, 44534, PlayerData.LeagueEnum.BRONZE));
		myPlayerFriends.Add(new PlayerData("32", "Mama", 11, 90, 44534, PlayerData.LeagueEnum.BRONZE));
		myPlayerFriends.Add(new PlayerData("12", "Chalk", 3, 90, 44534, PlayerData.LeagueEnum.BRONZE));
		
		Dictionary<string, System.Object> myPlayerFriendsDict = ObjHandler.GenerateObjsDictionary(myPlayerFriends.ConvertAll<System.Object>(new Converter<PlayerData, System.Object>(ObjHandler.CastToSystemObject)));
		string myPlayerFriendsJSONString = Json.Serialize(myPlayerFriendsDict);
		
		List<PlayerData> myPendingPlayerFriends = new List<PlayerData>();
		myPendingPlayerFriends.Add(new PlayerData("23", "BeeBee", 33, 34, 234, PlayerData.LeagueEnum.GOLD));
		myPendingPlayerFriends.Add(new PlayerData("33", "Frank", 6, 43, 12223, PlayerData.LeagueEnum.BRONZE));
		myPendingPlayerFriends.Add(new PlayerData("204", "Dragoon", 2, 927, 3242, PlayerData.LeagueEnum.BRONZE));
		
		Dictionary<string, System.Object> myPendingPlayerFriendsDict = ObjHandler.GenerateObjsDictionary(myPendingPlayerFriends.ConvertAll<System.Object>(new Converter<PlayerData, System.Object>(ObjHandler.CastToSystemObject)));
		string myPendingPlayerFriendsJSONString = Json.Serialize(myPendingPlayerFriendsDict);
		
		Dictionary<string, System.Object> myPlayerFriendsDeDict = Json.Deserialize(myPlayerFriendsJSONString) as Dictionary<string, System.Object>;
		List<Dictionary<string, System.Object>> myPlayerFriendsDictList = ObjHandler.GenerateObjDictionaryList(typeof(PlayerData), myPlayerFriendsDeDict );
		Dictionary<string, System.Object> myPendingPlayerFriendsDeDict = Json.Deserialize(myPendingPlayerFriendsJSONString) as Dictionary<string, System.Object>;
		List<Dictionary<string, System.Object>> myPendingPlayerFriendsDictList = ObjHandler.GenerateObjDictionaryList(typeof(PlayerData), myPendingPlayerFriendsDeDict );
		
		// Only the rebuilt objects enter the lists; the ones built above are dropped.
		foreach(Dictionary<string, System.Object> iters in myPlayerFriendsDictList)
		{
			this.friends.Add(new PlayerData(iters));
		}
		
		foreach(Dictionary<string, System.Object> iters in myPendingPlayerFriendsDictList)
		{
			this.pendingFriends.Add(new PlayerData(iters));
		}   
	}
	
	protected static List<PlayerData> RetrieveRankedPlayersData()
	{
		// Replaces the static list on every call. Entries keep the order they are added below;
		// nothing sorts them by rank or rankingPoint, and several share an ID.
		rankedPlayers = new List<PlayerData>();
		List<PlayerData> myCustomRankedPlayers = new List<PlayerData>();

		myCustomRankedPlayers.Add(new PlayerData("7", "@@XXX", 44, 222, 123445, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("23", "BeeBee", 33, 34, 234, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("22", "Yoshi", 23, 90, 44534, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("2", "MarioLol", 13, 111, 234442, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("10", "MightyMe", 11, 1732, 12, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("41", "Napoleon", 11, 11732, 12, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("23", "Alexander", 11, 5463, 12, PlayerData.LeagueEnum.SILVER));
		myCustomRankedPlayers.Add(new PlayerData("10", "Catherine", 11, 1732, 12, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("13", "George", 11, 1732, 12, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("55", "Elizabeth", 11, 32732, 12, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("19", "Shuja", 11, 1732, 12, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("24", "Toshiyuki", 11, 1732, 12, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("67", "Haruchika", 11, 173730, 12, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("30", "Norick", 11, 3445, 12, PlayerData.LeagueEnum.SILVER));
		myCustomRankedPlayers.Add(new PlayerData("22", "Katsuaki", 11, 1732, 12, PlayerData.LeagueEnum.SILVER));
		myCustomRankedPlayers.Add(new PlayerData("17", "Norihiko", 11, 1732, 12, PlayerData.LeagueEnum.BRONZE));
		myCustomRankedPlayers.Add(new PlayerData("23", "Yama", 11, 1732, 12, PlayerData.LeagueEnum.GOLD));
		myCustomRankedPlayers.Add(new PlayerData("23", "Lin", 11, 1732, 12, PlayerData.LeagueEnum.GOLD));

    Dictionary<string, System.Object> myCustomRankedPlayersDict = ObjHandler.GenerateObjsDictionary(myCustomRankedPlayers.ConvertAll<System.Object>(new Converter<PlayerData, System.Object>(ObjHandler.CastToSystemObject)));
    string myCustomRankedPlayersJsonString = Json.Serialize(myCustomRankedPlayersDict);
    Dictionary<string, System.Object> myCustomRankedPlayersDeserDict = Json.Deserialize(myCustomRankedPlayersJsonString) as Dictionary<string, System.Object>;
    List<Dictionary<string, System.Object>> myCustomRankedPlayersDictList = ObjHandler.GenerateObjDictionaryList(typeof(PlayerData), myCustomRankedPlayersDeserDict);

    foreach(Dictionary<string, System.Object> iters in myCustomRankedPlayersDictList)
    {
			rankedPlayers.Add(new PlayerData(iters));
		}
			
		// Returns the shared static list itself, so changes made by the caller show up in
		// RankedPlayers.
		return rankedPlayers;
	}
	
	// =====================
	// == Public methods
	// =====================
	protected void Constructor(string _id, string _name, int _level, int _rank, int _rankingPoint, int _league)
	{
		// Sets only the identity and ranking fields; both public constructors end up here.
		this.id = _id;
		this.name = _name;
		this.level = _level;
		this.rank = _rank;
		this.rankingPoint = _rankingPoint;
		this.league = _league;
	}
	
	/// <summary>
	/// Accepts the create new my player data locally
	/// </summary>
	/// <param name="_name">Name.</param>
	public static void AcceptCreateNewMyPlayerData(string _name)
	{
		// Always replaces myPlayer, even when one is already loaded.
		CreateNewMyPlayerData(_name);
	}

	/// <summary>
	/// Accepts the load my player data.
	/// </summary>
	/// <returns><c>true</c>, if load my player data was accepted, <c>false</c> otherwise.</returns>
	/// <param name="_reload">If set to <c>true</c> _reload.</param>
	public static bool AcceptLoadMyPlayerData(bool _reload = false)
	{
		// Returns false without work when a player exists and no reload is asked. A reload swaps
		// in a new object, so references taken earlier from MyPlayer still point to the old one.
		if(myPlayer != null && _reload == false)
		{
			return false;
		}
		
		ReportLoadMyPlayerData();

		return true;
	}
	
	/// <summary>
	/// Accepts the load car data.
	/// </summary>
	/// <returns><c>true</c>, if load car data was accepted, <c>false</c> otherwise.</returns>
	/// <param name="_reload">If set to <c>true</c> _reload.</param>
	public bool AcceptLoadCarData(bool _reload = false)
	{
		// On myPlayer this returns false unless _reload is true, because the player loaders
		// already fill its cars.
		if(this.cars != null && _reload == false)
		{
			return false;
		}
		
		ReportLoadCarData();
		
		return true;
	}
	
	/// <summary>
	/// Accepts the load friend data.
	/// </summary>
	/// <returns><c>true</c>, if load friend data was accepted, <c>false</c> otherwise.</returns>
	/// <param name="_reload">If set to <c>true</c> _reload.</param>
	public bool AcceptLoadFriendData(bool _reload = false)
	{
		// A reload rebuilds both friends and pending friends.
		if(this.friends != null && _reload == false)
		{
			return false;
		}
		
		ReportLoadFriendData();
		return true;
	}
	
	/// <summary>
	/// Accepts the retrieve ranked player data.
	/// </summary>
	/// <returns>The retrieve ranked player data.</returns>
	/// <param name="_startingIndex">Starting index.</param>
	/// <param name="_count">Count.</param>
	public static List<PlayerData> AcceptRetrieveRankedPlayerData(int _startingIndex, int _count)
	{
		// The result is a new list, but its items are the shared ranked objects.
		List<PlayerData> rankedPlayerData = new List<PlayerData>();
		if(rankedPlayers == null)
		{
			RetrieveRankedPlayersData();
		}
		// With 18 ranked players, start 15 and count 5 take indices 15, 16 and 17, so three
		// entries come back. A count of zero or less returns an empty list, and a negative start
		// throws ArgumentOutOfRangeException from the list indexer.
		for(int i = _startingIndex; i < _startingIndex + _count && i < rankedPlayers.Count; i++)
		{
			rankedPlayerData.Add(RankedPlayers[i]);
		}
		return rankedPlayerData;
	}
	
	/// <summary>
	/// Rebuilds the ranked list before counting, so it returns 18 with the entries above and
	/// replaces any list held from earlier calls.
	/// </summary>
	public static int GetRankedPlayerDataTotalNum()
	{
		RetrieveRankedPlayersData();
		return rankedPlayers.Count;
	}
	
	/// <summary>
	/// Returns a fixed count that does not depend on rankedPlayers or any loaded data.
	/// </summary>
	public static int GetTopPlayerDataTotalNum()
	{
		return 10000;
	}
	
	/// <summary>
	/// Values follow declaration order, GOLD 0, SILVER 1 and BRONZE 2, and are kept as these ints
	/// in the league field.
	/// </summary>
	public enum LeagueEnum
	{
		GOLD,
		SILVER,
		BRONZE
	}
}
