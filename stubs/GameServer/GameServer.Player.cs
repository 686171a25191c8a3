// Stand-in for the game's server: a new player from the start pack, rewards and payments, the
// daily bonus and mail.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using GameServerStandIn;

public partial class GameServer
{
    Dictionary<string, object> Beginning { get { return data.Game("BeginningData"); } }

    Dictionary<string, object> StartPack(string packId)
    {
        foreach (object o in Json.AsList(Json.Get(Beginning, "startPack")) ?? new List<object>())
        {
            var pack = Json.AsDict(o);
            if (pack != null && Json.AsString(Json.Get(pack, "packId")) == packId) return pack;
        }
        return null;
    }

    /// <summary>
    /// Fills a new player from BeginningData: currencies, meters, inventory limits, the chosen
    /// start pack's car (made the main car) and extra parts, and the welcome mail.
    /// </summary>
    void NewPlayer(PlayerState p, Dictionary<string, object> pack, DateTime now)
    {
        var begin = Beginning;
        p.Coins = Json.AsInt(Json.Get(begin, "startCoins"));
        p.Gems = Json.AsInt(Json.Get(begin, "startGems"));
        p.TutorialDone = !TutorialStages().Any();
        var meters = data.Section(begin, "meters");
        foreach (string name in MeterNames)
        {
            var m = data.Section(meters, name);
            p.Stamina[name] = new PlayerState.Meter { Max = Json.AsInt(Json.Get(m, "max")), Interval = Json.AsInt(Json.Get(m, "interval")), LastUpdate = now };
        }
        LevelUp(p);
        foreach (var meter in p.Stamina.Values) meter.Qty = meter.Max;
        var limits = data.Section(begin, "limits");
        foreach (var limitCost in data.Section(data.Game("StoreData"), "LimitCost"))
        {
            // Without a starting size the first step of the shop's size list is the start.
            var sizes = Json.AsList(Json.Get(Json.AsDict(limitCost.Value), "size"));
            if (sizes != null && sizes.Count > 0) p.Limits[limitCost.Key] = Json.AsInt(sizes[0]);
        }
        foreach (var limit in limits) p.Limits[limit.Key] = Json.AsInt(limit.Value);

        var car = new Dictionary<string, string>();
        foreach (var mount in data.Section(pack, "car"))
        {
            if (mount.Key == "name") { car["name"] = Json.AsString(mount.Value); continue; }
            var def = Json.AsDict(mount.Value);
            string partId = def != null ? Json.AsString(Json.Get(def, "partId")) : Json.AsString(mount.Value);
            if (string.IsNullOrEmpty(partId)) continue;
            PlayerState.Part part = NewPart(p, partId, def);
            car[mount.Key] = part.ItemId;
        }
        if (car.Count > 0)
        {
            if (!car.ContainsKey("name")) car["name"] = string.Empty;
            string carId = p.NextId("c");
            p.Cars[carId] = car;
            foreach (var mount in car) if (mount.Key != "name") p.Parts[mount.Value].CarId = carId;
            p.MainCar = carId;
        }
        foreach (object extra in Json.AsList(Json.Get(pack, "parts")) ?? new List<object>())
            NewPart(p, Json.AsDict(extra) != null ? Json.AsString(Json.Get(Json.AsDict(extra), "partId")) : Json.AsString(extra), Json.AsDict(extra));

        foreach (object m in Json.AsList(Json.Get(begin, "mail")) ?? new List<object>())
        {
            var mail = Json.AsDict(m);
            if (mail == null) continue;
            p.Mails.Add(new PlayerState.Mail
            {
                MsgId = p.NextId("m"), MsgType = Json.AsString(Json.Get(mail, "msgType")) ?? "message", Flags = 0,
                Expires = Json.AsInt(Json.Get(mail, "days")) > 0 ? now.AddDays(Json.AsInt(Json.Get(mail, "days"))).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : null,
                Payload = Json.AsDict(Json.Get(mail, "payload")) ?? new Dictionary<string, object>()
            });
        }
    }

    /// <summary>A new part owned by the player; def may carry exp, slot, color and sticker.</summary>
    PlayerState.Part NewPart(PlayerState p, string partId, Dictionary<string, object> def)
    {
        var part = new PlayerState.Part
        {
            ItemId = p.NextId("p"), PartId = partId, PartType = data.PartType(partId) ?? Json.AsString(Json.Get(def, "partType")),
            Exp = Json.AsInt(Json.Get(def, "exp")), Color = Json.AsInt(Json.Get(def, "color"), Json.AsInt(Json.Get(data.Part(partId), "color"))),
            Sticker = Json.AsString(Json.Get(def, "sticker")) ?? Json.AsString(Json.Get(data.Part(partId), "sticker"))
        };
        foreach (object slot in Json.AsList(Json.Get(def, "slot")) ?? new List<object>())
            if (Json.AsDict(slot) != null) part.Slot.Add(Json.AsDict(slot));
        p.Parts[part.ItemId] = part;
        return part;
    }

