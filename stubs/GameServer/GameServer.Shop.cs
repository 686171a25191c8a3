// Stand-in for the game's server: the shop (coins, refills, inventory size, receipts, draws), the
// garage (cars) and the part inventory (mod, upgrade, edit, sell, decompose, fragments).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using GameServerStandIn;

public partial class GameServer
{
    Dictionary<string, object> Store { get { return data.Game("StoreData"); } }

    Answer BuyCoins(Call c, string packageId)
    {
        var pkg = Json.AsDict(Json.Get(data.Section(Store, "CoinsPackages"), packageId));
        if (pkg == null) return Error(404, "SRVERR_NOTFOUND", "Unknown coin package " + packageId);
        if (!Pay(c.Player, "gems", Json.AsInt(Json.Get(pkg, "gems")))) return ShortOf("gems");
        int coins = Json.AsInt(Json.Get(pkg, "coins")) + Json.AsInt(Json.Get(pkg, "extraCoins"));
        var rewards = Grant(c.Player, new List<object> { new Dictionary<string, object> { { "type", "coins" }, { "qty", coins } } }, c.Now);
        return Ok(new Dictionary<string, object> { { "info", Info(c.Player) }, { "rewards", rewards } });
    }

    /// <summary>A refill adds the meter's max, paid as StoreData StaminaRefill names; "repeat" caps refills a day.</summary>
    Answer RefillStamina(Call c, string type)
    {
        var offer = Json.AsDict(Json.Get(data.Section(Store, "StaminaRefill"), type));
        PlayerState.Meter meter;
        if (offer == null || !c.Player.Stamina.TryGetValue(type, out meter)) return Error(404, "SRVERR_NOTFOUND", "Unknown refill " + type);
        if (meter.RefillDate != Today(c.Now)) { meter.Refills = 0; meter.RefillDate = Today(c.Now); }
        int repeat = string.IsNullOrEmpty(Json.AsString(Json.Get(offer, "repeat"))) ? -1 : Json.AsInt(offer["repeat"]);
        if (repeat >= 0 && meter.Refills >= repeat) return Error(400, "SRVERR_INVLIMIT", "No refills left today");
        if (meter.Current(c.Now) >= meter.Max) return Error(400, "SRVERR_INVALID", type + " is full");
        string currency = Json.AsString(Json.Get(offer, "currency"));
        if (!Pay(c.Player, currency, Json.AsInt(Json.Get(offer, "cost")))) return ShortOf(currency);
        meter.Add((int)meter.Max, c.Now);
        meter.Refills++;
        return Ok(new Dictionary<string, object> { { "info", Info(c.Player) }, { "stamina", StaminaOut(c.Player, c.Now) } });
    }

    /// <summary>Moves a limit to the next step of StoreData LimitCost[type] {size, cost, currency}.</summary>
    Answer UpgradeLimit(Call c, string type)
    {
        var steps = Json.AsDict(Json.Get(data.Section(Store, "LimitCost"), type));
        if (steps == null) return Error(404, "SRVERR_NOTFOUND", "Unknown limit " + type);
        var sizes = Json.AsList(Json.Get(steps, "size")) ?? new List<object>();
        int current = c.Player.Limits.ContainsKey(type) ? c.Player.Limits[type] : 0;
        int next = sizes.FindIndex(s => Json.AsInt(s) == current) + 1;
        if (next >= sizes.Count) return Error(400, "SRVERR_INVLIMIT", "Limit already at its largest");
        string currency = Json.AsString(Json.AsList(Json.Get(steps, "currency"))[next]);
        if (!Pay(c.Player, currency, Json.AsInt(Json.AsList(Json.Get(steps, "cost"))[next]))) return ShortOf(currency);
        c.Player.Limits[type] = Json.AsInt(sizes[next]);
        return Ok(c.Player.Limits);
    }

