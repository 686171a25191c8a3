using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameCalls;

/// <summary>
/// The shop, draw, garage and inventory jobs, each through the handler its screen calls, against the game server
/// stand-in; then the rules they rest on. Every test signs a new player up with the first start pack (PACK_SPEED:
/// 3000 coins, 50 gems, one car of twelve parts and no free part).
/// </summary>
[Collection("started game")]
public class ShopGarageTests
{
    readonly StartedGame game;
    static PlayerDataManager Player { get { return GameDataManager.PlayerDataManager; } }
    int Coins { get { return Player.GetCurrency(StoreDataManager.Currency.coins); } }
    int Gems { get { return Player.GetCurrency(StoreDataManager.Currency.gems); } }

    public ShopGarageTests(StartedGame game)
    {
        this.game = game;
        Assert.True(game.LocalInitialized);
        Assert.True(Wait(done => PlayerAPIHandler.Signup("Shopper", "av_01", "PACK_SPEED", done)));
    }

    /// <summary>Waits for the popup the game shows and presses its second (cancel) button. The blank popup's buttons
    /// carry no response of their own, so it answers Default, which the handlers take as "no retry".</summary>
    static void Cancel()
    {
        PopupPanel popup = null;
        Assert.True(PlayerLoop.RunUntil(() => (popup = PopupController.GetCurrentTopPupup()) != null && !popup.IsPlayingEnterPanelAnimation, 5000));
        popup.InternalButtonAry[1].onClick(popup.InternalButtonAry[1].gameObject);
    }

    static Dictionary<string, object> Reward(string type, string id, int qty)
    {
        return new Dictionary<string, object> { { "type", type }, { "id", id }, { "qty", qty } };
    }

    /// <summary>Has the server mail the rewards to the player, then redeems the mail as the mailbox does
    /// (MainPageAction).</summary>
    void GetByMail(params Dictionary<string, object>[] rewards)
    {
        List<string> msgIds = new List<string> { game.Scene.Server.SendRewardMail(Player.PlayerId, rewards.Cast<object>().ToList()) };
        Dictionary<string, object> answer;
        Assert.True(Wait<Dictionary<string, object>>(done => PlayerAPIHandler.RedeemMail(msgIds, done), out answer));
        Dictionary<string, object> data = (Dictionary<string, object>)answer["data"];
        Player.UpdateInfo((Dictionary<string, object>)data["info"]);
        Player.AddRewards((List<object>)data["rewards"]);
        Player.ReadMail(msgIds);
    }

    /// <summary>The player's parts of a part id that are on no car.</summary>
    static List<string> FreeParts(string partId)
    {
        return Player.PlayerPartDict.Where(p => (string)p.Value["partId"] == partId && !Player.IsPartInUse(p.Key)).Select(p => p.Key).ToList();
    }

    static string MainCarPart(string mount)
    {
        return Player.GetCarPartIdDict(Player.MainCarId)[mount];
    }

    [Fact]
    public void CoinsBoughtWithGemsChangeBothBalances()
    {
        Dictionary<string, object> result;
        Assert.True(Wait<Dictionary<string, object>>(done => StoreAPIHandler.PurchaseCoinPackage("COINS_PACK_M", done), out result));

        // COINS_PACK_M: 5000 coins and 500 extra for 45 gems.
        Assert.Equal(8500, Coins);
        Assert.Equal(5, Gems);
        Dictionary<string, int> update = (Dictionary<string, int>)result["update"];
        Assert.Equal(5500, update["coins"]);
        Assert.Equal(-45, update["gems"]);
    }

