// Stand-in for the game's server: what it keeps (saves, scores, purchases, friends) and its answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Score
    {
        public string fuid;
        public int stage;        // 1-based normal stage, 0 for a hidden stage
        public int hiddenstage;  // 1-based hidden stage, 0 for a normal stage
        public double score;     // clear time in seconds; lower is better
        public string etc;       // the character's uid
    }

    public class Store
    {
        public Dictionary<string, string> saves = new Dictionary<string, string>();
        public List<Score> scores = new List<Score>();
        public List<JObject> purchases = new List<JObject>();
        public Dictionary<string, List<string>> friends = new Dictionary<string, List<string>>();

        [JsonIgnore] public string file;

        public static Store Load(string file)
        {
            Store store = file != null && File.Exists(file)
                ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file))
                : new Store();
            store.file = file;
            return store;
        }

        void Save()
        {
            if (file != null)
                File.WriteAllText(file, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        // The whole answer: {"RESCODE":0,"RESDATA":{...}}. The game reads only RESDATA.
        public JObject Answer(string api, JObject req)
        {
            JObject data = new JObject();
            string fuid = Str(req["fuid"]);
            switch (api)
            {
                case "UserFBSave":                       // {fuid, data}: data is the save, base64
                    saves[fuid ?? ""] = Str(req["data"]) ?? "";
                    Save();
                    break;
                case "UserGameinfo":                     // {fuid} -> gamedata ("" when none)
                    string save;
                    data["gamedata"] = saves.TryGetValue(fuid ?? "", out save) ? save : "";
                    break;
                case "UserRankFBAdd":                    // {fuid, stage, hiddenstage, score, etc}
                    var s = new Score
                    {
                        fuid = fuid ?? "",
                        stage = (int)Num(req["stage"]),
                        hiddenstage = (int)Num(req["hiddenstage"]),
                        score = Num(req["score"]),
                        etc = Str(req["etc"]) ?? "",
                    };
                    // One score per stage and id: the latest sent replaces the one kept.
                    scores.RemoveAll(o => o.fuid == s.fuid && o.stage == s.stage && o.hiddenstage == s.hiddenstage);
                    scores.Add(s);
                    Save();
                    break;
                case "UserFriendsFBGetStage":            // {fuids} -> friends: their scores, best first per stage
                    var ids = Ids(req["fuids"]);
                    data["friends"] = new JArray(scores
                        .Where(o => ids.Contains(o.fuid))
                        .OrderBy(o => o.hiddenstage).ThenBy(o => o.stage).ThenBy(o => o.score)
                        .Select(o => new JObject
                        {
                            ["fuid"] = o.fuid, ["stage"] = o.stage, ["hiddenstage"] = o.hiddenstage,
                            ["score"] = o.score, ["etc"] = o.etc,
                        }));
                    break;
                case "UserFriendsFBGetProgress":         // {fuids, fuid} -> friends: {fuid, ss}
                    // ss = highest normal stage with a score (1-based) + 1: the count of stages
                    // open to them, so the game's openLevel (ss - 1) is the stage they are on.
                    // 0 when nothing is kept (no progress).
                    var asked = Ids(req["fuids"]);
                    if (fuid != null && !asked.Contains(fuid)) asked.Add(fuid);
                    data["friends"] = new JArray(asked.Select(id =>
                    {
                        int[] cleared = scores.Where(o => o.fuid == id && o.stage > 0).Select(o => o.stage).ToArray();
                        return new JObject { ["fuid"] = id, ["ss"] = cleared.Length == 0 ? 0 : cleared.Max() + 1 };
                    }));
                    break;
                case "CashProductBuy":                   // a purchase record, kept as sent
                    var record = (JObject)req.DeepClone();
                    record["received"] = DateTime.UtcNow.ToString("o");
                    purchases.Add(record);
                    Save();
                    break;
                case "UserFriendFBAdd":                  // {fuid, fuids} or {fuid, ffuid}: friends of fuid
                    List<string> list;
                    if (!friends.TryGetValue(fuid ?? "", out list)) friends[fuid ?? ""] = list = new List<string>();
                    foreach (string id in Ids(req["fuids"]).Concat(Ids(req["ffuid"])))
                        if (!list.Contains(id)) list.Add(id);
                    Save();
                    break;
                default:                                 // any other API: a plain success
                    break;
            }
            return new JObject { ["RESCODE"] = 0, ["RESDATA"] = data };
        }

        static string Str(JToken t)
        {
            return t == null || t.Type == JTokenType.Null ? null : t.ToString();
        }

        static double Num(JToken t)
        {
            if (t == null) return 0;
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float) return t.Value<double>();
            double d;
            return double.TryParse(t.ToString(), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        // An array of ids, or one id (also a comma-separated list).
        static List<string> Ids(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return new List<string>();
            if (t is JArray a) return a.Select(x => x.ToString()).ToList();
            return t.ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
        }
    }
}
