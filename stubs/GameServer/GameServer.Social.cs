// Stand-in for the game's server: races (story, event and ranked), the ranked board, and the
// social calls (profiles, friends, requests, gifts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameServerStandIn;

public partial class GameServer
{
    Answer RaceRoute(Call c)
    {
        string m = c.Method, p1 = c.Seg(1), p2 = c.Seg(2), p3 = c.Seg(3), p4 = c.Seg(4);
        int n = c.Path.Length;
        if (p1 == "story" && m == "POST" && n == 2) return StartRace(c, "story", null);
        if (p1 == "story" && m == "POST" && n == 3) return FinishRace(c, "story", null, p2);
        if (p1 == "events" && m == "POST" && n == 3) return StartRace(c, "race", p2);
        if (p1 == "events" && m == "POST" && n == 4) return FinishRace(c, "race", p2, p3);
        if (p1 != "ranked" || n < 4 || PvpStageOf(p2) == null) return null;
        if (p3 == "register" && n == 4) return m == "GET" ? TicketRecord(c, p2) : m == "POST" ? Register(c, p2) : null;
        if (p3 == "race" && m == "POST" && n == 4) return StartRanked(c, p2);
        if (p3 == "race" && m == "POST" && n == 5) return FinishRanked(c, p2, p4);
        if (p3 == "board" && n == 4) return m == "GET" ? Ok(Board(p2, null)) : m == "POST" ? Ok(Board(p2, (Json.AsList(c.Body) ?? new List<object>()).Select(Json.AsString).ToList())) : null;
        return null;
    }

    // ---- Story and event races ----
    // A stage's activation (events) names its cost and meter (stam_value, stam_type).

    Answer StartRace(Call c, string type, string eventId)
    {
        PlayerState p = c.Player;
        string stageId = c.Arg("stageId");
        Dictionary<string, object> ev = null, activation = null;
        foreach (var e in Events(type).Select(Json.AsDict))
        {
            var s = Json.AsList(e["stages"]).Select(Json.AsDict).FirstOrDefault(x => Json.AsString(x["stageId"]) == stageId);
            if (s != null && (eventId == null || Json.AsString(e["eventId"]) == eventId)) { ev = e; activation = s; break; }
        }
        if (activation == null) return Error(404, "SRVERR_NOTFOUND", "Stage not open: " + stageId);
        string prereq = Json.AsString(Json.Get(activation, "prereqId"));
        if (prereq != null && !p.Stages.ContainsKey(prereq)) return Error(400, "SRVERR_INVALID", "Stage locked: " + stageId);
        string costType = Json.AsString(activation["costType"]);
        int cost = Json.AsInt(activation["cost"]);
        PlayerState.Meter meter = p.Stamina.ContainsKey(costType) ? p.Stamina[costType] : null;
        if (meter == null || meter.Current(c.Now) < cost) return Error(400, "SRVERR_NSF", "Not enough " + costType);
        meter.Add(-cost, c.Now);
        string raceId = p.NextId("r");
        p.Races[raceId] = new PlayerState.Race
        {
            Mode = type, StageId = stageId, EventId = Json.AsString(ev["eventId"]), CoinFactor = Json.AsDouble(Json.Get(c.Dict, "coinfactor"), 1),
            ExpFactor = Json.AsDouble(Json.Get(c.Dict, "expfactor"), 1), ItemFactor = Json.AsDouble(Json.Get(c.Dict, "itemfactor"), 1)
        };
        return Ok(new Dictionary<string, object> { { "raceId", raceId }, { "stamina", StaminaOut(p, c.Now) } });
    }

    /// <summary>
    /// A win gives the stage's rewards {coins, exp, drops}: coins and exp times the car's factors,
    /// each drop with its rate times the item factor.
    /// </summary>
    List<object> StageRewards(PlayerState p, Dictionary<string, object> stage, PlayerState.Race race, DateTime now)
    {
        var table = data.Section(stage, "rewards");
        var rewards = new List<object>();
        if (Json.AsInt(Json.Get(table, "coins")) > 0) rewards.Add(new Dictionary<string, object> { { "type", "coins" }, { "qty", Json.AsInt(table["coins"]) } });
        if (Json.AsInt(Json.Get(table, "exp")) > 0) rewards.Add(new Dictionary<string, object> { { "type", "exp" }, { "qty", Json.AsInt(table["exp"]) } });
        rewards.AddRange(Json.AsList(Json.Get(table, "drops")) ?? new List<object>());
        return Grant(p, rewards, now, race.CoinFactor, race.ExpFactor, race.ItemFactor);
    }