    [Fact]
    public void APurchaseWithTooFewGemsIsRefusedAndChangesNothing()
    {
        ClosePopups();
        bool? ok = null;
        Dictionary<string, object> result = null;
        // COINS_PACK_L costs 100 gems; the player has 50.
        StoreAPIHandler.PurchaseCoinPackage("COINS_PACK_L", (success, data) => { ok = success; result = data; });
        Cancel();
        Assert.True(PlayerLoop.RunUntil(() => ok.HasValue, 5000));

        Assert.False(ok.Value);
        Assert.Null(result);
        Assert.Equal(3000, Coins);
        Assert.Equal(50, Gems);
        Assert.True(Wait(PlayerAPIHandler.ReloadAllPlayerData));
        Assert.Equal(3000, Coins);
        Assert.Equal(50, Gems);
    }

    [Fact]
    public void StaminaIsRefilledForGems()
    {
        // A story race on stage a1s01 takes 5 of the 30 stamina.
        string raceId;
        Assert.True(Wait<string>(done => RaceAPIHandler.StartStoryRace("a1s01",
            new Dictionary<string, object> { { "coinfactor", 1 }, { "expfactor", 1 }, { "itemfactor", 1 } }, done), out raceId));
        Assert.Equal(25, Player.GetStamina(StaminaType.Stamina));

        Assert.True(Wait(done => StoreAPIHandler.RefillStamina("Stamina", done)));

        // A refill adds the meter's max for 10 gems, once of the five a day.
        Assert.Equal(55, Player.GetStamina(StaminaType.Stamina));
        Assert.Equal(40, Gems);
        Assert.Equal(1, Convert.ToInt32(((Dictionary<string, object>)Player.StaminaData["Stamina"])["refills"]));
    }

    [Fact]
    public void AnInventoryLimitIsRaisedToItsNextStep()
    {
        // The motor inventory's second step: 30 parts for 20 gems.
        Assert.True(Wait(done => StoreAPIHandler.UpgradePartLimit("motor", 20, StoreDataManager.Currency.gems, done)));

        Assert.Equal(30, Convert.ToInt32(Player.InventoryData["motor"]));
        Assert.Equal(30, Gems);
        // The server charged what the client took off.
        Assert.True(Wait(PlayerAPIHandler.ReloadAllPlayerData));
        Assert.Equal(30, Convert.ToInt32(Player.InventoryData["motor"]));
        Assert.Equal(30, Gems);
    }

    [Fact]
    public void AnInAppPackGivesNothingUntilPaidFor()
    {
        Assert.True(PlayerLoop.RunUntil(() => VirtualStoreManager.GetStoreProductData() != null, 5000));
        Assert.Contains("gems_pack_s", VirtualStoreManager.GetStoreProductData().Keys);

        Dictionary<string, object> result;
        Assert.False(Wait<Dictionary<string, object>>(done => StoreAPIHandler.PurchaseProduct("gems_pack_s", done), out result));

        Assert.Null(result);
        Assert.Equal(50, Gems);
        Assert.True(Wait(PlayerAPIHandler.ReloadAllPlayerData));
        Assert.Equal(50, Gems);

        // Paid (this test's own say), the receipt goes to the server, which gives the pack's 60 gems.
        OnePF.OpenIAB.TestPurchasesSucceed = true;
        try { Assert.True(Wait<Dictionary<string, object>>(done => StoreAPIHandler.PurchaseProduct("gems_pack_s", done), out result)); }
        finally { OnePF.OpenIAB.TestPurchasesSucceed = false; }
        Assert.Equal(110, Gems);
        Assert.Equal(60, ((Dictionary<string, int>)result["update"])["gems"]);
    }

