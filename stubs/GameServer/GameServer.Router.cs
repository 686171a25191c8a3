// Stand-in for the game's server: the router, and accounts, events, daily bonus, mail and the
// store list. Answers are computed from the request, the player's state and the game data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameServerStandIn;

public partial class GameServer
{
    const string Unauthorized = "The supplied authentication is invalid";
    static readonly string[] MeterNames = { "Stamina", "EventKey", "PVCTicket" };

    class Call
    {
        public string Method;
        public string[] Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public object Body;
        public PlayerState Player;
        public DateTime Now = DateTime.UtcNow;

        public string Seg(int i) { return i < Path.Length ? Path[i] : null; }
        public Dictionary<string, object> Dict { get { return Json.AsDict(Body) ?? new Dictionary<string, object>(); } }
        public string Arg(string key) { return Json.AsString(Json.Get(Dict, key)); }
    }

    /// <summary>
    /// The one router. Paths are matched on their segments, so the ranked paths that arrive with
    /// a double slash ("//race/ranked/...") match like the others.
    /// </summary>
    Answer Route(string method, string target, Dictionary<string, string> headers, byte[] body)
    {
        var call = new Call { Method = method };
        int q = target.IndexOf('?');
        string path = q < 0 ? target : target.Substring(0, q);
        if (q >= 0)
        {
            foreach (string pair in target.Substring(q + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) call.Query[Uri.UnescapeDataString(pair.Substring(0, eq))] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
        }
        call.Path = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
        call.Body = Json.Parse(Encoding.UTF8.GetString(body));
        string p0 = call.Seg(0), p1 = call.Seg(1);

        if (method == "GET" && p0 == "content" && call.Path.Length == 2) return ContentFile(p1);
        if (Maintenance) return Error(503, "SRV_MAINT", "SRV_MAINT");

        lock (gate)
        {
            if (method == "POST" && p0 == "dlc" && call.Path.Length == 1) return Ok(ContentList());
            if (method == "POST" && p0 == "player" && call.Path.Length == 1) return SignUp(call);
            if (method == "POST" && p0 == "sessions" && call.Path.Length == 1) return LogIn(call);
            // A beta key is reserved before sign-up, with no session. The check stays in force: no voucher code
            // exists, so none can be reserved or redeemed.
            if (method == "POST" && p0 == "voucher" && (p1 == "reserve" || p1 == "redeem")) return Error(404, "SRVERR_NOTFOUND", "Voucher code not found");

            string auth;
            headers.TryGetValue("authorization", out auth);
            call.Player = PlayerBySession(auth);
            if (call.Player == null) return Text(401, Unauthorized);

            Answer answer = Dispatch(call);
            call.Player.Save(stateFolder);
            return answer ?? Error(404, "SRVERR_NOTFOUND", "No such endpoint: " + method + " " + path);
        }
    }

    Answer Dispatch(Call c)
    {
        string m = c.Method, p0 = c.Seg(0), p1 = c.Seg(1), p2 = c.Seg(2), p3 = c.Seg(3), p4 = c.Seg(4);
        int n = c.Path.Length;
        switch (p0)
        {
            case "player":
                if (n == 1 && m == "GET") return Ok(Info(c.Player));
                if (n == 1 && m == "PUT") return LinkFacebook(c);
                if (n == 2 && m == "GET" && p1 == "all") return Ok(StartingData(c.Player, c.Now));
                if (n == 2 && m == "GET" && p1 == "parts") return Ok(PartsOut(c.Player, c.Player.Parts.Keys));
                if (n == 2 && m == "POST" && p1 == "parts") return SellOrDecompose(c);
                if (n == 2 && m == "GET" && p1 == "stamina") return Ok(StaminaOut(c.Player, c.Now));
                if (n == 2 && m == "GET" && p1 == "stage") return Ok(c.Player.Stages);
                if (n == 2 && m == "GET" && p1 == "events") return Ok(EventProgress(c.Player, c.Query.ContainsKey("q") ? c.Query["q"].Split(',') : new string[0]));
                if (n == 3 && m == "GET" && p1 == "events") return Ok(EventProgress(c.Player, new[] { p2 }));
                if (n == 2 && m == "POST" && p1 == "name") return Rename(c);
                if (n == 2 && m == "POST" && p1 == "avatar") return SetAvatar(c);
                if (n == 2 && p1 == "bonus") return m == "GET" ? BonusInfo(c) : m == "POST" ? BonusClaim(c) : null;
                if (n == 3 && m == "POST" && p1 == "stamina") return RefillStamina(c, p2);
                if (n == 4 && m == "POST" && p1 == "limits" && p2 == "parts") return UpgradeLimit(c, p3);
                if (n == 2 && m == "GET" && p1 == "cars") return Ok(c.Player.Cars);
                if (n == 2 && m == "POST" && p1 == "cars") return SaveCar(c, null);
                if (n == 3 && m == "PUT" && p1 == "cars") return SaveCar(c, p2);
                if (n == 3 && m == "DELETE" && p1 == "cars") return DeleteCar(c, p2);
                if (n == 2 && m == "POST" && p1 == "maincar") return SetMainCar(c);
                if (n == 4 && m == "POST" && p1 == "parts" && p3 == "mod") return ModPart(c, p2);
                if (n == 5 && m == "POST" && p1 == "parts" && p3 == "mod") return ConfirmMod(c, p2, p4);
                if (n == 4 && m == "POST" && p1 == "parts" && p3 == "upgrade") return UpgradePart(c, p2);
                if (n == 4 && m == "POST" && p1 == "parts" && p3 == "edit") return EditPart(c, p2);
                if (n == 2 && m == "GET" && p1 == "fragments") return Ok(c.Player.Fragments);
                if (n == 3 && m == "POST" && p1 == "fragments") return RedeemFragments(c, p2);
                return null;
            case "events":
                if (m == "GET" && n <= 2) return Ok(Events(p1));
                return null;
            case "mail":
                if (n == 1 && m == "GET") return Ok(MailList(c.Player, c.Now));
                if (n == 1 && m == "POST") return MailAction(c);
                return null;
            case "store":
                if (n == 2 && m == "GET" && p1 == "google") return Ok(StoreProducts());
                if (n == 2 && m == "POST" && p1 == "google") return CompletePurchase(c);
                if (n == 3 && m == "POST" && p1 == "coins") return BuyCoins(c, p2);
                return null;
            case "draw":
                if (n == 2 && m == "GET" && p1 == "gashapons") return Ok(GashaponInfo());
                if (n == 3 && m == "POST" && p1 == "gashapons") return Draw(c, p2);
                return null;
            case "race":
                return RaceRoute(c);
            case "players":
                if (n == 2 && m == "GET") return FindPlayer(p1);
                return null;
            case "social":
                return SocialRoute(c);
        }
        return null;
    }

    // ---- Accounts ----

    PlayerState PlayerBySession(string authorization)
    {
        // "TFTK <session>:<random int>"
        if (string.IsNullOrEmpty(authorization) || !authorization.StartsWith("TFTK ", StringComparison.Ordinal)) return null;
        string token = authorization.Substring(5);
        int colon = token.LastIndexOf(':');
        if (colon >= 0) token = token.Substring(0, colon);
        string playerId;
        PlayerState player;
        if (token.Length > 0 && sessions.TryGetValue(token, out playerId) && players.TryGetValue(playerId, out player)) return player;
        return null;
    }

    static string RandomText(string alphabet, int length)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < length; i++) sb.Append(alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]);
        return sb.ToString();
    }

    string NewSession(PlayerState p)
    {
        string token = RandomText("0123456789abcdef", 32);
        sessions[token] = p.PlayerId;
        return token;
    }

    Answer SignUp(Call c)
    {
        var body = c.Dict;
        string name = c.Arg("name"), avatarId = c.Arg("avatarId"), packId = c.Arg("startPack");
        if (body.ContainsKey("betaKey") || body.ContainsKey("rsvKey"))
            return Error(404, "SRVERR_NOTFOUND", "Voucher code not found");
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(avatarId))
            return Error(400, "SRVERR_INVALID", "name and avatarId are required");
        string fbid = c.Arg("fbid");
        if (!string.IsNullOrEmpty(fbid) && players.Values.Any(x => x.FbId == fbid))
            return Error(409, "SRVERR_DUPID", "Facebook id already linked");
        Dictionary<string, object> pack = StartPack(packId);
        if (pack == null) return Error(400, "SRVERR_INVALID", "Unknown start pack " + packId);

        var p = new PlayerState();
        do p.PlayerId = RandomText("123456789", 1) + RandomText("0123456789", 8); while (players.ContainsKey(p.PlayerId));
        p.Secret = RandomText("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789", 10);
        do p.FriendCode = RandomText("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 8); while (players.Values.Any(x => x.FriendCode == p.FriendCode));
        p.Name = name;
        p.AvatarId = avatarId;
        p.FbId = string.IsNullOrEmpty(fbid) ? null : fbid;
        NewPlayer(p, pack, c.Now);
        players[p.PlayerId] = p;
        p.Save(stateFolder);
        return Ok(new Dictionary<string, object>
        {
            { "session", NewSession(p) }, { "playerId", p.PlayerId }, { "secret", p.Secret },
            { "friendCode", p.FriendCode }, { "startingData", StartingData(p, c.Now) }
        });
    }

    Answer LogIn(Call c)
    {
        string playerId = c.Arg("playerId"), fbid = c.Arg("fbid"), secret = c.Arg("secret");
        PlayerState p;
        if (!string.IsNullOrEmpty(fbid))
        {
            p = players.Values.FirstOrDefault(x => x.FbId == fbid);
            if (p == null) return Error(404, "SRVERR_IDNOTFOUND", "Facebook id not found");
        }
        else
        {
            // The ID the game shows and a restore sends may be the friend code (FRIENDCODE_LOGIN).
            if (playerId == null || !players.TryGetValue(playerId, out p) && (p = ByCode(playerId)) == null) return Error(404, "SRVERR_IDNOTFOUND", "Player not found");
            if (secret != p.Secret) return Error(403, "SRVERR_INVALID", "Wrong secret");
        }
        return Ok(new Dictionary<string, object>
        {
            { "sessionId", NewSession(p) }, { "playerId", p.PlayerId }, { "secret", p.Secret },
            { "friendCode", p.FriendCode }, { "startingData", StartingData(p, c.Now) }
        });
    }

    Answer LinkFacebook(Call c)
    {
        string action = c.Arg("action"), fbid = c.Arg("fbid");
        PlayerState p = c.Player;
        if (action == "unlink")
        {
            p.FbId = null;
            return Ok(new Dictionary<string, object> { { "playerId", p.PlayerId }, { "secret", p.Secret } });
        }
        if (string.IsNullOrEmpty(fbid)) return Error(400, "SRVERR_INVALID", "fbid is required");
        PlayerState other = players.Values.FirstOrDefault(x => x.FbId == fbid && x != p);
        if (other != null)
        {
            if (action != "force") return Error(409, "SRVERR_DUPID", "Facebook id already linked");
            other.FbId = null;
            other.Save(stateFolder);
        }
        p.FbId = fbid;
        return Ok(new Dictionary<string, object> { { "playerId", p.PlayerId }, { "friendCode", p.FriendCode } });
    }

    Answer Rename(Call c)
    {
        string name = c.Arg("name");
        if (string.IsNullOrEmpty(name)) return Error(400, "SRVERR_INVALID", "name is required");
        c.Player.Name = name;
        return Ok(Info(c.Player));
    }

    Answer SetAvatar(Call c)
    {
        string avatarId = c.Arg("avatarId");
        if (string.IsNullOrEmpty(avatarId)) return Error(400, "SRVERR_INVALID", "avatarId is required");
        c.Player.AvatarId = avatarId;
        return Ok(Info(c.Player));
    }

    // ---- What the client reads back about a player ----

    static Dictionary<string, object> Info(PlayerState p)
    {
        return new Dictionary<string, object>
        {
            { "playerId", p.PlayerId }, { "name", p.Name }, { "avatarId", p.AvatarId }, { "coins", p.Coins },
            { "gems", p.Gems }, { "giftpoints", p.GiftPoints }, { "exp", p.Exp }, { "tutorialDone", p.TutorialDone }
        };
    }

    static string Time(DateTime t)
    {
        return t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    }

    static Dictionary<string, object> StaminaOut(PlayerState p, DateTime now)
    {
        var result = new Dictionary<string, object>();
        foreach (var meter in p.Stamina)
        {
            meter.Value.Add(0, now);
            result[meter.Key] = new Dictionary<string, object>
            {
                { "qty", (int)meter.Value.Qty }, { "max", (int)meter.Value.Max }, { "interval", meter.Value.Interval },
                { "lastUpdate", Time(meter.Value.LastUpdate) }, { "serverTime", Time(now) }, { "refills", meter.Value.Refills }
            };
        }
        return result;
    }

    static Dictionary<string, object> PartOut(PlayerState.Part part)
    {
        var d = new Dictionary<string, object>
        {
            { "itemId", part.ItemId }, { "partId", part.PartId }, { "partType", part.PartType }, { "exp", part.Exp },
            { "slot", part.Slot.Select(s => (object)Json.AsDict(s)).ToList() }, { "color", part.Color }, { "sticker", part.Sticker ?? string.Empty }
        };
        if (part.CarId != null) d["carId"] = part.CarId;
        return d;
    }

    static Dictionary<string, object> PartsOut(PlayerState p, IEnumerable<string> itemIds)
    {
        var result = new Dictionary<string, object>();
        foreach (string id in itemIds.ToList())
        {
            PlayerState.Part part;
            if (p.Parts.TryGetValue(id, out part)) result[id] = PartOut(part);
        }
        return result;
    }

    /// <summary>
    /// The whole player as sign-up and log-in hand it to the client: info, stamina, limits, parts,
    /// cars, mainCar, materials, fragments and stage records.
    /// </summary>
    Dictionary<string, object> StartingData(PlayerState p, DateTime now)
    {
        return new Dictionary<string, object>
        {
            { "info", Info(p) }, { "stamina", StaminaOut(p, now) }, { "limits", p.Limits },
            { "parts", PartsOut(p, p.Parts.Keys) }, { "cars", p.Cars }, { "mainCar", p.MainCar },
            { "materials", p.Materials }, { "fragments", p.Fragments }, { "stages", p.Stages }
        };
    }

    // ---- Events: which stages, draws and the ranked event are open ----

    List<object> Events(string type)
    {
        var result = new List<object>();
        if (type == null || type == "story") result.AddRange(StageEvents("story", data.Stage("ActData"), "Stamina"));
        if (type == null || type == "race") result.AddRange(StageEvents("race", data.Stage("EventData"), "EventKey"));
        if (type == null || type == "draw")
        {
            foreach (var draw in data.Game("DrawList"))
            {
                var entry = Json.AsDict(draw.Value);
                bool active = entry == null || !entry.ContainsKey("active") || Json.AsBool(entry["active"]);
                result.Add(new Dictionary<string, object>
                {
                    { "type", "draw" }, { "eventId", "draw_" + draw.Key },
                    { "eventData", new Dictionary<string, object> { { "drawevent_id", draw.Key }, { "active", active } } }
                });
            }
        }
        if (type == null || type == "pvp")
        {
            string stageId = PvpStageIds().FirstOrDefault();
            if (stageId != null)
                result.Add(new Dictionary<string, object>
                {
                    { "type", "pvp" }, { "eventId", PvpEventId(stageId) },
                    { "eventData", new Dictionary<string, object> { { "stageId", stageId } } }
                });
        }
        return result;
    }

    /// <summary>
    /// One event per act, its stages in data order; each story stage needs the one before it
    /// cleared. Cost is the stage's stam_value, paid in its stam_type (else the given meter).
    /// </summary>
    static List<object> StageEvents(string type, Dictionary<string, object> table, string costType)
    {
        var acts = new List<KeyValuePair<string, List<object>>>();
        string previous = null;
        foreach (var entry in table)
        {
            var stage = Json.AsDict(entry.Value);
            if (stage == null) continue;
            string actId = Json.AsString(Json.Get(stage, "act_id")) ?? string.Empty;
            string stageId = Json.AsString(Json.Get(stage, "stage_id")) ?? entry.Key;
            var list = acts.Where(a => a.Key == actId).Select(a => a.Value).FirstOrDefault();
            if (list == null)
            {
                list = new List<object>();
                acts.Add(new KeyValuePair<string, List<object>>(actId, list));
            }
            var activation = new Dictionary<string, object>
            {
                { "stageId", stageId }, { "cost", Json.AsInt(Json.Get(stage, "stam_value")) }, { "costType", Json.AsString(Json.Get(stage, "stam_type")) ?? costType }
            };
            if (type == "story" && previous != null) activation["prereqId"] = previous;
            previous = stageId;
            list.Add(activation);
        }
        return acts.Select(a => (object)new Dictionary<string, object>
        {
            { "type", type }, { "eventId", a.Key }, { "stages", a.Value }
        }).ToList();
    }

    /// <summary>player/events?q=a,b: per event, the best stars of each of its cleared stages.</summary>
    Dictionary<string, object> EventProgress(PlayerState p, IEnumerable<string> eventIds)
    {
        var result = new Dictionary<string, object>();
        var all = Events("story").Concat(Events("race")).Select(e => Json.AsDict(e)).ToList();
        foreach (string id in eventIds)
        {
            if (string.IsNullOrEmpty(id)) continue;
            var progress = new Dictionary<string, object>();
            var ev = all.FirstOrDefault(e => Json.AsString(e["eventId"]) == id);
            if (ev != null)
                foreach (object s in Json.AsList(ev["stages"]))
                {
                    string stageId = Json.AsString(Json.AsDict(s)["stageId"]);
                    if (p.Stages.ContainsKey(stageId)) progress[stageId] = p.Stages[stageId];
                }
            result[id] = progress;
        }
        return result;
    }

    // ---- Store list ----

    List<object> StoreProducts()
    {
        var result = new List<object>();
        foreach (var pkg in data.Section(data.Game("StoreData"), "iapPackages"))
        {
            var entry = Json.AsDict(pkg.Value);
            if (entry == null) continue;
            string productId = Json.AsString(Json.Get(entry, "productId")) ?? pkg.Key;
            result.Add(new Dictionary<string, object>
            {
                { "productId", productId }, { "sku", Json.AsString(Json.Get(entry, "sku")) ?? productId.ToLowerInvariant() },
                { "packageId", pkg.Key }, { "rewards", Json.Get(entry, "rewards") ?? new List<object>() }
            });
        }
        return result;
    }
}