    /// <summary>
    /// A store receipt grants its package's rewards. The receipt is not verified, but nothing is
    /// granted without one naming a known product.
    /// </summary>
    Answer CompletePurchase(Call c)
    {
        var receipt = Json.AsDict(Json.Parse(c.Arg("payload") ?? string.Empty));
        string sku = Json.AsString(Json.Get(receipt, "productId"));
        if (string.IsNullOrEmpty(sku)) return Error(400, "SRVERR_INVALID", "No receipt");
        var product = StoreProducts().Select(Json.AsDict).FirstOrDefault(x => Json.AsString(x["sku"]) == sku || Json.AsString(x["productId"]) == sku);
        if (product == null) return Error(404, "SRVERR_NOTFOUND", "Unknown product " + sku);
        var rewards = Grant(c.Player, Json.AsList(product["rewards"]), c.Now);
        return Ok(new Dictionary<string, object> { { "info", Info(c.Player) }, { "rewards", rewards } });
    }

    // ---- Draws: DrawList {id: {cost, currency, active, pool: [{partId, weight}]}} ----

    Dictionary<string, object> GashaponInfo()
    {
        var result = new Dictionary<string, object>();
        foreach (var draw in data.Game("DrawList"))
        {
            var d = Json.AsDict(draw.Value);
            if (d == null) continue;
            result[draw.Key] = new Dictionary<string, object>
            {
                { "cost", Json.AsInt(Json.Get(d, "cost")) }, { "currency", Json.AsString(Json.Get(d, "currency")) },
                { "active", !d.ContainsKey("active") || Json.AsBool(d["active"]) }
            };
        }
        return result;
    }

    Answer Draw(Call c, string drawId)
    {
        var draw = Json.AsDict(Json.Get(data.Game("DrawList"), drawId));
        if (draw == null) return Error(404, "SRVERR_NOTFOUND", "Unknown draw " + drawId);
        if (draw.ContainsKey("active") && !Json.AsBool(draw["active"])) return Error(400, "SRVERR_INVALID", "Draw not active");
        var pool = (Json.AsList(Json.Get(draw, "pool")) ?? new List<object>()).Select(Json.AsDict)
            .Where(x => x != null && data.Part(Json.AsString(Json.Get(x, "partId"))) != null && Json.AsInt(Json.Get(x, "weight"), 1) > 0).ToList();
        if (pool.Count == 0) return Error(400, "SRVERR_INVALID", "Draw has no parts");
        int roll = RandomNumberGenerator.GetInt32(pool.Sum(x => Json.AsInt(Json.Get(x, "weight"), 1)));
        string partId = null;
        foreach (var entry in pool)
        {
            roll -= Json.AsInt(Json.Get(entry, "weight"), 1);
            if (roll < 0) { partId = Json.AsString(entry["partId"]); break; }
        }
        if (InventoryFull(c.Player, data.PartType(partId))) return Error(400, "SRVERR_INVLIMIT", "Inventory full");
        string currency = Json.AsString(Json.Get(draw, "currency"));
        if (!Pay(c.Player, currency, Json.AsInt(Json.Get(draw, "cost")))) return ShortOf(currency);
        var rewards = Grant(c.Player, new List<object> { new Dictionary<string, object> { { "type", "part" }, { "id", partId } } }, c.Now);
        return Ok(new Dictionary<string, object> { { "info", Info(c.Player) }, { "rewards", rewards } });
    }

    bool InventoryFull(PlayerState p, string partType)
    {
        int limit;
        return partType != null && p.Limits.TryGetValue(partType, out limit) && p.Parts.Values.Count(x => x.PartType == partType) >= limit;
    }

    // ---- Cars ----

    static string MountType(string mount)
    {
        return mount == "frontroller" || mount == "midroller" || mount == "rearroller" ? "roller" : mount;
    }

    Dictionary<string, object> CarAnswer(PlayerState p, string carId, IEnumerable<string> changed)
    {
        return new Dictionary<string, object>
        {
            { "carId", carId }, { "cars", p.Cars }, { "mainCar", p.MainCar }, { "parts", PartsOut(p, changed.Distinct()) }
        };
    }

