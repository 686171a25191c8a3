// Stand-in for the game's server: the state of one player, kept as one JSON file per player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace GameServerStandIn
{
    public class PlayerState
    {
        public string PlayerId;
        public string Secret;
        public string FriendCode;
        public string Name;
        public string AvatarId;
        public string FbId;
        public int Coins;
        public int Gems;
        public int GiftPoints;
        public int Exp;
        public bool TutorialDone;
        /// <summary>Stamina, EventKey and PVCTicket, each regaining one unit per interval.</summary>
        public Dictionary<string, Meter> Stamina = new Dictionary<string, Meter>();
        /// <summary>Inventory size per part type, plus "cars" (car slots) and "friend".</summary>
        public Dictionary<string, int> Limits = new Dictionary<string, int>();
        public Dictionary<string, Part> Parts = new Dictionary<string, Part>();
        /// <summary>carId → {name, mount point → itemId}.</summary>
        public Dictionary<string, Dictionary<string, string>> Cars = new Dictionary<string, Dictionary<string, string>>();
        public string MainCar;
        public Dictionary<string, int> Materials = new Dictionary<string, int>();
        public Dictionary<string, int> Fragments = new Dictionary<string, int>();
        /// <summary>Best stars per cleared stage.</summary>
        public Dictionary<string, int> Stages = new Dictionary<string, int>();
        public List<Mail> Mails = new List<Mail>();
        public int BonusDays;
        public string BonusDate;
        public Dictionary<string, Race> Races = new Dictionary<string, Race>();
        public Dictionary<string, Ranking> Rankings = new Dictionary<string, Ranking>();
        public List<string> Friends = new List<string>();
        /// <summary>friend playerId → when this player last sent that friend a gift.</summary>
        public Dictionary<string, string> GiftTimes = new Dictionary<string, string>();
        public List<FriendRequest> Requests = new List<FriendRequest>();
        public int Counter;

        public string NextId(string prefix)
        {
            Counter++;
            return prefix + Counter.ToString(CultureInfo.InvariantCulture);
        }

        public class Meter
        {
            public double Qty;
            public double Max;
            public int Interval;
            public DateTime LastUpdate;
            public int Refills;
            public string RefillDate;

            public int Current(DateTime now)
            {
                if (Qty >= Max || Interval <= 0) return (int)Math.Floor(Qty);
                return (int)Math.Floor(Math.Min(Max, Qty + (now - LastUpdate).TotalSeconds / Interval));
            }

            /// <summary>Settles the regained units, then adds delta (negative to spend).</summary>
            public void Add(int delta, DateTime now)
            {
                double regained = Qty;
                if (Qty < Max && Interval > 0) regained = Math.Min(Max, Qty + (now - LastUpdate).TotalSeconds / Interval);
                // Whole units are kept; the partial unit's progress stays in LastUpdate.
                double whole = Math.Floor(regained);
                LastUpdate = regained >= Max || Interval <= 0 ? now : now.AddSeconds(-(regained - whole) * Interval);
                Qty = Math.Max(0, whole + delta);
            }
        }

        public class Part
        {
            public string ItemId;
            public string PartId;
            public string PartType;
            public int Exp;
            public List<Dictionary<string, object>> Slot = new List<Dictionary<string, object>>();
            public string CarId;
            public int Color;
            public string Sticker;
        }

        public class Mail
        {
            public string MsgId;
            public string MsgType;
            public int Flags;
            public string Expires;
            public Dictionary<string, object> Payload;
        }

        public class Race
        {
            public string Mode;
            public string StageId;
            public string EventId;
            public string OpponentId;
            public double CoinFactor = 1;
            public double ExpFactor = 1;
            public double ItemFactor = 1;
        }

        public class Ranking
        {
            public int RankingPts;
            public int Wins;
            public int Losses;
            public string TicketStart;
            public int RacesLeft;
            public List<string> Opponents = new List<string>();
        }

        public class FriendRequest
        {
            public string RequestId;
            public string From;
            public string To;
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public void Save(string folder)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, PlayerId + ".json");
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(this, options));
            File.Move(path + ".tmp", path, true);
        }

        public static List<PlayerState> LoadAll(string folder)
        {
            var result = new List<PlayerState>();
            if (!Directory.Exists(folder)) return result;
            foreach (string file in Directory.GetFiles(folder, "*.json"))
            {
                PlayerState p = JsonSerializer.Deserialize<PlayerState>(File.ReadAllText(file), options);
                if (p != null && p.PlayerId != null) result.Add(p);
            }
            return result;
        }
    }
}
