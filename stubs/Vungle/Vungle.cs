// Stand-in for the Vungle plugin: after init an ad is available and, when played, finishes at once (onAdFinishedEvent with a completed view); calls are recorded and what the player would see is logged in VungleStandIn.
using System;
using System.Collections.Generic;

public enum VungleAdOrientation { AutoRotate, Portrait, Landscape }

public class AdFinishedEventArgs : EventArgs
{
    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
    public double TimeWatched { get; set; }
    public double TotalDuration { get; set; }
}

public static class Vungle
{
    static bool initialized;
    public static event Action<string> onLogEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void setLogEnable(bool enable) { VungleStandIn.Calls.Add("setLogEnable " + enable); }
    public static void init(string androidAppId, string iosAppId, string winAppId = "")
    {
        VungleStandIn.Calls.Add("init " + androidAppId);
        initialized = true;
        onLogEvent?.Invoke("Vungle stand-in initialized");
    }
    public static bool isAdvertAvailable() { return initialized && VungleStandIn.Ready; }
    public static void playAdWithOptions(Dictionary<string, object> options)
    {
        VungleStandIn.Calls.Add("playAdWithOptions");
        bool completed = isAdvertAvailable() && VungleStandIn.Completes;
        UnityEngine.Debug.Log("[Vungle] video: " + (completed ? "completed" : "not completed"));
        onAdFinishedEvent?.Invoke(new AdFinishedEventArgs { IsCompletedView = completed, TimeWatched = completed ? 15 : 0, TotalDuration = 15 });
    }
    internal static void Reset() { initialized = false; }
}

public static class VungleAndroid
{
    public static void setAdOrientation(VungleAdOrientation orientation) { VungleStandIn.Calls.Add("setAdOrientation " + orientation); }
}

// Test hooks and records of the stand-in (not part of the SDK).
public static class VungleStandIn
{
    public static bool Ready = true, Completes = true;
    public static readonly List<string> Calls = new List<string>();
    public static void Reset() { Vungle.Reset(); Ready = true; Completes = true; Calls.Clear(); }
}
