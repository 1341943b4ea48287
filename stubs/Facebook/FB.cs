// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init succeeds, log-in signs in the local user of fbdata.json, Graph calls answer from that file, app requests and posts are recorded in FBStandIn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Everything runs in-process on the JSON from FBStandIn.Data, and each callback runs before
    /// its call returns, while the SDK delivers results later. Log-in shows no dialog, and no
    /// result ever reports Cancelled.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface IGraphResult : IResult { IList<object> ResultList { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult { string RequestID { get; } IEnumerable<string> To { get; } }

    class StandInResult : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public IList<object> ResultList { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        public static StandInResult Ok(JObject body)
        {
            return new StandInResult { RawResult = body.ToString(Formatting.None), ResultDictionary = (Dictionary<string, object>)FBStandIn.ToPlain(body) };
        }
        public static StandInResult Fail(string error)
        {
            return new StandInResult { Error = error, RawResult = new JObject { ["error"] = new JObject { ["message"] = error } }.ToString(Formatting.None) };
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
        public IEnumerable<string> Permissions { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; internal set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            FBStandIn.Calls.Add("Init");
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { FBStandIn.Calls.Add("ActivateApp"); }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn("LogInWithReadPermissions", permissions, callback); }
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { LogIn("LogInWithPublishPermissions", permissions, callback); }

        static void LogIn(string call, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            FBStandIn.Calls.Add(call + " " + string.Join(",", permissions ?? Enumerable.Empty<string>()));
            StandInResult result;
            if (!IsInitialized) result = StandInResult.Fail("FB.Init() has not been called");
            else
            {
                var me = FBStandIn.Data?["me"] as JObject;
                if (me == null) result = StandInResult.Fail("stand-in data file " + FBStandIn.DataFileName + " not found");
                else
                {
                    var granted = new List<string> { "public_profile" };
                    // Permissions already granted are kept, and every one asked for is added; the
                    // SDK lets the player decline some.
                    if (AccessToken.CurrentAccessToken != null) granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                    if (permissions != null) granted.AddRange(permissions);
                    granted = granted.Distinct().ToList();
                    string userId = (string)me["id"];
                    AccessToken.CurrentAccessToken = new AccessToken { UserId = userId, TokenString = "standin-token-" + userId, Permissions = granted };
                    result = StandInResult.Ok(new JObject { ["user_id"] = userId, ["access_token"] = AccessToken.CurrentAccessToken.TokenString, ["granted_permissions"] = new JArray(granted) });
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
            }
            callback?.Invoke(result);
        }

        public static void LogOut()
        {
            FBStandIn.Calls.Add("LogOut");
            AccessToken.CurrentAccessToken = null;
        }

        [OverloadResolutionPriority(1)]
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = FBStandIn.Graph(query, method, formData, false);
            callback?.Invoke(result);
        }

        /// <summary>
        /// The form's fields are not read. The post is recorded with empty Fields and WithForm set,
        /// so only the fact that a form was sent remains.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            var result = FBStandIn.Graph(query, method, null, formData != null);
            callback?.Invoke(result);
        }

        /// <summary>
        /// No dialog appears, and filters, excludeIds and maxRecipients are ignored. The request is
        /// recorded straight away with the given recipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            FBStandIn.Calls.Add("AppRequest");
            StandInResult result;
            if (!IsLoggedIn) result = StandInResult.Fail("Not logged in");
            else
            {
                var record = new FBStandIn.AppRequestRecord
                {
                    RequestId = (900100 + FBStandIn.AppRequests.Count).ToString(),
                    Message = message, To = to == null ? new List<string>() : to.ToList(), Data = data, Title = title,
                };
                FBStandIn.AppRequests.Add(record);
                result = StandInResult.Ok(new JObject { ["request"] = record.RequestId, ["to"] = string.Join(",", record.To) });
                result.RequestID = record.RequestId;
                result.To = record.To;
            }
            callback?.Invoke(result);
        }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class FBStandIn
    {
        public class AppRequestRecord { public string RequestId, Message, Data, Title; public List<string> To; }
        public class PostRecord { public string Path, Id; public Dictionary<string, string> Fields; public bool WithForm; }

        public static readonly List<AppRequestRecord> AppRequests = new List<AppRequestRecord>();
        public static readonly List<PostRecord> Posts = new List<PostRecord>();
        public static readonly List<string> Calls = new List<string>();
        public const string DataFileName = "stubs/Facebook/fbdata.json";
        public static string DataFile;
        static JObject data;

        // The data as the stand-in's Graph sees it now (deleted app requests are gone until Reset).
        public static JObject Data
        {
            get
            {
                if (data != null) return data;
                var file = DataFile ?? FindDataFile();
                string text = file != null ? File.ReadAllText(file) : Embedded();
                if (text == null) return null;
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                    return data = JObject.Load(reader);
            }
        }

        static string FindDataFile()
        {
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var p = Path.Combine(d.FullName, "stubs", "Facebook", "fbdata.json");
                    if (File.Exists(p)) return DataFile = p;
                }
            return null;
        }

        // The copy built into Stubs.dll, for runs from outside the source tree.
        static string Embedded()
        {
            using (var stream = typeof(FBStandIn).Assembly.GetManifestResourceStream("fbdata.json"))
                return stream == null ? null : new StreamReader(stream).ReadToEnd();
        }

        public static void Reset()
        {
            FB.IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
            data = null;
            AppRequests.Clear(); Posts.Clear(); Calls.Clear();
        }

        internal static StandInResult Graph(string query, HttpMethod method, IDictionary<string, string> fields, bool withForm)
        {
            // Anything after '?', such as a fields list, is dropped, so a GET of me returns every
            // field the data file holds.
            string path = (query ?? "").Split('?')[0].Trim('/');
            Calls.Add(method + " /" + path);
            if (!FB.IsInitialized) return StandInResult.Fail("FB.Init() has not been called");
            if (!FB.IsLoggedIn) return StandInResult.Fail("An active access token must be used to query information about the current user.");
            var d = Data;
            if (d == null) return StandInResult.Fail("stand-in data file " + DataFileName + " not found");
            var me = (JObject)d["me"];
            string meId = (string)me["id"];
            if (path == "me/" + meId || path == meId) path = "me";
            if (path.StartsWith(meId + "/")) path = "me" + path.Substring(meId.Length);

            if (method == HttpMethod.GET)
            {
                switch (path)
                {
                    case "me":
                        var user = (JObject)me.DeepClone();
                        var friends = (JArray)d["friends"] ?? new JArray();
                        user["friends"] = new JObject { ["data"] = friends.DeepClone(), ["summary"] = new JObject { ["total_count"] = friends.Count } };
                        return StandInResult.Ok(user);
                    case "me/friends": return List((JArray)d["friends"]);
                    case "me/invitable_friends": return List((JArray)d["invitable_friends"]);
                    case "me/apprequests": return List((JArray)d["apprequests"]);
                }
                // Any other GET path answers only for a photo posted in this run, with a made-up
                // 640x480 link. The Graph API would serve any node.
                var photo = Posts.FirstOrDefault(p => p.Id == path && p.Path == "me/photos");
                if (photo != null)
                    return StandInResult.Ok(new JObject { ["id"] = photo.Id, ["images"] = new JArray(new JObject { ["source"] = "http://fb-photos.example/" + photo.Id + ".png", ["width"] = 640, ["height"] = 480 }) });
                return StandInResult.Fail("Unsupported get request: /" + path);
            }
            if (method == HttpMethod.POST)
            {
                var record = new PostRecord { Path = path, Fields = fields == null ? new Dictionary<string, string>() : new Dictionary<string, string>(fields), WithForm = withForm };
                switch (path)
                {
                    case "me/photos":
                        record.Id = "photo_" + (Posts.Count + 1);
                        Posts.Add(record);
                        return StandInResult.Ok(new JObject { ["id"] = record.Id, ["post_id"] = meId + "_" + record.Id });
                    case "me/feed":
                        record.Id = meId + "_post_" + (Posts.Count + 1);
                        Posts.Add(record);
                        return StandInResult.Ok(new JObject { ["id"] = record.Id });
                    case "me/scores":
                        Posts.Add(record);
                        return StandInResult.Ok(new JObject { ["success"] = true });
                }
                return StandInResult.Fail("Unsupported post request: /" + path);
            }
            // Any method other than GET or POST is treated as a DELETE of an app request by its
            // id.
            var requests = (JArray)d["apprequests"];
            var req = requests?.FirstOrDefault(r => (string)r["id"] == path);
            if (req == null) return StandInResult.Fail("(#803) Some of the aliases you requested do not exist: " + path);
            req.Remove();
            return StandInResult.Ok(new JObject { ["success"] = true });
        }

        static StandInResult List(JArray items)
        {
            var result = StandInResult.Ok(new JObject { ["data"] = items == null ? new JArray() : items.DeepClone() });
            result.ResultList = (List<object>)result.ResultDictionary["data"];
            return result;
        }

        // JSON as the SDK's MiniJSON gives it: Dictionary<string, object>, List<object>, string, long, double, bool.
        internal static object ToPlain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array: return t.Select(ToPlain).ToList();
                case JTokenType.Integer: return (long)t;
                case JTokenType.Float: return (double)t;
                case JTokenType.Boolean: return (bool)t;
                case JTokenType.Null: return null;
                default: return (string)t;
            }
        }
    }
}