    Answer FinishRace(Call c, string type, string eventId, string raceId)
    {
        PlayerState p = c.Player;
        PlayerState.Race race;
        if (raceId == null || !p.Races.TryGetValue(raceId, out race) || race.Mode != type || (eventId != null && race.EventId != eventId))
            return Error(404, "SRVERR_NOTFOUND", "Unknown race " + raceId);
        p.Races.Remove(raceId);
        int stars = Json.AsInt(Json.Get(c.Dict, "rank"));
        var rewards = new List<object>();
        if (stars > 0)
        {
            var stage = type == "story" ? data.StoryStage(race.StageId) : data.EventStage(race.StageId);
            rewards = StageRewards(p, stage, race, c.Now);
            p.Stages[race.StageId] = Math.Max(stars, p.Stages.ContainsKey(race.StageId) ? p.Stages[race.StageId] : 0);
            if (!p.TutorialDone && TutorialStages().All(p.Stages.ContainsKey)) p.TutorialDone = true;
        }
        return Ok(new Dictionary<string, object>
        {
            { "info", Info(p) }, { "stamina", StaminaOut(p, c.Now) }, { "limits", p.Limits }, { "rewards", rewards }
        });
    }

    // ---- Ranked races ----
    // One ranked event per PvpData stage, id "pvp_<stageId>". A ticket (one PVCTicket) gives
    // PvpData setting ticket_round races within ticket_time seconds against the opponents drawn at
    // registration. A win adds the stage's points_win, a loss adds its points_lose (negative).

    IEnumerable<string> PvpStageIds() { return data.Section(data.Stage("PvpData"), "stages").Keys; }

    static string PvpEventId(string stageId) { return "pvp_" + stageId; }

    Dictionary<string, object> PvpStageOf(string eventId)
    {
        return eventId != null && eventId.StartsWith("pvp_", StringComparison.Ordinal) ? data.PvpStage(eventId.Substring(4)) : null;
    }

    Dictionary<string, object> PvpSetting { get { return data.Section(data.Section(data.Stage("PvpData"), "setting"), "DEFAULT"); } }

    PlayerState.Ranking RankingOf(PlayerState p, string eventId)
    {
        PlayerState.Ranking r;
        if (!p.Rankings.TryGetValue(eventId, out r)) p.Rankings[eventId] = r = new PlayerState.Ranking();
        return r;
    }

    bool TicketValid(PlayerState.Ranking r, DateTime now)
    {
        return r != null && r.TicketStart != null && r.RacesLeft > 0
            && DateTime.Parse(r.TicketStart, CultureInfo.InvariantCulture).AddSeconds(Json.AsInt(Json.Get(PvpSetting, "ticket_time"), 3600)) > now;
    }

    Dictionary<string, object> Profile(PlayerState p)
    {
        var d = new Dictionary<string, object>
        {
            { "playerId", p.PlayerId }, { "friendCode", p.FriendCode }, { "name", p.Name }, { "exp", p.Exp }, { "avatarId", p.AvatarId }
        };
        if (p.FbId != null) d["otherIds"] = new List<object> { new Dictionary<string, object> { { "identity", p.FbId } } };
        return d;
    }

    /// <summary>A car as the client builds a race car from it: mount point → the part itself.</summary>
    static Dictionary<string, object> CarOut(PlayerState p, string carId)
    {
        var car = new Dictionary<string, object> { { "carId", carId } };
        Dictionary<string, string> mounts;
        if (carId == null || !p.Cars.TryGetValue(carId, out mounts)) return car;
        foreach (var mount in mounts)
        {
            if (mount.Key == "name") car["name"] = mount.Value;
            else if (p.Parts.ContainsKey(mount.Value)) car[mount.Key] = PartOut(p.Parts[mount.Value]);
        }
        return car;
    }

