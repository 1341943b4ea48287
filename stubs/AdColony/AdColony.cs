// Stand-in for the AdColony plugin: after Configure a zone's video is available and, when shown, finishes at once (OnVideoFinished(true)); calls are recorded and what the player would see is logged in AdColonyStandIn.
using System.Collections.Generic;

public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adShown);
    public static VideoFinishedDelegate OnVideoFinished;
    static bool configured;

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        AdColonyStandIn.Calls.Add("Configure " + appId + " " + string.Join(",", zoneIds ?? new string[0]));
        configured = true;
    }
    public static bool IsVideoAvailable(string zoneId) { return configured && AdColonyStandIn.Ready; }
    public static void ShowVideoAd(string zoneId)
    {
        AdColonyStandIn.Calls.Add("ShowVideoAd " + zoneId);
        bool shown = IsVideoAvailable(zoneId) && AdColonyStandIn.Completes;
        UnityEngine.Debug.Log("[AdColony] video " + zoneId + ": " + (shown ? "finished" : "not shown"));
        OnVideoFinished?.Invoke(shown);
    }
    internal static void Reset() { configured = false; }
}

// Test hooks and records of the stand-in (not part of the SDK).
public static class AdColonyStandIn
{
    public static bool Ready = true, Completes = true;
    public static readonly List<string> Calls = new List<string>();
    public static void Reset() { AdColony.Reset(); Ready = true; Completes = true; Calls.Clear(); }
}
