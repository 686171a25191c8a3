/*
 * Exercises sign-up, log-in and the later server calls through the game's own handlers against a
 * local GameServer, advancing frames with PlayerLoop until each callback reports. Most tests begin
 * with NewPlayer, which leaves a freshly signed-up player loaded in
 * GameDataManager.PlayerDataManager. When a call fails, the game shows a popup; Answer waits for
 * it and replies as its button would, and only then do the tests wait on the result, with a short
 * frame budget. RestartedServer points ServerCommManager's serverURL at a new server over the same
 * state folder and restores the old URL on Dispose, so tests can lose the session or make calls
 * fail. Every test shares the "started game" fixture, so saved state such as the credential
 * carries from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static GameCalls;

/// <summary>Sign-up, log-in and the pre-main loads through the game's handlers against the game server stand-in.</summary>
[Collection("started game")]
public class PlayerStartTests
{
    /// <summary>
    /// The shared collection fixture; only its Scene and DataFolder are read here.
    /// </summary>
    readonly StartedGame game;
    public PlayerStartTests(StartedGame game) { this.game = game; }

    /// <summary>
    /// This is read afresh on each use, so it follows whatever player the last sign-up or log-in
    /// loaded.
    /// </summary>
    static PlayerDataManager Player { get { return GameDataManager.PlayerDataManager; } }

    /// <summary>A new player, signed up as on a first run.</summary>
    static string NewPlayer()
    {
        // With no saved credential, SignUpOrLogIn takes its sign-up branch, so each call makes a
        // new account instead of logging the last one back in.
        GameLocalSaveManager.RemovePlayerCredential();
        Assert.True(PlayerStart.SignUpOrLogIn(s => { }));
        return Player.PlayerId;
    }

    /// <summary>Waits for the popup the game shows for the call and answers it as its button does.</summary>
    static void Answer(PopupPanel.ResponseEnum response)
    {
        // Allows up to 2000 frames for the failing call to raise its popup; the assertion stops
        // the test if none appears.
        Assert.True(PlayerLoop.RunUntil(() => PopupController.GetCurrentTopPupup() != null, 2000));
        PopupPanel popup = PopupController.GetCurrentTopPupup();
        // Calls the popup's response handler directly, then deletes the popup so a later
        // GetCurrentTopPupup does not find it again.
        popup.onResponded(response);
        PopupController.DeletePopup(popup);
    }

    /// <summary>The game server stand-in started again on the same state folder (no session survives), with the
    /// game's server URL pointed at it until disposed.</summary>
    sealed class RestartedServer : IDisposable
    {
        /// <summary>
        /// Found in the loaded scene; its serialized serverURL decides where the game's calls go.
        /// </summary>
        readonly ServerCommManager comm = UnityEngine.Object.FindObjectOfType<ServerCommManager>();
        readonly GameServer server;
        readonly string original;

        public RestartedServer(StartedGame game)
        {
            // Kept so Dispose can point the game back at the fixture's own server.
            original = game.Scene.ServerUrl;
            // Uses the same "server" state folder, so accounts made earlier are still found by
            // this server.
            server = new GameServer(Path.Combine(game.DataFolder, "server"), InitScene.Beside("GameServerData"), InitScene.Beside("GameServerContent"));
            // Start's return value becomes the URL that the game's calls now use.
            InitScene.SetSerialized(comm, "serverURL", server.Start());
        }

        /// <summary>Stops answering: the game's calls to it fail.</summary>
        public void Stop() { server.Dispose(); }

        public void Dispose()
        {
            InitScene.SetSerialized(comm, "serverURL", original);
            server.Dispose();
        }
    }

    [Fact]
    public void SignUpThenLogInWithTheSavedCredential()
    {
        string playerId = NewPlayer();
        string friendCode = Player.FriendCode;
        Dictionary<string, object> saved = GameLocalSaveManager.GetPlayerCredential();
        Assert.Equal(playerId, saved["playerId"]);
        // Sign-up saves a secret of ten characters next to the player id.
        Assert.Equal(10, ((string)saved["secret"]).Length);
        Assert.NotEmpty(Player.GetCarList());

        // This time the credential exists, so the log-in branch runs; the same id and friend code
        // show the account was reloaded, not made again.
        Assert.True(PlayerStart.SignUpOrLogIn(s => { }));
        Assert.Equal(playerId, Player.PlayerId);
        Assert.Equal(friendCode, Player.FriendCode);
    }

    [Fact]
    public void LogInWithAWrongSecretFailsAndKeepsTheSavedCredential()
    {
        string playerId = NewPlayer();
        string secret = (string)GameLocalSaveManager.GetPlayerCredential()["secret"];
        // Cleared first so that Answer finds the popup this log-in raises, not one left over from
        // earlier.
        ClosePopups();
        bool? result = null;
        // The secret has the saved one's length but a wrong value, so the server refuses it and
        // the game shows a popup, answered with No.
        PlayerAPIHandler.Login(new Dictionary<string, object> { { "playerId", playerId }, { "secret", "WRONG00000" } }, ok => result = ok);
        Answer(PopupPanel.ResponseEnum.No);
        PlayerLoop.RunUntil(() => result.HasValue, 100);

        Assert.False(result);
        // A refused log-in leaves both the stored credential and the loaded player as they were.
        Assert.Equal(secret, GameLocalSaveManager.GetPlayerCredential()["secret"]);
        Assert.Equal(playerId, Player.PlayerId);
    }

    [Fact]
    public void TheAccountIsRestoredWithTheShownFriendCodeAndItsSecret()
    {
        // Options and the title screen show the friend code as the player's ID; the restore sends what was typed.
        string playerId = NewPlayer();
        string friendCode = Player.FriendCode;
        string secret = (string)GameLocalSaveManager.GetPlayerCredential()["secret"];
        GameLocalSaveManager.RemovePlayerCredential();

        // The friend code goes in the playerId field; the checks show the real player id is loaded
        // and then saved as the credential.
        Assert.True(Wait(done => PlayerAPIHandler.Login(new Dictionary<string, object> { { "playerId", friendCode }, { "secret", secret } }, done)));
        Assert.Equal(playerId, Player.PlayerId);
        Assert.Equal(playerId, GameLocalSaveManager.GetPlayerCredential()["playerId"]);
    }

    [Fact]
    public void AnUnknownSessionIsRenewedByLoggingInAgain()
    {
        string playerId = NewPlayer();
        // The restarted server knows no session for this player, yet the reload succeeds for the
        // same player, so it is renewed by logging in again.
        using (new RestartedServer(game))
        {
            Assert.True(Wait(PlayerAPIHandler.ReloadPlayerBasicData));
            Assert.Equal(playerId, Player.PlayerId);
        }
    }

    /// <summary>PreMainLoadingAction's last server load, the mail, as the loading page runs it.</summary>
    class MailLoad : PreMainLoadingAction { public void Run(Action done) { pageLoading(5, done, null); } }

    [Fact]
    public void TheLoadingPageEndsWhenTheMailFailsAndItsRetryIsDeclined()
    {
        NewPlayer();
        ClosePopups();
        bool done = false;
        using (RestartedServer server = new RestartedServer(game))
        {
            // With the server stopped the mail load fails; declining the retry must still end the
            // loading step, otherwise done never becomes true.
            server.Stop();
            new MailLoad().Run(() => done = true);
            Answer(PopupPanel.ResponseEnum.No);
            PlayerLoop.RunUntil(() => done, 100);
        }
        Assert.True(done);
    }

    [Fact]
    public void TheBetaKeyReservationIsRefused()
    {
        // As on a first run: no credential and no session the server knows.
        GameLocalSaveManager.RemovePlayerCredential();
        Dictionary<string, object> answer = null;
        bool reserved = true;
        using (new RestartedServer(game))
        {
            // The callback sets answer whether or not ok is true, so answer serves as the wait
            // condition below.
            ServerCommManager.ReserveKey("ABCD1234", (ok, data) => { reserved = ok; answer = data; });
            PlayerLoop.RunUntil(() => answer != null, 2000);
        }
        Assert.False(reserved);
        Assert.Contains("Voucher code not found", (string)answer["desc"]);
    }

    [Fact]
    public void ASignUpWithAnUnreservedKeyIsRefusedAndTheKeyDropped()
    {
        GameLocalSaveManager.RemovePlayerCredential();
        // A beta key with a reservation the server never made.
        GameLocalSaveManager.SaveBetaKey("ABCD1234", "RSV1");
        ClosePopups();
        bool? result = null;
        PlayerAPIHandler.SignupBeta("Player", "av_01", "PACK_SPEED", "ABCD1234", "RSV1", ok => result = ok);
        Answer(PopupPanel.ResponseEnum.No);
        PlayerLoop.RunUntil(() => result.HasValue, 100);

        Assert.False(result);
        // The refusal leaves no credential behind and clears the saved beta key.
        Assert.False(GameLocalSaveManager.HasPlayerCredential());
        Assert.True(string.IsNullOrEmpty(GameLocalSaveManager.LoadBetaKey()));
    }

    [Fact]
    public void ARewardMailIsRedeemedIntoThePlayerData()
    {
        NewPlayer();
        Assert.True(Wait(PlayerAPIHandler.GetMailMessages));
        // Takes the first mail whose msgType is "reward" from the new player's mailbox.
        Dictionary<string, object> mail = Player.MailData.ConvertAll(m => (Dictionary<string, object>)m).Find(m => (string)m["msgType"] == "reward");
        string msgId = (string)mail["msgId"];
        int coins = Player.GetCurrency(StoreDataManager.Currency.coins);
        int gems = Player.GetCurrency(StoreDataManager.Currency.gems);

        Player.CheckAndRedeemRewardMail();
        // The mail is marked read locally once the redeem completes, so this serves as the wait
        // condition.
        Assert.True(PlayerLoop.RunUntil(() => GameLocalSaveManager.IsMailRead(msgId), 2000));

        // The reward mail is worth 2000 coins and 20 gems.
        Assert.Equal(coins + 2000, Player.GetCurrency(StoreDataManager.Currency.coins));
        Assert.Equal(gems + 20, Player.GetCurrency(StoreDataManager.Currency.gems));
    }

    [Fact]
    public void ARedeemedRewardMailShowsItsItemsInThePopup()
    {
        NewPlayer();
        var rewards = new List<object>
        {
            new Dictionary<string, object> { { "type", "coins" }, { "qty", 300 } },
            new Dictionary<string, object> { { "type", "mat" }, { "id", "mat_plastic_1" }, { "qty", 3 } }
        };
        // The server queues a mail carrying both rewards and returns its message id.
        List<string> msgIds = new List<string> { game.Scene.Server.SendRewardMail(Player.PlayerId, rewards) };
        Dictionary<string, object> answer = Result<Dictionary<string, object>>(done => PlayerAPIHandler.RedeemMail(msgIds, done));
        ClosePopups();

        // What the mailbox shows for the redeemed mail (MainPageAction.HandleOnClickSystemMail).
        typeof(MainPageAction).GetMethod("ShowGotItemPopup", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(new MainPageAction(), new object[] { ((Dictionary<string, object>)answer["data"])["rewards"], string.Empty });
        // Ten frames let the popup build its reward cells.
        PlayerLoop.RunFrames(10);

        ItemMessagePopup popup = Assert.IsType<ItemMessagePopup>(PopupController.GetCurrentTopPupup());
        RankedItemCell[] cells = popup.GetComponentsInChildren<RankedItemCell>();
        // There is one cell per reward, in order, each showing "x" followed by the quantity.
        Assert.Equal(new[] { "x300", "x3" }, Array.ConvertAll(cells, c => c.Text));
        Assert.NotNull(cells[1].IconImage.sprite);
        ClosePopups();
    }

    [Fact]
    public void TheDailyBonusIsClaimedOnceADay()
    {
        NewPlayer();
        // The bonus data must be loaded before a claim, and the coin baseline is taken after it.
        Assert.True(Wait(PlayerAPIHandler.GetDailyBonusData));
        int coins = Player.GetCurrency(StoreDataManager.Currency.coins);

        Assert.True(Wait(PlayerAPIHandler.GetDailyBonusItem));
        Assert.Equal(coins + 500, Player.GetCurrency(StoreDataManager.Currency.coins));
        // A second claim the same day still reports success but finds no items left and adds
        // nothing.
        Assert.True(Wait(PlayerAPIHandler.GetDailyBonusItem));
        Assert.Empty((List<object>)Player.DailyBonusData["items"]);
        Assert.Equal(coins + 500, Player.GetCurrency(StoreDataManager.Currency.coins));

        // The server's totals agree with what the game applied.
        Assert.True(Wait(PlayerAPIHandler.ReloadPlayerBasicData));
        // The server's own totals, reloaded, match the 500 coins the game added locally.
        Assert.Equal(coins + 500, Player.GetCurrency(StoreDataManager.Currency.coins));
    }
}