    [Fact]
    public void ADrawTakesItsCostAndAddsAPartFromItsPool()
    {
        int partsBefore = Player.PlayerPartDict.Count;
        Assert.True(Wait(StoreAPIHandler.GetGashaponInfo));
        Dictionary<string, object> draw = GameDataManager.StoreDataManager.GetDrawData("DRAW_NORMAL");

        Dictionary<string, object> result;
        Assert.True(Wait<Dictionary<string, object>>(done => StoreAPIHandler.DrawGashapon("DRAW_NORMAL", done), out result));

        Assert.Equal(3000 - Convert.ToInt32(draw["cost"]), Coins);
        Dictionary<string, object> reward = (Dictionary<string, object>)((List<object>)result["rewards"]).Single();
        Assert.Equal("part", reward["type"]);
        string itemId = (string)((Dictionary<string, object>)reward["data"])["itemId"];
        Assert.Equal(partsBefore + 1, Player.PlayerPartDict.Count);
        string partId = (string)Player.GetPlayerPart(itemId)["partId"];
        Assert.Contains(partId, ((List<object>)draw["pool"]).Select(x => (string)((Dictionary<string, object>)x)["partId"]));
    }

    [Fact]
    public void ACarIsCreatedFromFreePartsRenamedMadeMainAndDeleted()
    {
        string[] kit = { "sh_02", "c_01", "m_01", "gr_01", "wh_01", "tr_01", "stf_01", "stm_01", "str_01", "rr_02" };
        GetByMail(kit.Select(id => Reward("part", id, 1)).ToArray());
        string starter = Player.MainCarId;

        Dictionary<string, string> newCar = Player.CreateCarFromFreeParts();
        Assert.Equal(FreeParts("sh_02").Single(), newCar["body"]);
        Assert.Equal(FreeParts("rr_02").Single(), newCar["frontroller"]);
        Assert.True(Wait(done => CustomizationAPIHandler.CreateCar(newCar, done)));
        string carId = Player.CarList.Single(id => id != starter);
        Assert.Equal(2, Player.NumOfCar);
        Assert.True(Player.IsPartInUse(newCar["motor"]));
        Assert.Equal(carId, Player.GetPartCarId(newCar["motor"]));

        Dictionary<string, string> renamed = Player.GetCarList()[carId];
        renamed["name"] = "Blue Comet";
        Assert.True(Wait(done => CustomizationAPIHandler.UpdateCar(carId, renamed, done)));
        Assert.Equal("Blue Comet", Player.GetRaceCarData(carId).Name);

        Assert.True(Wait(done => CustomizationAPIHandler.SetMainCar(carId, done)));
        Assert.Equal(carId, Player.MainCarId);

        // The garage deletes only a car that is not the main car.
        Assert.True(Wait(done => CustomizationAPIHandler.SetMainCar(starter, done)));
        Assert.True(Wait(done => CustomizationAPIHandler.DeleteCar(carId, done)));
        Assert.Equal(new List<string> { starter }, Player.CarList);
        Assert.False(Player.IsPartInUse(newCar["motor"]));
        Assert.Equal(starter, Player.MainCarId);
    }

    [Fact]
    public void SoldPartsPayTheirPriceAndAreGone()
    {
        GetByMail(Reward("part", "m_02", 1), Reward("part", "rr_01", 1));
        List<string> sold = FreeParts("m_02").Concat(FreeParts("rr_01")).ToList();

        Assert.True(Wait(done => CustomizationAPIHandler.SellParts(sold, done)));

        // m_02 sells for 300, rr_01 for 100.
        Assert.Equal(3400, Coins);
        Assert.All(sold, id => Assert.Null(Player.GetPlayerPart(id)));
    }

    [Fact]
    public void DecomposedPartsGiveTheirMaterials()
    {
        GetByMail(Reward("part", "m_02", 1), Reward("part", "rr_01", 1));
        List<string> parts = FreeParts("m_02").Concat(FreeParts("rr_01")).ToList();

        Dictionary<string, int> gained;
        Assert.True(Wait<Dictionary<string, int>>(done => CustomizationAPIHandler.DecomposeParts(parts, done), out gained));

        // m_02 gives 3 mat_metal_2, rr_01 2 mat_metal_1.
        Assert.Equal(new Dictionary<string, int> { { "mat_metal_2", 3 }, { "mat_metal_1", 2 } }, gained);
        Assert.Equal(3, Player.GetMaterialQty("mat_metal_2"));
        Assert.Equal(2, Player.GetMaterialQty("mat_metal_1"));
        Assert.All(parts, id => Assert.Null(Player.GetPlayerPart(id)));
    }

