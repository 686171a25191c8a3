using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameCalls;

/// <summary>
/// Friends, story and ranked races, mail, options and notifications through the game's handlers
/// against the server stand-in, then the ticket, badge, daily bonus and mail listing rules.
/// </summary>
[Collection("started game")]
public class SocialRaceTests
{
    /// <summary>A signed-up player: the credential the game saved, and the friend code it was given.</summary>
    class Player
    {
        public Dictionary<string, object> Credential;
        public string Id, FriendCode;
        public int GiftPoints;
    }

    /// <summary>Reaches AddFriendsAction's search, where the friend code is checked.</summary>
    class FriendSearch : AddFriendsAction
    {
        public void Search(string code) { searchingFriend(code); }
    }

    /// <summary>Reaches the options page's "show secret code" button.</summary>
    class Options : OptionAction
    {
        public void ShowSecretCode() { handleOnClickShowSecretCodeBtn(); }
    }

    static PlayerDataManager Me { get { return GameDataManager.PlayerDataManager; } }
    static SocialManager Social { get { return GameDataManager.SocialManager; } }
    static PvpDataManager Pvp { get { return GameDataManager.PvpDataManager; } }

    public SocialRaceTests(StartedGame game) { Assert.True(game.LocalInitialized); }

    /// <summary>Signs a new player up as the sign-up screens do; the new player stays logged in.</summary>
    static Player SignUp(string name)
    {
        Dictionary<string, object> beginning = null;
        // GetBeginningData has to call back before it returns, because beginning is read on the
        // next line.
        GameDataManager.GetBeginningData(data => beginning = data);
        string avatar = (string)((List<object>)beginning["avatar"])[0];
        string pack = (string)((Dictionary<string, object>)((List<object>)beginning["startPack"])[0])["packId"];
        Assert.True(Wait(done => PlayerAPIHandler.Signup(name, avatar, pack, done)));
        // The credential is copied so this player's login still works after the next sign-up saves
        // another.
        return new Player
        {
            Credential = new Dictionary<string, object>(GameLocalSaveManager.GetPlayerCredential()),
            Id = Me.PlayerId, FriendCode = Me.FriendCode, GiftPoints = Me.GetCurrency(StoreDataManager.Currency.giftpoints)
        };
    }

    static void LogIn(Player p)
    {
        Assert.True(Wait(done => PlayerAPIHandler.Login(p.Credential, done)));
        Assert.Equal(p.Id, Me.PlayerId);
    }

    [Fact]
    public void TwoPlayersBecomeFriendsAndOneSendsAGiftThenRemovesTheOther()
    {
        // Ben signs up last, so he is the one logged in for the search and request.
        Player ann = SignUp("Ann"), ben = SignUp("Ben");

        // Ben finds Ann by her friend code and asks her.
        Dictionary<string, object> found = Result<Dictionary<string, object>>(done => SocialAPIHandler.SearchPlayerByFriendCode(ann.FriendCode, done));
        Assert.Equal("Ann", found["name"]);
        Assert.True(Wait(done => SocialAPIHandler.SendFriendRequest(ann.FriendCode, done)));
        Assert.True(Social.IsRequestSent(ann.FriendCode));

        // Ann accepts, then sends Ben a gift.
        LogIn(ann);
        // Ann's received requests are loaded only after she logs in and fetches them.
        Assert.True(Wait(done => SocialAPIHandler.GetFriendRequests(done)));
        string requestId = (string)((Dictionary<string, object>)Social.ReceivedRequestsList[ben.FriendCode])["requestId"];
        Assert.True(Wait(done => SocialAPIHandler.AcceptFriendRequest(ben.FriendCode, requestId, done)));
        // Accepting removes the request from the received list.
        Assert.False(Social.IsRequestReceived(ben.FriendCode));
        string benId = (string)((Dictionary<string, object>)Social.FriendList[ben.FriendCode])["friendId"];
        Assert.True(Wait(done => SocialAPIHandler.SendGiftPoints(ben.FriendCode, benId, done)));

        // Ben has the gift, and removes Ann.
        LogIn(ben);
        // Compared with the gift points Ben had at sign-up.
        Assert.True(Me.GetCurrency(StoreDataManager.Currency.giftpoints) > ben.GiftPoints);
        Assert.True(Wait(done => SocialAPIHandler.GetFriendList(done)));
        string annId = (string)((Dictionary<string, object>)Social.FriendList[ann.FriendCode])["friendId"];
        Assert.True(Wait(done => SocialAPIHandler.RemoveFriend(ann.FriendCode, annId, done)));
        Assert.True(Wait(done => SocialAPIHandler.GetFriendList(done)));
        Assert.Empty(Social.FriendList);
    }