    Dictionary<string, object> TicketOut(PlayerState p, string eventId)
    {
        PlayerState.Ranking r = RankingOf(p, eventId);
        var opponents = new List<object>();
        foreach (string id in r.Opponents)
        {
            PlayerState o;
            if (!players.TryGetValue(id, out o)) continue;
            PlayerState.Ranking or = RankingOf(o, eventId);
            opponents.Add(new Dictionary<string, object>
            {
                { "info", Profile(o) },
                { "rank", new Dictionary<string, object> { { "rankingPts", or.RankingPts }, { "wins", or.Wins }, { "losses", or.Losses } } },
                { "car", CarOut(o, o.MainCar) }
            });
        }
        return new Dictionary<string, object>
        {
            { "startTime", r.TicketStart }, { "racesLeft", r.RacesLeft }, { "eventId", eventId }, { "playerId", p.PlayerId }, { "opponents", opponents }
        };
    }

    Answer TicketRecord(Call c, string eventId)
    {
        if (!TicketValid(c.Player.Rankings.ContainsKey(eventId) ? c.Player.Rankings[eventId] : null, c.Now))
            return Error(404, "SRVERR_NOTFOUND", "Tournament Record Not Found.");
        return Ok(TicketOut(c.Player, eventId));
    }

    Answer Register(Call c, string eventId)
    {
        PlayerState p = c.Player;
        PlayerState.Ranking r = RankingOf(p, eventId);
        if (TicketValid(r, c.Now)) return Error(400, "SRVERR_TRNREG", "Already registered");
        PlayerState.Meter ticket = p.Stamina.ContainsKey("PVCTicket") ? p.Stamina["PVCTicket"] : null;
        if (ticket == null || ticket.Current(c.Now) < 1) return Error(400, "SRVERR_NSF", "Not enough PVCTicket");
        ticket.Add(-1, c.Now);
        r.TicketStart = c.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        r.RacesLeft = Json.AsInt(Json.Get(PvpSetting, "ticket_round"), 1);
        // Up to two other players with a car, nearest in ranking points first.
        r.Opponents = players.Values.Where(o => o != p && o.MainCar != null && o.Cars.ContainsKey(o.MainCar))
            .OrderBy(o => Math.Abs(RankingOf(o, eventId).RankingPts - r.RankingPts)).ThenBy(o => o.PlayerId)
            .Take(2).Select(o => o.PlayerId).ToList();
        return Ok(TicketOut(p, eventId));
    }

    Answer StartRanked(Call c, string eventId)
    {
        PlayerState p = c.Player;
        PlayerState.Ranking r = RankingOf(p, eventId);
        if (!TicketValid(r, c.Now)) return Error(400, "SRVERR_TRNRACE", "No valid ticket");
        string opponent = c.Arg("opponentId"), enemy = c.Arg("enemyId");
        var npcs = (Json.AsList(Json.Get(PvpStageOf(eventId), "enemy_id")) ?? new List<object>()).Select(Json.AsString).ToList();
        if (opponent != null ? !r.Opponents.Contains(opponent) : (enemy == null || !npcs.Contains(enemy)))
            return Error(400, "SRVERR_INVALID", "Not an opponent of this ticket");
        r.RacesLeft--;
        string raceId = p.NextId("r");
        p.Races[raceId] = new PlayerState.Race { Mode = "ranked", EventId = eventId, StageId = eventId.Substring(4), OpponentId = opponent ?? enemy };
        return Ok(raceId);
    }

    Answer FinishRanked(Call c, string eventId, string raceId)
    {
        PlayerState p = c.Player;
        PlayerState.Race race;
        if (raceId == null || !p.Races.TryGetValue(raceId, out race) || race.Mode != "ranked" || race.EventId != eventId)
            return Error(404, "SRVERR_NOTFOUND", "Unknown race " + raceId);
        p.Races.Remove(raceId);
        var stage = PvpStageOf(eventId);
        PlayerState.Ranking r = RankingOf(p, eventId);
        var rewards = new List<object>();
        if (Json.AsInt(Json.Get(c.Dict, "rank")) > 0)
        {
            r.Wins++;
            r.RankingPts += Json.AsInt(Json.Get(stage, "points_win"));
            rewards = StageRewards(p, stage, race, c.Now);
        }
        else
        {
            r.Losses++;
            r.RankingPts = Math.Max(0, r.RankingPts + Json.AsInt(Json.Get(stage, "points_lose")));
        }
        return Ok(new Dictionary<string, object>
        {
            { "info", Info(p) }, { "stamina", StaminaOut(p, c.Now) }, { "rewards", rewards }, { "ranking", RankRecord(p, eventId) }
        });
    }

