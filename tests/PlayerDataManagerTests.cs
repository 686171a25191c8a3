using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("started game")]
public class PlayerDataManagerTests
{
    static readonly string[] mounts = { "body", "chassis", "motor", "gearset", "wheel", "tire", "frontstay", "midstay", "rearstay", "frontroller", "midroller", "rearroller" };
    static readonly string[] partIds = { "sh_01", "c_01", "m_01", "gr_01", "wh_01", "tr_01", "stf_01", "stm_01", "str_01", "rr_01", "rr_01", "rr_02" };
    static readonly DateTime serverNow = new DateTime(2026, 1, 1, 12, 0, 0);
    /// <summary>The scene's PlayerDataManager, after the start-up chain.</summary>
    static PlayerDataManager Player() { return GameDataManager.PlayerDataManager; }

    public PlayerDataManagerTests(StartedGame game) { Assert.True(game.LocalInitialized); }

    static Dictionary<string, object> Part(string itemId, string partId, string carId)
    {
        var part = new Dictionary<string, object> {
            { "itemId", itemId }, { "partId", partId }, { "partType", PartsDataManager.GetPartsTypeByPartId(partId).ToString() },
            { "exp", 0L }, { "slot", new List<object>() }, { "color", 14688288L }, { "sticker", "stk_sh_01_a" } };
        if (carId != null) part["carId"] = carId;
        return part;
    }

    static Dictionary<string, object> Meter(int qty, int max, int secondsSinceUpdate)
    {
        return new Dictionary<string, object> {
            { "qty", (long)qty }, { "max", (long)max }, { "interval", 300L }, { "refills", 0L },
            { "lastUpdate", serverNow.AddSeconds(-secondsSinceUpdate).ToString("yyyy-MM-dd HH:mm:ss.fff") },
            { "serverTime", serverNow.ToString("yyyy-MM-dd HH:mm:ss.fff") } };
    }

    /// <summary>
    /// What log-in sends for a player with car "c1" built from p0..p11 and one free part of every
    /// kind (f0..f9: the car's first ten part ids).
    /// </summary>
    static Dictionary<string, object> StartingData()
    {
        var parts = new Dictionary<string, object>();
        var car = new Dictionary<string, object> { { "name", "Red" } };
        for (int i = 0; i < mounts.Length; i++)
        {
            parts["p" + i] = Part("p" + i, partIds[i], "c1");
            car[mounts[i]] = "p" + i;
        }
        for (int i = 0; i < 10; i++) parts["f" + i] = Part("f" + i, partIds[i], null);
        var limits = new Dictionary<string, object>();
        foreach (PartsType type in Enum.GetValues(typeof(PartsType))) limits[type.ToString()] = 20L;
        limits["motor"] = 2L;
        limits["cars"] = 3L;
        return new Dictionary<string, object> {
            { "info", new Dictionary<string, object> { { "playerId", "100000001" }, { "name", "Ann" }, { "avatarId", "av_01" },
                { "coins", 3000L }, { "gems", 50L }, { "giftpoints", 0L }, { "exp", 0L }, { "tutorialDone", true } } },
            { "stamina", new Dictionary<string, object> { { "Stamina", Meter(30, 30, 0) }, { "EventKey", Meter(5, 5, 0) }, { "PVCTicket", Meter(5, 5, 0) } } },
            { "limits", limits }, { "parts", parts }, { "cars", new Dictionary<string, object> { { "c1", car } } }, { "mainCar", "c1" },
            { "materials", new Dictionary<string, object> { { "mat_metal_1", 3L } } }, { "fragments", new Dictionary<string, object>() },
            { "stages", new Dictionary<string, object> { { "a1s01", 2L } } } };
    }

