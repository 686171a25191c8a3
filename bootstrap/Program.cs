// `dotnet run --project bootstrap`: starts the game server stand-in, builds the init scene, and runs the start-up
// chain through the game's own code, printing what each step loaded. Exit code 0 when the chain completed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Application.persistentDataPath;
        string serverState = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
        if (string.IsNullOrEmpty(serverState)) serverState = data.TrimEnd('/') + "-server";
        Console.WriteLine("data folder: " + data);
        InitScene scene = InitScene.Start(serverState);
        Console.WriteLine("game server stand-in: " + scene.ServerUrl + " (state in " + serverState + ")");
        try
        {
            if (!StartChain.DownloadContent(Console.WriteLine)) return 1;
            DLCManager dlc = UnityEngine.Object.FindObjectOfType<DLCManager>();
            Console.WriteLine("content installed: " + MiniJSON.Json.Serialize(GameLocalSaveManager.GetUpdateHistory()) + "; indexed " +
                dlc.DownloadedMeshDict.Count + " meshes, " + dlc.DownloadedTextureDict.Count + " textures, " + dlc.DownloadedRefDict.Count + " reference files");
            if (!StartChain.LocalInitialization(p => Console.WriteLine("local initialisation " + (int)(p * 100) + "%"))) return 2;
            Report();
            if (!PlayerStart.SignUpOrLogIn(Console.WriteLine)) return 3;
            if (!PlayerStart.PreMainLoads()) return 4;
            ReportPlayer();
            return 0;
        }
        finally
        {
            scene.Dispose();
        }
    }

    static void ReportPlayer()
    {
        PlayerDataManager player = GameDataManager.PlayerDataManager;
        Console.WriteLine("player " + player.PlayerId + ", friend code " + player.FriendCode + ", coins " + player.GetCurrency(StoreDataManager.Currency.coins) +
            ", gems " + player.GetCurrency(StoreDataManager.Currency.gems));
        Console.WriteLine("parts: " + player.PlayerPartDict.Count + ", cars: " + player.NumOfCar + ", main car " + player.MainCarId);
        Console.WriteLine("events: " + string.Join(", ", GameDataManager.StageDataManager.GetCurrentEventIds()));
        // Today's bonus is still to be taken while the open bonus days run ahead of the redeemed ones.
        Dictionary<string, object> bonus = player.HasDailyBonus() ? (Dictionary<string, object>)player.DailyBonusData["record"] : null;
        Console.WriteLine("daily bonus due: " + (bonus != null && Convert.ToInt32(bonus["bonusDays"]) > Convert.ToInt32(bonus["redeemedDays"])) + ", mails: " + player.MailData.Count);
    }

    static void Report()
    {
        PartsDataManager parts = GameDataManager.PartsDataManager;
        foreach (PartsType type in Enum.GetValues(typeof(PartsType)))
        {
            List<string> ids = parts.GetPartsList(type);
            if (ids != null && ids.Count > 0) Console.WriteLine("parts " + type + ": " + string.Join(", ", ids));
        }
        Dictionary<string, object> story = GameDataManager.StageDataManager.GetStoryData();
        Console.WriteLine("story stages: " + (story == null ? 0 : story.Count));
        Console.WriteLine("language: " + Twitchy.Localization.TwitchyLocalizeBase.Language + " of " + string.Join(", ", Twitchy.Localization.TwitchyLocalizeBase.KnownLanguages));
        Console.WriteLine("options: BGM " + AudioManager.GetBGMVolume() + ", SFX " + AudioManager.GetSFXVolume());
    }
}