    /// <summary>Stamina's max follows the player's level: PlayerData PlayerLevel [{exp, staminaMax}].</summary>
    void LevelUp(PlayerState p)
    {
        var levels = Json.AsList(Json.Get(data.Game("PlayerData"), "PlayerLevel")) ?? new List<object>();
        PlayerState.Meter stamina;
        if (levels.Count == 0 || !p.Stamina.TryGetValue("Stamina", out stamina)) return;
        var reached = levels.Select(Json.AsDict).Where(l => p.Exp >= Json.AsInt(Json.Get(l, "exp"))).LastOrDefault() ?? Json.AsDict(levels[0]);
        stamina.Max = Json.AsInt(Json.Get(reached, "staminaMax"), (int)stamina.Max);
    }

    IEnumerable<string> TutorialStages()
    {
        foreach (var entry in data.Stage("ActData"))
        {
            var stage = Json.AsDict(entry.Value);
            if (stage != null && Json.AsString(Json.Get(stage, "act_id")) == "a0") yield return Json.AsString(Json.Get(stage, "stage_id")) ?? entry.Key;
        }
    }

    // ---- Currencies and rewards ----

    static int Balance(PlayerState p, string currency)
    {
        switch ((currency ?? string.Empty).ToLowerInvariant())
        {
            case "coins": return p.Coins;
            case "gems": return p.Gems;
            case "giftpoints": return p.GiftPoints;
            default: return 0;
        }
    }

    /// <summary>Takes amount of a currency; false (nothing taken) when the balance is short.</summary>
    static bool Pay(PlayerState p, string currency, int amount)
    {
        if (amount < 0 || Balance(p, currency) < amount) return false;
        switch (currency.ToLowerInvariant())
        {
            case "coins": p.Coins -= amount; break;
            case "gems": p.Gems -= amount; break;
            case "giftpoints": p.GiftPoints -= amount; break;
            default: return amount == 0;
        }
        return true;
    }

    static Answer ShortOf(string currency)
    {
        return Error(400, "SRVERR_NSF", "Not enough " + currency);
    }

    static string MeterName(string type)
    {
        switch (type)
        {
            case "Stamina": case "stamina": return "Stamina";
            case "EventKey": case "eventTicket": case "eventKey": return "EventKey";
            case "PVCTicket": case "pvpTicket": case "pvcTicket": return "PVCTicket";
            default: return null;
        }
    }

    static object Pick(List<object> pool)
    {
        return pool == null || pool.Count == 0 ? null : pool[RandomNumberGenerator.GetInt32(pool.Count)];
    }

    /// <summary>
    /// Applies reward definitions {type, qty|value, id, ids, rate} and returns what was given, in
    /// the form the client reads: {type, qty, id}, parts with data = the new part.
    /// </summary>
    List<object> Grant(PlayerState p, IEnumerable<object> rewards, DateTime now, double coinFactor = 1, double expFactor = 1, double itemFactor = 1)
    {
        var given = new List<object>();
        foreach (object o in rewards ?? new List<object>())
        {
            var r = Json.AsDict(o);
            if (r == null) continue;
            string type = Json.AsString(Json.Get(r, "type"));
            int qty = Json.AsInt(Json.Get(r, "qty"), Json.AsInt(Json.Get(r, "value"), 1));
            if (r.ContainsKey("rate") && RandomNumberGenerator.GetInt32(1000000) / 1000000.0 >= Json.AsDouble(r["rate"]) * itemFactor) continue;
            string id = Json.AsString(Json.Get(r, "id"));
            if (type != null && type.StartsWith("rnd", StringComparison.Ordinal)) id = Json.AsString(Pick(Json.AsList(Json.Get(r, "ids")))) ?? id;
            var item = new Dictionary<string, object> { { "type", type }, { "qty", qty } };
            switch (type)
            {
                case "coins": qty = (int)Math.Round(qty * coinFactor); p.Coins += qty; break;
                case "gems": p.Gems += qty; break;
                case "giftpoints": case "giftPoints": p.GiftPoints += qty; break;
                case "exp": qty = (int)Math.Round(qty * expFactor); p.Exp += qty; LevelUp(p); break;
                case "mat": case "rndmat":
                    if (id == null) continue;
                    p.Materials[id] = (p.Materials.ContainsKey(id) ? p.Materials[id] : 0) + qty;
                    item["id"] = id;
                    break;
                case "frag": case "rndfrag":
                    if (id == null) continue;
                    p.Fragments[id] = (p.Fragments.ContainsKey(id) ? p.Fragments[id] : 0) + qty;
                    item["id"] = id;
                    break;
                case "part": case "rndpart":
                    if (id == null || data.Part(id) == null) continue;
                    qty = 1;
                    PlayerState.Part part = NewPart(p, id, null);
                    item["id"] = id;
                    item["data"] = PartOut(part);
                    break;
                default:
                    string meter = MeterName(type);
                    if (meter == null || !p.Stamina.ContainsKey(meter)) continue;
                    p.Stamina[meter].Add(qty, now);
                    break;
            }
            item["qty"] = qty;
            given.Add(item);
        }
        return given;
    }