    [Fact]
    public void ARequestToYourselfOrWithACodeOfTheWrongLengthIsRefused()
    {
        Player me = SignUp("Solo");
        var search = new FriendSearch();
        ClosePopups();
        // The first attempt is the player's own code; the second is one character too long.
        foreach (var attempt in new[] { new[] { me.FriendCode, "ADD_SELF_ERROR" }, new[] { me.FriendCode + "X", "FRIENDCODE_FORMAT_ERROR" } })
        {
            search.Search(attempt[0]);
            // The popup appears only after a few frames have run.
            PlayerLoop.RunFrames(5);
            PopupPanel popup = PopupController.GetCurrentTopPupup();
            Assert.Contains(popup.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => t.text == Twitchy.Localization.TwitchyDynamicLocalizer.Get(attempt[1]));
            ClosePopups();
        }
    }

    [Fact]
    public void AStoryRaceStartedAndFinishedGivesItsRewardsAndUsesStamina()
    {
        SignUp("Story");
        int stamina = Me.GetStamina(StaminaType.Stamina), coins = Me.GetCurrency(StoreDataManager.Currency.coins);
        CarSpecs specs = new CarSpecs(Me.GetRaceCarData(Me.MainCarId), GameDataManager.PartsDataManager.RaceStaticFactors);
        var factors = new Dictionary<string, object> { { "coinfactor", specs.coinFactor }, { "expfactor", specs.expFactor }, { "itemfactor", specs.giftFactor } };

        string raceId = Result<string>(done => RaceAPIHandler.StartStoryRace("a1s01", factors, done));
        // The stamina is taken when the race starts, not when it finishes.
        Assert.Equal(stamina - 5, Me.GetStamina(StaminaType.Stamina));

        var score = new Dictionary<string, object> { { "time", 40000L }, { "score", 6500L } };
        Dictionary<string, object> result = Result<Dictionary<string, object>>(done => RaceAPIHandler.FinishStoryRace("a1s01", raceId, 3, score, done));
        var gained = (Dictionary<string, int>)result["update"];
        // Math.Round rounds halves to even, so a factor giving 151.5 coins expects 152, and one
        // giving 152.5 also expects 152.
        Assert.Equal((int)Math.Round(150 * specs.coinFactor), gained["coins"]);
        Assert.True(gained["exp"] > 0);
        Assert.Equal(coins + gained["coins"], Me.GetCurrency(StoreDataManager.Currency.coins));
        // The rank passed on finishing becomes the stage's rank.
        Assert.Equal(3, Me.GetStageRank("a1s01"));
    }

    [Fact]
    public void ARankedRaceAgainstAnOpponentMovesThePlayerOnTheBoardAndSetsTheBadge()
    {
        SignUp("Rival");
        Player me = SignUp("Ranked");
        Assert.True(Wait(done => EventAPIHandler.LoadPvpEvents(done)));
        string eventId = Pvp.GetPvpEventId(), stageId = Pvp.GetCurrentPvpStageId();
        // Before registering, the player holds no ticket, locally or on the server.
        Assert.Null(Result<Dictionary<string, object>>(done => Pvp.GetPvpTicketRecord(done)));

        int tickets = Me.GetStamina(StaminaType.PVCTicket);
        Assert.True(Wait(done => RaceAPIHandler.RegisterRankedRace(eventId, done)));
        // Registering a ranked race costs one PVC ticket.
        Assert.Equal(tickets - 1, Me.GetStamina(StaminaType.PVCTicket));
        var opponents = (List<object>)Pvp.LastTicketRecord["opponents"];
        Assert.Equal(2, opponents.Count);

        // The race against the first opponent, whose car the ticket brought.
        var opponent = (Dictionary<string, object>)opponents[0];
        // The opponent's car has to be loaded already, brought with the ticket.
        Assert.NotNull(Pvp.GetRaceCarData((string)opponent["id"]));
        var powerups = new Dictionary<string, object> { { "autostart", false }, { "battery", "E0001" }, { "oil", "O0001" } };
        string raceId = Result<string>(done => RaceAPIHandler.StartRankedRace(eventId, (string)opponent["id"], (bool)opponent["isNpc"], powerups, done));
        var score = new Dictionary<string, object> { { "time", 40000L }, { "score", 6500L } };
        var result = Result<Dictionary<string, object>>(done => RaceAPIHandler.FinishRankedRaces(eventId, stageId, raceId, 1, score, done));
        Assert.Equal("PVC", result["mode"]);

        Dictionary<string, object> record = Pvp.PlayerRaceRecord;
        // One won race, at rank 1, gives 20 ranking points.
        Assert.Equal(20, Convert.ToInt32(record["rankingPts"]));
        Assert.Equal(1, Convert.ToInt32(record["wins"]));
        List<object> board = Result<List<object>>(done => Pvp.GetLeaderboard(done));
        var row = board.Cast<Dictionary<string, object>>().Single(r => (string)r["playerId"] == me.Id);
        Assert.Equal(record["rank"], row["rank"]);
        // 20 points is under 100, so the badge is Bronze whatever the place.
        Assert.Equal(PvpDataManager.Badge.Bronze, Pvp.GetBadgeIdx(Convert.ToInt32(row["rankingPts"]), Convert.ToInt32(row["rank"]), Convert.ToInt32(row["total"])));
    }