    [Fact]
    public void APartUpgradedWithFodderGainsItsExperienceAndLevel()
    {
        GetByMail(Reward("part", "m_01", 1), Reward("part", "m_01", 1));
        string motor = MainCarPart("motor");
        List<string> fodder = FreeParts("m_01");
        Assert.Equal(1, Player.GetPartsData(motor).level);

        Assert.True(Wait(done => CustomizationAPIHandler.UpgradePart(motor, fodder, done)));

        // Two level-1 m_01 give 50 exp each; level 2 starts at 100 exp. Each costs 100 coins at level 1.
        PartsData upgraded = Player.GetPartsData(motor);
        Assert.Equal(2, upgraded.level);
        Assert.Equal(0, upgraded.currentExp);
        Assert.Equal(2800, Coins);
        Assert.Empty(FreeParts("m_01"));
    }

    [Fact]
    public void APartModUsesItsMaterialsAndCoins()
    {
        GetByMail(Reward("mat", "mat_metal_1", 5));
        string motor = MainCarPart("motor");
        PartsData part = Player.GetPartsData(motor);
        // What the mod confirmation shows for the part's empty first slot.
        List<object> needs = GameDataManager.PartsDataManager.FindModMaterialList(part, part.modSlots[0].type);
        Assert.NotEmpty(needs);
        int cost = GameDataManager.PartsDataManager.GetModCost(part.modSlots[0].count, part.grade);

        Assert.True(Wait(done => CustomizationAPIHandler.ModPart(motor, 0, done)));

        foreach (Dictionary<string, object> need in needs)
            Assert.Equal(5 - Convert.ToInt32(need["qty"]), Player.GetMaterialQty((string)need["mat"]));
        Assert.Equal(3000 - cost, Coins);
        ModSlotData slot = Player.GetPartsData(motor).modSlots[0];
        Assert.Equal(1, slot.count);
        Assert.NotEqual(ModSlotType.none, slot.type);
    }

    [Fact]
    public void ABodyStickerIsChangedForItsPrice()
    {
        string body = MainCarPart("body");
        BodyData before = (BodyData)Player.GetPartsData(body);
        string sticker = ResourcesManager.GetStickerResList(before.resId).Keys.First(s => s != before.sticker);

        Assert.True(Wait(done => CustomizationAPIHandler.UpdateBodySticker(body, sticker, new Color32(0x20, 0x40, 0xC0, 0xFF), done)));

        BodyData after = (BodyData)Player.GetPartsData(body);
        Assert.Equal(sticker, after.sticker);
        Assert.Equal(0x2040C0, Twitchy.Util.ColorToInt(after.color));
        // RaceData BodyEditCost: a sticker change costs 500 coins.
        Assert.Equal(2500, Coins);
    }

    [Fact]
    public void FragmentsMakeTheirPart()
    {
        // sh_01 is made from 10 fragments.
        GetByMail(Reward("frag", "sh_01", 12));
        Assert.Empty(FreeParts("sh_01"));

        int left;
        Assert.True(Wait<int>(done => CustomizationAPIHandler.RedeemFragments("sh_01", done), out left));

        Assert.Equal(2, left);
        Assert.Equal(2, Player.FragmentData["sh_01"]);
        Assert.Single(FreeParts("sh_01"));
    }

