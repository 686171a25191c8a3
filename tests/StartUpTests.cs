using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One init scene for the start-up tests, as the start program builds it, with its own data folder and
/// server state; the start-up chain is run once.</summary>
public class StartedGame : IDisposable
{
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    public readonly InitScene Scene;
    public readonly bool ContentInstalled, LocalInitialized;

    public StartedGame()
    {
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(DataFolder, "data"));
        Scene = InitScene.Start(Path.Combine(DataFolder, "server"));
        ContentInstalled = StartChain.DownloadContent(Console.WriteLine);
        LocalInitialized = StartChain.LocalInitialization(null);
    }

    public void Dispose()
    {
        Scene.Dispose();
        Directory.Delete(DataFolder, true);
    }
}

/// <summary>Runs the game's asynchronous calls from the tests, as the screens wait for their callbacks.</summary>
public static class GameCalls
{
    /// <summary>Starts a call and runs frames until its callback arrives; true if it reported success.</summary>
    public static bool Wait(Action<Action<bool>> start, int maxFrames = 5000)
    {
        bool? ok = null;
        start(result => ok = result);
        Assert.True(PlayerLoop.RunUntil(() => ok.HasValue, maxFrames), "The call never called back.");
        return ok.Value;
    }

    /// <summary>The same for a call that hands on data with its success.</summary>
    public static bool Wait<T>(Action<Action<bool, T>> start, out T data, int maxFrames = 5000)
    {
        bool? ok = null;
        T got = default(T);
        start((result, d) => { ok = result; got = d; });
        Assert.True(PlayerLoop.RunUntil(() => ok.HasValue, maxFrames), "The call never called back.");
        data = got;
        return ok.Value;
    }

    /// <summary>The data of a call that must succeed.</summary>
    public static T Result<T>(Action<Action<bool, T>> start)
    {
        T data;
        Assert.True(Wait(start, out data));
        return data;
    }

    /// <summary>Takes down the popups left shown before (by the start or by other tests), so that the next one shown is
    /// the caller's.</summary>
    public static void ClosePopups()
    {
        while (PlayerLoop.RunUntil(() => PopupController.GetCurrentTopPupup() != null, 50))
        {
            PopupPanel popup = PopupController.GetCurrentTopPupup();
            PopupController.DeletePopup(popup);
            PlayerLoop.RunUntil(() => PopupController.GetCurrentTopPupup() != popup, 500);
        }
    }
}

[CollectionDefinition("started game")]
public class StartedGameCollection : ICollectionFixture<StartedGame> { }

[Collection("started game")]
public class StartUpTests
{
    readonly StartedGame game;
    public StartUpTests(StartedGame game) { this.game = game; }

    [Fact]
    public void BuiltInContentIsUnpackedIndexedAndTheServersItemInstalled()
    {
        Assert.True(game.ContentInstalled);
        string data = Application.persistentDataPath;
        Assert.True(File.Exists(Path.Combine(data, "gameData.unity3d")));
        Dictionary<string, object> history = GameLocalSaveManager.GetUpdateHistory();
        Assert.True(history.ContainsKey("InstalledBuildInAssets"));
        // Every item the server lists is recorded with its version.
        Assert.True(history.Count >= 2);
        DLCManager dlc = UnityEngine.Object.FindObjectOfType<DLCManager>();
        Assert.NotEmpty(dlc.DownloadedRefDict);
    }

    [Fact]
    public void MaintenanceAnswerReachesTheErrorCallback()
    {
        string error = null;
        DLCManager.AddErrorCallback((task, e) => error = e);
        game.Scene.Server.Maintenance = true;
        try
        {
            DLCManager.CheckAndDownloadAsset();
            PlayerLoop.RunUntil(() => error != null, 5000);
        }
        finally { game.Scene.Server.Maintenance = false; }
        Assert.Equal("SRV_MAINT", error);

        // A download the server answers with an error is reported and not recorded as installed.
        error = null;
        bool done = false;
        var missing = new Dictionary<string, object> { { "id", "missing" }, { "name", "missing" }, { "type", "unity3d" }, { "version", 1 }, { "baseUrl", game.Scene.ServerUrl + "content/" } };
        UnityEngine.Object.FindObjectOfType<DLCManager>().StartDownloadAsset(new List<Dictionary<string, object>> { missing }, 0, (i, p) => { }, () => done = true, (i, e) => error = e);
        Assert.True(PlayerLoop.RunUntil(() => done, 5000));
        Assert.NotNull(error);
        Assert.False(GameLocalSaveManager.GetUpdateHistory().ContainsKey("missing"));
    }

    [Fact]
    public void GameDataLoadsPartFigures()
    {
        Assert.True(game.LocalInitialized);
        PartsDataManager parts = GameDataManager.PartsDataManager;
        List<string> motors = parts.GetPartsList(PartsType.motor);
        Assert.NotEmpty(motors);
        Dictionary<string, object> motor = parts.GetPartsDict(motors[0]);
        Assert.True(motor.ContainsKey("maxLevel"));
        Assert.Equal(PartsType.motor, PartsDataManager.GetPartsTypeByPartId(motors[0]));
    }

    [Fact]
    public void LocalSaveIsEncryptedAndReadsBack()
    {
        GameLocalSaveManager.SetPlayerCredential("P123", "secret0001");
        string raw = File.ReadAllText(Path.Combine(Application.persistentDataPath, "playerLocal.dat"));
        Assert.DoesNotContain("secret0001", raw);
        Assert.NotEqual('{', raw[0]);
        GameLocalSaveManager.ReloadPlayerLocalData();
        Assert.Equal("secret0001", GameLocalSaveManager.GetPlayerCredential()["secret"]);
        GameLocalSaveManager.RemovePlayerCredential();
    }

    [Fact]
    public void LanguageSwitchesAndKeysResolve()
    {
        string[] languages = Twitchy.Localization.TwitchyLocalizeBase.KnownLanguages;
        string target = languages[languages.Length - 1];
        Twitchy.Localization.TwitchyLocalizeBase.Language = target;
        PlayerLoop.RunFrames(3);
        Assert.Equal(target, Twitchy.Localization.TwitchyLocalizeBase.Language);
        Assert.True(Twitchy.Localization.TwitchyDynamicLocalizer.Exists("LOADING"));
        Assert.NotEqual("LOADING", Twitchy.Localization.TwitchyDynamicLocalizer.Get("LOADING"));
    }
}