    /// <summary>POST player/cars (carId null) or PUT player/cars/{id}: {name, mount: itemId...}.</summary>
    Answer SaveCar(Call c, string carId)
    {
        PlayerState p = c.Player;
        if (carId != null && !p.Cars.ContainsKey(carId)) return Error(404, "SRVERR_NOTFOUND", "Unknown car " + carId);
        if (carId == null && p.Cars.Count >= (p.Limits.ContainsKey("cars") ? p.Limits["cars"] : int.MaxValue))
            return Error(400, "SRVERR_INVLIMIT", "No free car slot");
        var car = new Dictionary<string, string>();
        foreach (var entry in c.Dict)
        {
            string value = Json.AsString(entry.Value);
            if (entry.Key == "name") { car["name"] = value ?? string.Empty; continue; }
            if (entry.Key == "carId" || string.IsNullOrEmpty(value)) continue;
            PlayerState.Part part;
            if (!p.Parts.TryGetValue(value, out part)) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + value);
            if (part.PartType != MountType(entry.Key)) return Error(400, "SRVERR_INVALID", value + " does not fit " + entry.Key);
            if (part.CarId != null && part.CarId != carId) return Error(400, "SRVERR_INVALID", value + " is on another car");
            if (car.ContainsValue(value)) return Error(400, "SRVERR_INVALID", value + " is used twice");
            car[entry.Key] = value;
        }
        if (!car.ContainsKey("name")) car["name"] = carId != null && p.Cars[carId].ContainsKey("name") ? p.Cars[carId]["name"] : string.Empty;
        var changed = new List<string>();
        if (carId != null)
            foreach (var old in p.Cars[carId])
                if (old.Key != "name" && p.Parts.ContainsKey(old.Value)) { p.Parts[old.Value].CarId = null; changed.Add(old.Value); }
        carId = carId ?? p.NextId("c");
        foreach (var mount in car)
            if (mount.Key != "name") { p.Parts[mount.Value].CarId = carId; changed.Add(mount.Value); }
        p.Cars[carId] = car;
        if (p.MainCar == null) p.MainCar = carId;
        return Ok(CarAnswer(p, carId, changed));
    }

    Answer DeleteCar(Call c, string carId)
    {
        PlayerState p = c.Player;
        if (!p.Cars.ContainsKey(carId)) return Error(404, "SRVERR_NOTFOUND", "Unknown car " + carId);
        if (p.Cars.Count == 1) return Error(400, "SRVERR_INVALID", "The last car cannot be deleted");
        var changed = new List<string>();
        foreach (var mount in p.Cars[carId])
            if (mount.Key != "name" && p.Parts.ContainsKey(mount.Value)) { p.Parts[mount.Value].CarId = null; changed.Add(mount.Value); }
        p.Cars.Remove(carId);
        if (p.MainCar == carId) p.MainCar = p.Cars.Keys.First();
        return Ok(CarAnswer(p, carId, changed));
    }

    Answer SetMainCar(Call c)
    {
        string carId = c.Arg("maincar");
        if (carId == null || !c.Player.Cars.ContainsKey(carId)) return Error(404, "SRVERR_NOTFOUND", "Unknown car " + carId);
        c.Player.MainCar = carId;
        return Ok(new Dictionary<string, object> { { "mainCar", carId } });
    }

    // ---- Parts ----

    PlayerState.Part OwnPart(PlayerState p, string itemId)
    {
        PlayerState.Part part;
        return itemId != null && p.Parts.TryGetValue(itemId, out part) ? part : null;
    }

    /// <summary>Level from total exp by RaceData PartsLevel (entry i = total exp for level i+1).</summary>
    int Level(int exp)
    {
        var table = Json.AsList(Json.Get(data.Game("RaceData"), "PartsLevel")) ?? new List<object>();
        int level = 1;
        for (int i = 0; i < table.Count; i++) if (exp >= Json.AsInt(Json.Get(Json.AsDict(table[i]), "exp"))) level = i + 1;
        return level;
    }

    int LevelExp(int level)
    {
        var table = Json.AsList(Json.Get(data.Game("RaceData"), "PartsLevel")) ?? new List<object>();
        return level >= 1 && level <= table.Count ? Json.AsInt(Json.Get(Json.AsDict(table[level - 1]), "exp")) : 0;
    }

    int UpgradeCost(int level)
    {
        var table = Json.AsList(Json.Get(data.Game("RaceData"), "PartsLevel")) ?? new List<object>();
        return level >= 1 && level < table.Count ? Json.AsInt(Json.Get(Json.AsDict(table[level - 1]), "upgradeCost")) : 0;
    }

    Dictionary<string, object> PartAnswer(PlayerState p, IEnumerable<string> changed, IEnumerable<string> removed)
    {
        return new Dictionary<string, object>
        {
            { "info", Info(p) }, { "parts", PartsOut(p, changed) }, { "removed", removed.Select(x => (object)x).ToList() },
            { "materials", p.Materials }, { "fragments", p.Fragments }
        };
    }

    /// <summary>
    /// Rolls a mod into a slot: coins per RaceData ModCost, materials per ModData ModMaterials
    /// (the part's decomp_mat1 first, m0qty of it, then matlist); a subtype from ModData Mod with
    /// the slot's slotType (an empty slot takes a random type that has mods), a value in [0,1),
    /// and the slot's count goes up by one.
    /// </summary>
    Answer ModPart(Call c, string itemId)
    {
        PlayerState p = c.Player;
        PlayerState.Part part = OwnPart(p, itemId);
        if (part == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + itemId);
        var def = data.Part(part.PartId);
        int slotIndex = Json.AsInt(Json.Get(c.Dict, "slot"), -1);
        if (slotIndex < 0 || slotIndex >= Json.AsInt(Json.Get(def, "slot"))) return Error(400, "SRVERR_INVALID", "No such slot");
        var old = slotIndex < part.Slot.Count ? Json.AsDict(part.Slot[slotIndex]) : null;
        int count = Json.AsInt(Json.Get(old, "count"));
        string slotType = Json.AsString(Json.Get(old, "type")) ?? "none";
        // The materials are those of the slot's present type (none for an empty slot), as the
        // client shows them before the roll.
        string materialType = slotType;
        var mods = data.Section(data.Game("ModData"), "Mod");
        if (slotType == "none")
            slotType = Json.AsString(Pick(new List<object> { "spd", "sta", "fun" }.Where(t => mods.Values.Any(m => SlotTypeOf(m) == Json.AsString(t))).ToList())) ?? "spd";
        var fitting = mods.Where(m => SlotTypeOf(m.Value) == slotType).Select(m => (object)m.Key).ToList();
        if (fitting.Count == 0) return Error(400, "SRVERR_INVALID", "No mod for slot type " + slotType);

        int grade = Json.AsInt(Json.Get(def, "grade"), 1);
        var costs = data.Section(data.Game("RaceData"), "ModCost");
        int step = Math.Min(count + 1, costs.Count);
        int coins = Json.AsInt(Json.Get(Json.AsDict(Json.Get(costs, step.ToString())), "rank" + grade));
        var needs = new Dictionary<string, int>();
        var row = data.Section(data.Game("ModData"), "ModMaterials").Values.Select(Json.AsDict)
            .Where(r => Json.AsString(Json.Get(r, "partType")) == part.PartType && Json.AsString(Json.Get(r, "modSlotType")) == materialType && Json.AsInt(Json.Get(r, "rank")) == grade).ToList();
        if (row.Count == 1)
        {
            string own = Json.AsString(Json.Get(def, "decomp_mat1"));
            if (!string.IsNullOrEmpty(own) && Json.AsInt(Json.Get(row[0], "m0qty")) > 0) needs[own] = Json.AsInt(row[0]["m0qty"]);
            foreach (object m in Json.AsList(Json.Get(row[0], "matlist")) ?? new List<object>())
            {
                string mat = Json.AsString(Json.Get(Json.AsDict(m), "mat"));
                if (mat != null) needs[mat] = (needs.ContainsKey(mat) ? needs[mat] : 0) + Json.AsInt(Json.Get(Json.AsDict(m), "qty"));
            }
        }
        foreach (var need in needs)
            if ((p.Materials.ContainsKey(need.Key) ? p.Materials[need.Key] : 0) < need.Value) return Error(400, "SRVERR_NSF", "Not enough " + need.Key);
        if (!Pay(p, "coins", coins)) return ShortOf("coins");
        foreach (var need in needs) p.Materials[need.Key] -= need.Value;

        while (part.Slot.Count <= slotIndex)
            part.Slot.Add(new Dictionary<string, object> { { "type", "none" }, { "subType", "NONE" }, { "count", 0 }, { "value", 0 } });
        part.Slot[slotIndex] = new Dictionary<string, object>
        {
            { "type", slotType }, { "subType", Json.AsString(Pick(fitting)) }, { "count", count + 1 },
            { "value", Math.Round(RandomNumberGenerator.GetInt32(1000) / 1000.0, 3) }
        };
        return Ok(PartAnswer(p, new[] { itemId }, new string[0]));
    }

    static string SlotTypeOf(object mod)
    {
        return Json.AsString(Json.Get(Json.AsDict(mod), "slotType"));
    }

    /// <summary>The mod is applied when rolled, so confirming only returns the part.</summary>
    Answer ConfirmMod(Call c, string itemId, string modId)
    {
        if (OwnPart(c.Player, itemId) == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + itemId);
        return Ok(PartAnswer(c.Player, new[] { itemId }, new string[0]));
    }

    /// <summary>
    /// Fodder parts (a bare list of itemIds) are used up; each gives its fodderExp × its level.
    /// Costs RaceData PartsLevel upgradeCost at the part's level per fodder part; exp stops at the
    /// part's maxLevel.
    /// </summary>
    Answer UpgradePart(Call c, string itemId)
    {
        PlayerState p = c.Player;
        PlayerState.Part part = OwnPart(p, itemId);
        if (part == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + itemId);
        var fodder = (Json.AsList(c.Body) ?? new List<object>()).Select(Json.AsString).Distinct().ToList();
        if (fodder.Count == 0) return Error(400, "SRVERR_INVALID", "No fodder parts");
        foreach (string id in fodder)
        {
            PlayerState.Part f = OwnPart(p, id);
            if (f == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + id);
            if (id == itemId || f.CarId != null) return Error(400, "SRVERR_INVALID", id + " cannot be used as fodder");
        }
        int level = Level(part.Exp), maxLevel = Json.AsInt(Json.Get(data.Part(part.PartId), "maxLevel"), 1);
        if (level >= maxLevel) return Error(400, "SRVERR_INVALID", "Part is at its highest level");
        if (!Pay(p, "coins", UpgradeCost(level) * fodder.Count)) return ShortOf("coins");
        foreach (string id in fodder)
        {
            PlayerState.Part f = p.Parts[id];
            part.Exp += Json.AsInt(Json.Get(data.Part(f.PartId), "fodderExp")) * Level(f.Exp);
            p.Parts.Remove(id);
        }
        part.Exp = Math.Min(part.Exp, LevelExp(maxLevel));
        return Ok(PartAnswer(p, new[] { itemId }, fodder));
    }

    /// <summary>Body colour (free) and sticker (RaceData BodyEditCost change_sticker {currency, currency_type}).</summary>
    Answer EditPart(Call c, string itemId)
    {
        PlayerState p = c.Player;
        PlayerState.Part part = OwnPart(p, itemId);
        if (part == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + itemId);
        if (part.PartType != "body") return Error(400, "SRVERR_INVALID", "Only a body can be edited");
        string sticker = c.Arg("sticker");
        if (!string.IsNullOrEmpty(sticker) && sticker != part.Sticker)
        {
            var cost = data.Section(data.Section(data.Game("RaceData"), "BodyEditCost"), "change_sticker");
            string currency = Json.AsString(Json.Get(cost, "currency_type")) ?? "coins";
            if (!Pay(p, currency, Json.AsInt(Json.Get(cost, "currency")))) return ShortOf(currency);
            part.Sticker = sticker;
        }
        if (c.Dict.ContainsKey("color")) part.Color = Json.AsInt(c.Dict["color"]);
        return Ok(PartAnswer(p, new[] { itemId }, new string[0]));
    }

    /// <summary>player/parts?action=sell|decomp with a bare list of itemIds; parts on a car are refused.</summary>
    Answer SellOrDecompose(Call c)
    {
        PlayerState p = c.Player;
        string action = c.Query.ContainsKey("action") ? c.Query["action"] : null;
        if (action != "sell" && action != "decomp") return Error(400, "SRVERR_INVALID", "Unknown action " + action);
        var ids = (Json.AsList(c.Body) ?? new List<object>()).Select(Json.AsString).Distinct().ToList();
        if (ids.Count == 0) return Error(400, "SRVERR_INVALID", "No parts");
        foreach (string id in ids)
        {
            PlayerState.Part part = OwnPart(p, id);
            if (part == null) return Error(404, "SRVERR_NOTFOUND", "Unknown part " + id);
            if (part.CarId != null) return Error(400, "SRVERR_INVALID", id + " is on a car");
        }
        var rewards = new List<object>();
        foreach (string id in ids)
        {
            var def = data.Part(p.Parts[id].PartId) ?? new Dictionary<string, object>();
            p.Parts.Remove(id);
            if (action == "sell")
            {
                rewards.Add(new Dictionary<string, object> { { "type", "coins" }, { "qty", Json.AsInt(Json.Get(def, "sell")) } });
                continue;
            }
            // decomp_mat1..n, each with decomp_qty1..n (1 when not given).
            for (int i = 1; def.ContainsKey("decomp_mat" + i); i++)
            {
                string mat = Json.AsString(def["decomp_mat" + i]);
                if (!string.IsNullOrEmpty(mat))
                    rewards.Add(new Dictionary<string, object> { { "type", "mat" }, { "id", mat }, { "qty", Json.AsInt(Json.Get(def, "decomp_qty" + i), 1) } });
            }
        }
        var given = Grant(p, rewards, c.Now);
        var answer = PartAnswer(p, new string[0], ids);
        answer["rewards"] = given;
        var gained = new Dictionary<string, object>();
        foreach (var r in given.Select(Json.AsDict).Where(r => Json.AsString(r["type"]) == "mat"))
            gained[Json.AsString(r["id"])] = Json.AsInt(Json.Get(gained, Json.AsString(r["id"]))) + Json.AsInt(r["qty"]);
        answer["gained"] = gained;
        return Ok(answer);
    }

    /// <summary>Fragments of a part become the part when the player holds the part's "frag" count.</summary>
    Answer RedeemFragments(Call c, string partId)
    {
        PlayerState p = c.Player;
        var def = data.Part(partId);
        int need = Json.AsInt(Json.Get(def, "frag"));
        int have = p.Fragments.ContainsKey(partId) ? p.Fragments[partId] : 0;
        if (def == null || need <= 0) return Error(404, "SRVERR_NOTFOUND", "No fragments make " + partId);
        if (have < need) return Error(400, "SRVERR_NSF", "Not enough fragments");
        if (InventoryFull(p, data.PartType(partId))) return Error(400, "SRVERR_INVLIMIT", "Inventory full");
        p.Fragments[partId] = have - need;
        var rewards = Grant(p, new List<object> { new Dictionary<string, object> { { "type", "part" }, { "id", partId } } }, c.Now);
        var answer = PartAnswer(p, new string[0], new string[0]);
        answer["rewards"] = rewards;
        answer["qty"] = have - need;
        return Ok(answer);
    }

    /// <summary>
    /// Test hook, not an endpoint: puts a reward mail holding the given rewards ({type, qty, id})
    /// in a player's mailbox, as the game's operators send one. The client redeems it through
    /// POST mail like any other reward mail. Returns the mail's id.
    /// </summary>
    public string SendRewardMail(string playerId, List<object> rewards)
    {
        lock (gate)
        {
            PlayerState p = players[playerId];
            var mail = new PlayerState.Mail
            {
                MsgId = p.NextId("m"), MsgType = "reward",
                Payload = new Dictionary<string, object> { { "reason", string.Empty }, { "rewards", rewards } }
            };
            p.Mails.Add(mail);
            p.Save(stateFolder);
            return mail.MsgId;
        }
    }
}