    [Fact]
    public void TheDrawListUpdateRepricesKnownDrawsAndAddsNewOnes()
    {
        StoreDataManager store = new GameObject("StoreDataManager").AddComponent<StoreDataManager>();
        store.Initialize("{\"D1\": {\"icon\": \"d1\", \"grade\": \"Normal\", \"cost\": 1000, \"currency\": \"coins\", \"active\": true}}", "{}");

        store.UpdataDarwList(new Dictionary<string, object> {
            { "D1", new Dictionary<string, object> { { "cost", 800L }, { "currency", "gems" }, { "active", false } } },
            { "D2", new Dictionary<string, object> { { "cost", 30L }, { "currency", "gems" }, { "active", true }, { "grade", "Premium" } } } });

        // A known draw keeps its other keys; only cost, currency and active change.
        Dictionary<string, object> d1 = store.GetDrawData("D1");
        Assert.Equal(800L, d1["cost"]);
        Assert.Equal("gems", d1["currency"]);
        Assert.Equal("d1", d1["icon"]);
        // A new draw is taken whole.
        Assert.Equal("Premium", store.GetDrawData("D2")["grade"]);
        Assert.Equal(new[] { "D2" }, store.GetActiveDrawDatas().Keys);
        // A known draw's entry must name all three.
        Assert.Throws<KeyNotFoundException>(() => store.UpdataDarwList(new Dictionary<string, object> {
            { "D1", new Dictionary<string, object> { { "cost", 500L } } } }));
        UnityEngine.Object.DestroyImmediate(store.gameObject);
    }

    [Fact]
    public void TheShopOffersEachInventoryTheStepAfterItsSize()
    {
        // The scene's resource manager, without art: each part type and currency has a blank icon.
        UIResourceManager icons = new GameObject("UIResourceManager").AddComponent<UIResourceManager>();
        foreach (EditablePartTypeEnum type in Enum.GetValues(typeof(EditablePartTypeEnum))) icons.EditablePartTypesSprites[type] = null;
        foreach (StoreDataManager.Currency currency in Enum.GetValues(typeof(StoreDataManager.Currency))) icons.CurrencyIcons[currency] = null;
        Transform prefabs = new GameObject("prefabs").transform;
        prefabs.gameObject.SetActive(false);
        StorePackageCell cellPrefab = InitScene.Blank<StorePackageCell>(prefabs);
        ItemCellSetter cells = InitScene.Blank<ItemCellSetter>(prefabs, setter => InitScene.SetSerialized(setter, "itemCellPrefab", cellPrefab));
        ShopItemsPanelView panel = InitScene.Blank<ShopItemsPanelView>(prefabs, view => InitScene.SetSerialized(view, "inventorySetter", cells));
        Dictionary<string, object> prices = GameDataManager.StoreDataManager.GetInventoryData();
        Func<int, StorePackageCell> cell = idx => (StorePackageCell)cells.ItemList[idx];

        // A new player's inventories hold 20 parts each: the next step is 30 for 20 gems. The friend list is no package.
        panel.SetupInventoryPackage(Player.InventoryData, prices);
        Assert.Equal(prices.Count - 1, cells.ItemList.Count);
        Assert.Equal("20", cell(2).SubTexts[0].text);
        Assert.Equal("30", cell(2).SubTexts[1].text);
        Assert.Equal(20, cell(2).Cost);
        Assert.Equal(StoreDataManager.Currency.gems, cell(2).Currency);

        // Body (0) at 40 is offered 50 for 60 gems; motor (2) at the last step is not offered; chassis (1) at a
        // size off the steps is offered the first step.
        Dictionary<string, object> limits = new Dictionary<string, object>(Player.InventoryData);
        limits["body"] = 40L;
        limits["motor"] = 50L;
        limits["chassis"] = 25L;
        panel.SetupInventoryPackage(limits, prices);
        Assert.Equal("50", cell(0).SubTexts[1].text);
        Assert.Equal(60, cell(0).Cost);
        Assert.False(cell(2).gameObject.activeSelf);
        Assert.True(cell(1).gameObject.activeSelf);
        Assert.Equal("20", cell(1).SubTexts[1].text);
        Assert.Equal(0, cell(1).Cost);
        UnityEngine.Object.DestroyImmediate(prefabs.gameObject);
        UnityEngine.Object.DestroyImmediate(icons.gameObject);
    }