    /// <summary>The players who raced the event, by points then wins; rank counts from 0.</summary>
    List<PlayerState> Ranked(string eventId)
    {
        return players.Values.Where(x => x.Rankings.ContainsKey(eventId) && x.Rankings[eventId].Wins + x.Rankings[eventId].Losses > 0)
            .OrderByDescending(x => x.Rankings[eventId].RankingPts).ThenByDescending(x => x.Rankings[eventId].Wins).ThenBy(x => x.PlayerId).ToList();
    }

    Dictionary<string, object> RankRecord(PlayerState p, string eventId)
    {
        var ranked = Ranked(eventId);
        PlayerState.Ranking r = RankingOf(p, eventId);
        return new Dictionary<string, object>
        {
            { "rank", ranked.IndexOf(p) }, { "total", ranked.Count }, { "eventId", eventId }, { "playerId", p.PlayerId },
            { "rankingPts", r.RankingPts }, { "wins", r.Wins }, { "losses", r.Losses }, { "info", Profile(p) }
        };
    }

    /// <summary>GET: the top 100. POST [playerIds]: the records of those of them who raced.</summary>
    List<object> Board(string eventId, List<string> playerIds)
    {
        var ranked = Ranked(eventId);
        var chosen = playerIds == null ? ranked.Take(100) : ranked.Where(x => playerIds.Contains(x.PlayerId));
        return chosen.Select(x => (object)RankRecord(x, eventId)).ToList();
    }

    // ---- Social ----

    PlayerState ByCode(string friendCode)
    {
        return players.Values.FirstOrDefault(x => string.Equals(x.FriendCode, friendCode, StringComparison.OrdinalIgnoreCase));
    }

    Answer FindPlayer(string friendCode)
    {
        PlayerState p = ByCode(friendCode);
        return p == null ? Error(404, "SRVERR_IDNOTFOUND", "Player not found") : Ok(Profile(p));
    }

    int FriendLimit(PlayerState p)
    {
        return p.Limits.ContainsKey("friend") ? p.Limits["friend"] : int.MaxValue;
    }

    Answer SocialRoute(Call c)
    {
        string m = c.Method, p1 = c.Seg(1), p2 = c.Seg(2);
        int n = c.Path.Length;
        PlayerState me = c.Player;
        if (p1 == "friends" && n == 2 && m == "GET")
            return Ok(me.Friends.Where(players.ContainsKey).Select(id => (object)new Dictionary<string, object>
            {
                { "friendId", id }, { "giftTime", me.GiftTimes.ContainsKey(id) ? me.GiftTimes[id] : "2000-01-01 00:00:00" }, { "profile", Profile(players[id]) }
            }).ToList());
        if (p1 == "random" && n == 2 && m == "GET")
            return Ok(players.Values.Where(x => x != me && !me.Friends.Contains(x.PlayerId)).OrderBy(x => Guid.NewGuid()).Take(10)
                .Select(x => (object)Profile(x)).ToList());
        if (p1 == "requests" && n == 2 && m == "GET")
            return Ok(new Dictionary<string, object>
            {
                { "sent", me.Requests.Where(r => r.From == me.PlayerId && players.ContainsKey(r.To)).Select(r => (object)new Dictionary<string, object> { { "requestId", r.RequestId }, { "profile", Profile(players[r.To]) } }).ToList() },
                { "received", me.Requests.Where(r => r.To == me.PlayerId && players.ContainsKey(r.From)).Select(r => (object)new Dictionary<string, object> { { "requestId", r.RequestId }, { "profile", Profile(players[r.From]) } }).ToList() }
            });
        if (p1 == "requests" && n == 2 && m == "POST") return SendRequest(me, c.Arg("friendCode"));
        if (p1 == "requests" && n == 3 && (m == "POST" || m == "DELETE")) return AnswerRequest(me, p2, m == "POST");
        if (p1 == "friends" && n == 3 && m == "POST") return SendGift(me, p2, c.Now);
        if (p1 == "friends" && n == 3 && m == "DELETE")
        {
            if (!me.Friends.Contains(p2)) return Error(404, "SRVERR_NOTFOUND", "Not a friend");
            me.Friends.Remove(p2);
            PlayerState other;
            if (players.TryGetValue(p2, out other)) { other.Friends.Remove(me.PlayerId); other.Save(stateFolder); }
            return Ok(new Dictionary<string, object> { { "friendId", p2 } });
        }
        if (p1 == "limit" && n == 2 && m == "POST") return UpgradeLimit(c, "friend");
        return null;
    }