    [Fact]
    public void AMailDeletedIsGoneFromTheMailbox()
    {
        SignUp("Mail");
        Assert.True(Wait(done => PlayerAPIHandler.GetMailMessages(done)));
        var ids = new List<string> { Me.MailData.Cast<Dictionary<string, object>>().First(m => (string)m["msgType"] == "message")["msgId"].ToString() };
        Assert.NotNull(Result<Dictionary<string, object>>(done => PlayerAPIHandler.DeleteMail(ids, done)));
        // Removed locally as the game does; the second fetch checks that the server dropped it as
        // well.
        Me.DeleteMails(ids);
        Assert.DoesNotContain(Me.MailData.Cast<Dictionary<string, object>>(), m => (string)m["msgId"] == ids[0]);
        Assert.True(Wait(done => PlayerAPIHandler.GetMailMessages(done)));
        Assert.DoesNotContain(Me.MailData.Cast<Dictionary<string, object>>(), m => (string)m["msgId"] == ids[0]);
    }

    [Fact]
    public void OptionsSavedAreReadBackAfterARestart()
    {
        // What OptionAction does: the sliders set the volumes, leaving the page saves them.
        var options = GameLocalSaveManager.GetOptionData();
        AudioManager.SetBGMVolume(0.25f);
        AudioManager.SetSFXVolume(0.75f);
        // The saved values are read from AudioManager, so they are what the sliders would have
        // set.
        options[Twitchy.Util.GetName(GameLocalSaveManager.OptionKey.BGMVolume)] = AudioManager.GetBGMVolume();
        options[Twitchy.Util.GetName(GameLocalSaveManager.OptionKey.SFXVolume)] = AudioManager.GetSFXVolume();
        GameLocalSaveManager.SaveOptionData();
        // Reset to 1 so the asserts below pass only if the restart reads the saved volumes back.
        AudioManager.SetBGMVolume(1f);
        AudioManager.SetSFXVolume(1f);

        // A restart: the scene's manager goes, a new one reads the same folder.
        GameObject old = UnityEngine.Object.FindObjectOfType<GameLocalSaveManager>().gameObject;
        Transform parent = old.transform.parent;
        // DestroyImmediate, unlike Destroy, removes the old manager now, before the new one is
        // added.
        UnityEngine.Object.DestroyImmediate(old);
        GameObject fresh = new GameObject("GameLocalSaveManager");
        fresh.transform.SetParent(parent);
        fresh.AddComponent<GameLocalSaveManager>();
        // Initialize has to read the options back and apply them to AudioManager for the volumes
        // to return.
        GameLocalSaveManager.Initialize();

        // 0.25 and 0.75 are exact in binary floating point, so an exact comparison holds after the
        // save and reload.
        Assert.Equal(0.25f, AudioManager.GetBGMVolume());
        Assert.Equal(0.75f, AudioManager.GetSFXVolume());
    }

    [Fact]
    public void OptionsShowTheSavedSecretCode()
    {
        Player me = SignUp("Secret");
        ClosePopups();
        new Options().ShowSecretCode();
        PopupPanel warning = PopupController.GetCurrentTopPupup();
        // The popup is deleted by hand after the answer, so the next top popup is the one with the
        // code.
        warning.onResponded(PopupPanel.ResponseEnum.Yes);
        PopupController.DeletePopup(warning);
        PlayerLoop.RunFrames(5);

        PopupPanel shown = PopupController.GetCurrentTopPupup();
        Assert.Contains(shown.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => t.text.Contains((string)me.Credential["secret"]));
        ClosePopups();
    }