    [Fact]
    public void StartingDataGivesPartsByTypeCarsWithTheirPartsAndCurrencies()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());

        Assert.Equal(new List<string> { "p2", "f2" }, p.GetPartsList(PartsType.motor));
        Assert.Equal(new List<string> { "p9", "p10", "p11", "f9" }, p.PlayerPartsTypeList[PartsType.roller]);
        Assert.Empty(p.PlayerPartsTypeList[PartsType.battery]);
        Assert.Equal(new List<string> { "f2" }, p.GetFreeParts(PartsType.motor));
        Assert.Equal("c1", p.MainCarId);
        Assert.Equal("p2", p.GetCarList()["c1"]["motor"]);
        Assert.Equal("c1", p.GetPartsData("p2").carId);
        Assert.Null(p.GetPartsData("f2").carId);
        Assert.Equal(new List<PartsType> { PartsType.motor }, p.CheckPartInventory());
        Assert.Equal(3000, p.GetCurrency(StoreDataManager.Currency.coins));
        Assert.Equal(2, p.GetStageRank("a1s01"));

        RaceCarData race = p.GetRaceCarData("c1");
        Assert.Equal("c1", race.id);
        Assert.Equal("Red", race.Name);
        Assert.Equal(12, race.partsDict.Count);
        Assert.Equal("rr_02", race.partsDict[EditablePartTypeEnum.rearroller].partsId);
    }

    [Fact]
    public void EditorInUseMarksLastUntilReset()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());

        p.SetPartInUse("p2", null);
        p.SetPartInUse("f2", "c1");
        Assert.False(p.IsPartInUse("p2"));
        Assert.Equal("c1", p.GetPartCarId("f2"));
        Assert.Equal(new List<string> { "p2" }, p.GetFreeParts(PartsType.motor));

        p.ResetInUseParts();
        Assert.Equal("c1", p.GetPartCarId("p2"));
        Assert.False(p.IsPartInUse("f2"));
    }

    [Fact]
    public void NewCarTakesOnlyFreePartsAndIsEmptyWhenAKindIsMissing()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());

        Dictionary<string, string> car = p.CreateCarFromFreeParts();
        for (int i = 0; i < 9; i++) Assert.Equal("f" + i, car[mounts[i]]);
        Assert.Equal("f9", car["frontroller"]);
        Assert.Null(car["midroller"]);

        // With the only free tire put on a car, no whole car can be made.
        p.SetPartInUse("f5", "c1");
        Assert.All(mounts, mount => Assert.Null(p.CreateCarFromFreeParts()[mount]));
    }

    [Fact]
    public void InfoGivesTheGainAndRewardsAddItemsButNotTheCurrencyTheInfoHolds()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());

        // A race finish: the new totals in info, then the rewards that made them.
        Dictionary<string, int> gain = p.UpdateInfo(new Dictionary<string, object> { { "coins", 3250L }, { "exp", 60L }, { "gems", 50L } });
        Assert.Equal(new Dictionary<string, int> { { "coins", 250 }, { "exp", 60 } }, gain);
        p.AddRewards(new List<object> {
            new Dictionary<string, object> { { "type", "coins" }, { "qty", 250L } },
            new Dictionary<string, object> { { "type", "part" }, { "qty", 1L }, { "id", "m_02" }, { "data", Part("p20", "m_02", null) } },
            new Dictionary<string, object> { { "type", "rndmat" }, { "qty", 2L }, { "id", "mat_metal_1" } },
            new Dictionary<string, object> { { "type", "frag" }, { "qty", 4L }, { "id", "c_02" } } });

        Assert.Equal(3250, p.GetCurrency(StoreDataManager.Currency.coins));
        Assert.Equal(2, p.PlayerLevel);
        Assert.Contains("p20", p.GetFreeParts(PartsType.motor));
        Assert.True(GameLocalSaveManager.IsNewPart("p20"));
        Assert.Equal(5, p.GetMaterialQty("mat_metal_1"));
        Assert.Equal(4, p.FragmentData["c_02"]);
    }

    [Fact]
    public void APvcTicketIsSpent()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());

        p.UsePvcTicket();
        Assert.Equal(4, p.GetStamina(StaminaType.PVCTicket));
    }

    [Fact]
    public void LevelComesFromTotalExp()
    {
        PlayerDataManager p = new GameObject("levels").AddComponent<PlayerDataManager>();
        p.Initialize("{\"PlayerLevel\":[{\"exp\":0},{\"exp\":50},{\"exp\":150}]}", () => { });

        Assert.Equal(1, p.GetLevel(49));
        Assert.Equal(2, p.GetLevel(50));
        int level, exp, maxExp;
        p.ExpToLevelData(120, out level, out exp, out maxExp);
        Assert.Equal(new[] { 2, 70, 100 }, new[] { level, exp, maxExp });
        p.ExpToLevelData(400, out level, out exp, out maxExp);
        Assert.Equal(new[] { 3, 250, 0 }, new[] { level, exp, maxExp });
    }

    [Fact]
    public void ReadMailIsKeptAndDeletedMailIsForgotten()
    {
        PlayerDataManager p = Player();
        p.SetMailData(new Dictionary<string, object> { { "data", new List<object> {
            new Dictionary<string, object> { { "msgId", "m1" }, { "msgType", "reward" }, { "flags", 0L }, { "payload", new Dictionary<string, object>() } },
            new Dictionary<string, object> { { "msgId", "m2" }, { "msgType", "message" }, { "flags", 0L }, { "payload", new Dictionary<string, object>() } } } } });

        p.ReadMail(new List<string> { "m2" });
        Assert.True(GameLocalSaveManager.IsMailRead("m2"));
        Assert.Equal(4, Convert.ToInt32(((Dictionary<string, object>)p.MailData[1])["flags"]));

        p.DeleteMails(new List<string> { "m2" });
        Assert.False(GameLocalSaveManager.IsMailRead("m2"));
        Assert.Equal("m1", (string)((Dictionary<string, object>)Assert.Single(p.MailData))["msgId"]);
    }

    [Fact]
    public void ClaimedDailyBonusIsGivenShownOnceAndTodayCountsAsRedeemed()
    {
        PlayerDataManager p = Player();
        p.SetStartingData(StartingData());
        p.UpdateDailyBonusRecord(new Dictionary<string, object> {
            { "data", new List<object>() },
            { "record", new Dictionary<string, object> { { "bonusDays", 3L }, { "redeemedDays", 2L } } },
            { "items", new List<object>() } });
        p.UsePvcTicket();

        p.AddDailyBonusItem(new List<object> {
            new Dictionary<string, object> { { "type", "gems" }, { "qty", 5L } },
            new Dictionary<string, object> { { "type", "pvpTicket" }, { "qty", 2L } } });

        Assert.Equal(55, p.GetCurrency(StoreDataManager.Currency.gems));
        Assert.Equal(6, p.GetStamina(StaminaType.PVCTicket));
        Assert.Equal(3L, ((Dictionary<string, object>)p.DailyBonusData["record"])["redeemedDays"]);
        Assert.Equal(2, ((List<object>)p.DailyBonusData["items"]).Count);

        bool done = false;
        p.GotDailyBonusItems(() => done = true);
        Assert.True(done);
        Assert.Empty((List<object>)p.DailyBonusData["items"]);
    }
}