    // ---- Daily bonus ----
    // BeginningData "dailyBonus" is a list of weeks, each a list of seven {type, value}. A day's
    // bonus is claimable once per calendar day (UTC); bonusDays counts the days claimed or open.

    List<object> BonusWeeks { get { return Json.AsList(Json.Get(Beginning, "dailyBonus")) ?? new List<object>(); } }

    static string Today(DateTime now) { return now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

    Dictionary<string, object> BonusDay(int day)
    {
        var weeks = BonusWeeks;
        var week = Json.AsList(weeks[((Math.Max(day, 1) - 1) / 7) % weeks.Count]);
        return week == null || week.Count == 0 ? null : Json.AsDict(week[(Math.Max(day, 1) - 1) % 7 % week.Count]);
    }

    Answer BonusInfo(Call c)
    {
        if (BonusWeeks.Count == 0) return Ok(string.Empty);
        PlayerState p = c.Player;
        bool open = p.BonusDate != Today(c.Now);
        int bonusDays = open ? p.BonusDays + 1 : p.BonusDays;
        var items = new List<object>();
        if (open)
        {
            var day = BonusDay(bonusDays);
            if (day != null) items.Add(BonusItem(day));
        }
        return Ok(new Dictionary<string, object>
        {
            { "data", BonusWeeks },
            { "record", new Dictionary<string, object> { { "bonusDays", bonusDays }, { "redeemedDays", p.BonusDays } } },
            { "items", items }
        });
    }

    static Dictionary<string, object> BonusItem(Dictionary<string, object> day)
    {
        string type = Json.AsString(Json.Get(day, "type"));
        if (type == "part") return new Dictionary<string, object> { { "type", "part" }, { "id", Json.AsString(Json.Get(day, "value")) } };
        return new Dictionary<string, object> { { "type", type == "stamina" ? "Stamina" : type }, { "qty", Json.AsInt(Json.Get(day, "value")) } };
    }

    Answer BonusClaim(Call c)
    {
        PlayerState p = c.Player;
        if (BonusWeeks.Count == 0 || p.BonusDate == Today(c.Now)) return Ok(new List<object>());
        p.BonusDays++;
        p.BonusDate = Today(c.Now);
        var day = BonusDay(p.BonusDays);
        return Ok(day == null ? new List<object>() : Grant(p, new List<object> { BonusItem(day) }, c.Now));
    }

    // ---- Mail ----
    // flags: 2 = redeemed, 4 = read. The client lists mail whose flags are 0 or 4.

    static List<object> MailList(PlayerState p, DateTime now)
    {
        p.Mails.RemoveAll(m => m.Expires != null && DateTime.Parse(m.Expires, CultureInfo.InvariantCulture) < now);
        return p.Mails.Select(m =>
        {
            var d = new Dictionary<string, object> { { "msgId", m.MsgId }, { "msgType", m.MsgType }, { "flags", m.Flags }, { "payload", Json.AsDict(m.Payload) } };
            if (m.Expires != null) d["expires"] = m.Expires;
            return (object)d;
        }).ToList();
    }

    Answer MailAction(Call c)
    {
        PlayerState p = c.Player;
        string action = c.Arg("action");
        var ids = Json.AsList(Json.Get(c.Dict, "msgIds"));
        // Without msgIds the action applies to every mail.
        var mails = p.Mails.Where(m => ids == null || ids.Any(i => Json.AsString(i) == m.MsgId)).ToList();
        if (ids != null && mails.Count == 0) return Error(404, "SRVERR_NOTFOUND", "Mail not found");
        switch (action)
        {
            case "read":
                foreach (var m in mails) m.Flags |= 4;
                return Ok(new Dictionary<string, object> { { "msgIds", mails.Select(m => (object)m.MsgId).ToList() } });
            case "delete":
                p.Mails.RemoveAll(mails.Contains);
                return Ok(new Dictionary<string, object> { { "msgIds", mails.Select(m => (object)m.MsgId).ToList() } });
            case "redeem":
                var rewards = new List<object>();
                foreach (var m in mails.Where(m => m.MsgType == "reward" && (m.Flags & 2) == 0))
                {
                    rewards.AddRange(Grant(p, Json.AsList(Json.Get(Json.AsDict(m.Payload), "rewards")), c.Now));
                    m.Flags |= 2 | 4;
                }
                return Ok(new Dictionary<string, object> { { "info", Info(p) }, { "rewards", rewards }, { "stamina", StaminaOut(p, c.Now) } });
        }
        return Error(400, "SRVERR_INVALID", "Unknown mail action " + action);
    }
}