    [Fact]
    public void NotificationsAreSentToAndStoppedInThePlugin()
    {
        // Cleared so only the calls made here are compared.
        AndroidJavaObject.Calls.Clear();
        // The Stamina value reaches the plugin as 1, with the title, text and 600 passed through.
        NotificationManager.SendNotification((int)NotificationManager.NotificationNoEnum.Stamina, "Stamina", "Full", 600);
        NotificationManager.StopNotifications();
        Assert.Equal(new[]
        {
            "com.twitchy.notification.NotificationPlugin.AcceptSendNotificationRequest(1,Stamina,Full,600)",
            "com.twitchy.notification.NotificationPlugin.AcceptCancelAllPendingNotificationRequest()"
        }, AndroidJavaObject.Calls);
    }

    // ---- Rules ----

    static Dictionary<string, object> Ticket(DateTime start, string eventId, string playerId)
    {
        // The invariant culture keeps the time format the same on any machine; the opponents list
        // starts empty.
        return new Dictionary<string, object>
        {
            { "startTime", start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }, { "racesLeft", 3 },
            { "eventId", eventId }, { "playerId", playerId }, { "opponents", new List<object>() }
        };
    }

    [Fact]
    public void ALocalTicketIsReusedOnlyForTheSameEventAndPlayerWithMoreThanASecondLeft()
    {
        Player me = SignUp("Tickets");
        Assert.True(Wait(done => EventAPIHandler.LoadPvpEvents(done)));
        string eventId = Pvp.GetPvpEventId();
        // The server's time offset is added, so the ticket ages on the clock the ticket timer
        // uses.
        DateTime now = DateTime.UtcNow + TicketTimer.TimeOffset;

        // Reused at once, without the server; the two places are filled with different NPCs.
        GameLocalSaveManager.SaveTicketRecord(Ticket(now.AddSeconds(60 - Pvp.TicketTime), eventId, me.Id));
        Dictionary<string, object> reused = null;
        // No Wait here: the local ticket is taken without the server, so the callback has run by
        // the next line.
        Pvp.GetPvpTicketRecord((ok, d) => reused = d);
        Assert.NotNull(reused);
        var npcs = ((List<object>)Pvp.LastTicketRecord["opponents"]).Cast<Dictionary<string, object>>().ToList();
        // The two empty places are filled with two different NPCs.
        Assert.Equal(2, npcs.Select(o => o["id"]).Distinct().Count());
        Assert.All(npcs, o => Assert.True((bool)o["isNpc"]));

        // Another player's ticket, another event's, or one with a second left: dropped, and the server
        // (where this player holds no ticket) asked.
        foreach (var stale in new[]
        {
            Ticket(now.AddSeconds(60 - Pvp.TicketTime), eventId, "someone else"),
            Ticket(now.AddSeconds(60 - Pvp.TicketTime), "another event", me.Id),
            Ticket(now.AddSeconds(1 - Pvp.TicketTime), eventId, me.Id)
        })
        {
            GameLocalSaveManager.SaveTicketRecord(stale);
            Assert.Null(Result<Dictionary<string, object>>(done => Pvp.GetPvpTicketRecord(done)));
            // A dropped ticket is also cleared from the local save, not just ignored.
            Assert.Empty(GameLocalSaveManager.GetTicketRecord());
            Assert.False(Pvp.HasTicketRecord);
        }
    }

    [Fact]
    public void TheBadgeComesFromPointsAndAboveTheirRangesFromTheShareAndPlaceOfTheBoard()
    {
        // The arguments are points, place and board size; places count from 0, so place 0 is First
        // and 2 is Third.
        Assert.Equal(PvpDataManager.Badge.Nothing, Pvp.GetBadgeIdx(0, 0, 1));
        Assert.Equal(PvpDataManager.Badge.Bronze, Pvp.GetBadgeIdx(99, 40, 100));
        Assert.Equal(PvpDataManager.Badge.Silver, Pvp.GetBadgeIdx(100, 40, 100));
        Assert.Equal(PvpDataManager.Badge.Gold, Pvp.GetBadgeIdx(599, 40, 100));
        // From 600 points the place decides: below the top half Diamond, top half Master, top tenth
        // Champion, the first three places their own badges.
        Assert.Equal(PvpDataManager.Badge.Diamond, Pvp.GetBadgeIdx(700, 60, 100));
        Assert.Equal(PvpDataManager.Badge.Master, Pvp.GetBadgeIdx(700, 30, 100));
        // Place 5 of 100 is in the top tenth; place 60 is below the top half.
        Assert.Equal(PvpDataManager.Badge.Champion, Pvp.GetBadgeIdx(700, 5, 100));
        Assert.Equal(PvpDataManager.Badge.Third, Pvp.GetBadgeIdx(700, 2, 100));
        Assert.Equal(PvpDataManager.Badge.First, Pvp.GetBadgeIdx(700, 0, 100));
    }