    Answer SendRequest(PlayerState me, string friendCode)
    {
        PlayerState other = ByCode(friendCode);
        if (other == null) return Error(404, "SRVERR_IDNOTFOUND", "Player not found");
        if (other == me) return Error(400, "SRVERR_INVALID", "That is your own friend code");
        if (me.Friends.Contains(other.PlayerId)) return Error(400, "SRVERR_INVALID", "Already friends");
        if (me.Requests.Any(r => r.From == other.PlayerId || r.To == other.PlayerId)) return Error(400, "SRVERR_INVALID", "Request already sent");
        if (me.Friends.Count >= FriendLimit(me) || other.Friends.Count >= FriendLimit(other)) return Error(400, "SRVERR_FRIENDLIMIT", "Friend list is full");
        var request = new PlayerState.FriendRequest { RequestId = me.PlayerId + "-" + me.NextId("q"), From = me.PlayerId, To = other.PlayerId };
        me.Requests.Add(request);
        other.Requests.Add(request);
        other.Save(stateFolder);
        return Ok(new Dictionary<string, object> { { "requestId", request.RequestId } });
    }

    /// <summary>POST accepts a received request; DELETE rejects it, or withdraws a sent one.</summary>
    Answer AnswerRequest(PlayerState me, string requestId, bool accept)
    {
        PlayerState.FriendRequest request = me.Requests.FirstOrDefault(r => r.RequestId == requestId);
        if (request == null || (accept && request.To != me.PlayerId)) return Error(404, "SRVERR_NOTFOUND", "No such request");
        PlayerState other;
        players.TryGetValue(request.From == me.PlayerId ? request.To : request.From, out other);
        if (accept && other != null)
        {
            if (me.Friends.Count >= FriendLimit(me) || other.Friends.Count >= FriendLimit(other)) return Error(400, "SRVERR_FRIENDLIMIT", "Friend list is full");
            me.Friends.Add(other.PlayerId);
            other.Friends.Add(me.PlayerId);
        }
        me.Requests.RemoveAll(r => r.RequestId == requestId);
        if (other != null) { other.Requests.RemoveAll(r => r.RequestId == requestId); other.Save(stateFolder); }
        return Ok(new Dictionary<string, object> { { "requestId", requestId }, { "friendId", other != null ? other.PlayerId : null } });
    }

    /// <summary>One gift a friend a day: the friend gets BeginningData "friendGift" gift points (1 when not given).</summary>
    Answer SendGift(PlayerState me, string friendId, DateTime now)
    {
        PlayerState other;
        if (!me.Friends.Contains(friendId) || !players.TryGetValue(friendId, out other)) return Error(404, "SRVERR_NOTFOUND", "Not a friend");
        string last;
        if (me.GiftTimes.TryGetValue(friendId, out last) && DateTime.Parse(last, CultureInfo.InvariantCulture).AddDays(1) > now)
            return Error(400, "SRVERR_INVALID", "Not eligible");
        other.GiftPoints += Json.AsInt(Json.Get(Beginning, "friendGift"), 1);
        other.Save(stateFolder);
        me.GiftTimes[friendId] = now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        return Ok(new Dictionary<string, object> { { "friendId", friendId }, { "giftTime", me.GiftTimes[friendId] } });
    }
}