    static Dictionary<string, object> OwnedPart(string partId, int exp)
    {
        return new Dictionary<string, object> {
            { "itemId", "x" }, { "partId", partId }, { "partType", PartsDataManager.GetPartsTypeByPartId(partId).ToString() },
            { "exp", (long)exp }, { "slot", new List<object>() } };
    }

    [Fact]
    public void AnUpgradeCostsPerFodderPartAtTheTargetsLevelAndProjectsTheLevelFromTheAddedExp()
    {
        PartsDataManager parts = GameDataManager.PartsDataManager;
        // RaceData PartsLevel: 100 coins a fodder part at level 1, 150 at level 2, nothing at the top level (20).
        Assert.Equal(100, parts.GetUpgradeCost(1));
        Assert.Equal(150, parts.GetUpgradeCost(2));
        Assert.Equal(0, parts.GetUpgradeCost(20));

        // A fodder part gives its fodderExp times its level: m_03 (300) at 250 exp, level 3, gives 900.
        PartsData fodder = parts.CreatePartsData(OwnedPart("m_03", 250));
        Assert.Equal(3, fodder.level);
        Assert.Equal(900, fodder.fodderExp);

        // As PartUpgradePanel projects it: the target's exp plus the fodder's, read back as a level. 80 + 900 = 980
        // lies in level 5 (700 to 1000): 280 of its 300.
        PartsData projected = parts.CreatePartsData(OwnedPart("m_01", 80 + fodder.fodderExp));
        Assert.Equal(5, projected.level);
        Assert.Equal(280, projected.currentExp);
        Assert.Equal(300, projected.maxExp);
    }

    [Fact]
    public void ThePartListIsBuiltAgainAndEquipsAPartBeforeTheEquippedOnesCellIsLoaded()
    {
        // The part select list with blank widgets, filled as PlayMakerAction_MenuGroup_PartModding
        // fills it: the car's motor and chassis, on the car with its chassis taken off, where the motor can't go.
        PartSelectableCell cell = InitScene.Blank<PartSelectableCell>(null, c => InitScene.SetSerialized(c, "changers",
            Array.ConvertAll(new int[4], i => (Twitchy.TwitchyChanger)new GameObject("changer").AddComponent<Twitchy.UI.TwitchyGOEnableChanger>())));
        GameObject cells = new GameObject("cells");
        PartSelectPanel panel = InitScene.Blank<PartSelectPanel>(null, p => {
            InitScene.SetSerialized(p, "pfb_partCell", cell);
            InitScene.SetSerialized(p, "partSelectCellsContainer", cells);
        });
        string carId = Player.MainCarId;
        Dictionary<string, string> car = Player.GetCarList()[carId];
        string motor = car["motor"], chassis = car["chassis"];
        car["chassis"] = string.Empty;
        List<string> parts = new List<string> { motor, chassis };

        // Set again while the first list is still loading: only the second list's two cells are left (and the prefab).
        panel.SetStartingStates(parts, chassis, null, carId, EditablePartTypeEnum.motor, car);
        panel.SetStartingStates(parts, chassis, null, carId, EditablePartTypeEnum.motor, car);
        // Equipped before the chassis' cell is loaded.
        panel.SetEquipPart(motor);
        PlayerLoop.RunFrames(5);
        Assert.Equal(motor, panel.partIDEquipped);
        Assert.Equal(2, cells.transform.childCount);
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(PartSelectableCell)).Length);

        // Set again once loaded: the list is built again, with the motor's hint.
        panel.SetStartingStates(parts, motor, null, carId, EditablePartTypeEnum.motor, car);
        PlayerLoop.RunFrames(5);
        Assert.NotNull(panel.GetPartCell(chassis));
        Assert.Equal(2, cells.transform.childCount);

        UnityEngine.Object.DestroyImmediate(panel.gameObject);
        UnityEngine.Object.DestroyImmediate(cells);
        UnityEngine.Object.DestroyImmediate(cell.gameObject);
    }
}