    static List<object> Week(string type, int first)
    {
        return Enumerable.Range(0, 7).Select(i => (object)new Dictionary<string, object> { { "type", type }, { "value", first + i } }).ToList();
    }

    [Fact]
    public void TheDailyBonusShowsTheWeekAndMarksTheDaysUpToToday()
    {
        DailyBonusPanel panel = InitScene.Blank<DailyBonusPanel>(new GameObject("bonus").transform, p =>
        {
            InitScene.SetSerialized(p, "staminaIcons", new Sprite[3]);
            InitScene.SetSerialized(p.Interfaces[1], "imgs", Enumerable.Range(0, 7).Select(i => new GameObject("img" + i).AddComponent<UnityEngine.UI.Image>()).ToArray());
            InitScene.SetSerialized(p.Interfaces[1], "txts", Enumerable.Range(0, 7).Select(i => new GameObject("txt" + i).AddComponent<UnityEngine.UI.Text>()).ToArray());
            InitScene.SetSerialized(p.Interfaces[1], "changers", Enumerable.Range(0, 7).Select(i => new GameObject("day" + i).AddComponent<Twitchy.UI.TwitchyGOEnableChanger>()).ToArray());
        });
        var slotsShown = panel.Interfaces[1];
        bool? got = null;
        panel.OnGotItem = g => got = g;
        // Two weeks, so the day wraps every 14 days.
        var weeks = new List<object> { Week("stamina", 10), Week("pvpTicket", 100) };
        var noItems = new List<object>();

        // Day 9: the second day of the second week.
        panel.SetStartingData(new Dictionary<string, object>
        {
            { "data", weeks }, { "record", new Dictionary<string, object> { { "bonusDays", 9 }, { "redeemedDays", 8 } } }, { "items", noItems }
        });
        // Days count from 1: day 9 is 9 - 7, the second day of week two, so the first slot shows
        // that week's first value, 100.
        Assert.Equal("x100", slotsShown.Txts[0].text);
        // State 0 marks a day up to today: the first two days of the week here, and only the first
        // for days 15 and 0.
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 1, 1 }, slotsShown.Changers.Select(c => c.CurrentStateIndex));
        // OnGotItem must have been called with false; a null would fail this too.
        Assert.False(got);

        // Day 15 wraps to the first day of the first week; day 0 is the first day too.
        foreach (int day in new[] { 15, 0 })
        {
            panel.SetStartingData(new Dictionary<string, object>
            {
                { "data", weeks }, { "record", new Dictionary<string, object> { { "bonusDays", day }, { "redeemedDays", 0 } } }, { "items", noItems }
            });
            Assert.Equal("x10", slotsShown.Txts[0].text);
            Assert.Equal(new[] { 0, 1, 1, 1, 1, 1, 1 }, slotsShown.Changers.Select(c => c.CurrentStateIndex));
        }
        // Destroying the parent removes the panel with it.
        UnityEngine.Object.DestroyImmediate(panel.transform.parent.gameObject);
    }

    [Fact]
    public void TheMailboxListsOnlyNewAndReadMailAndCountsWhatIsNotReadHere()
    {
        Func<string, int, object> mail = (id, flags) => new Dictionary<string, object>
        {
            { "msgId", id }, { "flags", (long)flags }, { "msgType", "message" }, { "payload", new Dictionary<string, object>() }
        };
        // Marked read locally; the finally removes it so the saved read list is unchanged for
        // other tests.
        GameLocalSaveManager.AddReadMail("read-here");
        try
        {
            var page = new MainPageAction();
            // LoadMailData is private, so it is reached by reflection.
            typeof(MainPageAction).GetMethod("LoadMailData", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page, new object[] { new List<object> { mail("new", 0), mail("read-there", 4), mail("redeemed", 2), mail("redeemed-read", 6), mail("read-here", 0) } });
            Func<string, object> field = name => typeof(MainPageAction).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            // Mail with flag 2 is left out, whatever else is set, so 2 and 6 are dropped and 0 and
            // 4 listed.
            Assert.Equal(new[] { "new", "read-there", "read-here" }, (List<string>)field("systemMail"));
            // "new" and "read-there" are counted; "read-here" is read locally, so it is not.
            Assert.Equal(2, field("newMailsCount"));
        }
        finally { GameLocalSaveManager.RemoveReadMail("read-here"); }
    }
}
