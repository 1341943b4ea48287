// Stand-in for Unity Ads (UnityEngine.Advertisements): after Initialize an ad is ready and, when shown, finishes at once (resultCallback gets Finished); calls are recorded and what the player would see is logged in AdvertisementStandIn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }
        public static void Initialize(string gameId, bool testMode = false)
        {
            AdvertisementStandIn.Calls.Add("Initialize " + gameId);
            isInitialized = true;
        }
        public static bool IsReady(string placementId = null) { return isInitialized && AdvertisementStandIn.Ready; }
        public static void Show(string placementId = null, ShowOptions options = null)
        {
            AdvertisementStandIn.Calls.Add("Show " + placementId);
            var result = IsReady(placementId) ? AdvertisementStandIn.Result : ShowResult.Failed;
            Debug.Log("[Unity Ads] video " + placementId + ": " + result);
            options?.resultCallback?.Invoke(result);
        }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class AdvertisementStandIn
    {
        public static bool Ready = true;
        public static ShowResult Result = ShowResult.Finished;
        public static readonly List<string> Calls = new List<string>();
        public static void Reset() { Advertisement.isInitialized = false; Ready = true; Result = ShowResult.Finished; Calls.Clear(); }
    }
}
