// Stand-in for the InMobi Android plugin: after init an interstitial loads at once (onInterstitialLoadedEvent) and, when shown, is dismissed at once (onDismissInterstitialScreenEvent); calls are recorded and what the player would see is logged in InMobiStandIn.
using System;
using System.Collections.Generic;

public class InMobiAndroidManager
{
    public static event Action onInterstitialLoadedEvent;
    public static event Action<string> onInterstitialFailedEvent;
    public static event Action onDismissInterstitialScreenEvent;
    public static event Action onDismissBannerScreenEvent;

    static InMobiAndroidManager instance;
    public static InMobiAndroidManager Instance { get { return instance ?? (instance = new InMobiAndroidManager()); } }
    public void Init() { InMobiStandIn.Calls.Add("InMobiAndroidManager.Init"); }

    internal static void InterstitialLoaded() { onInterstitialLoadedEvent?.Invoke(); }
    internal static void InterstitialFailed(string error) { onInterstitialFailedEvent?.Invoke(error); }
    internal static void InterstitialDismissed() { onDismissInterstitialScreenEvent?.Invoke(); }
}

public static class InMobiAndroid
{
    static bool initialized;
    static readonly HashSet<string> loaded = new HashSet<string>();

    public static void init(string accountId, Dictionary<string, string> consent)
    {
        InMobiStandIn.Calls.Add("init " + accountId);
        initialized = true;
    }
    public static void loadInterstitial(long placementId, string placementName, Dictionary<string, string> extras, string keywords)
    {
        InMobiStandIn.Calls.Add("loadInterstitial " + placementName);
        if (initialized && InMobiStandIn.Ready) { loaded.Add(placementName); InMobiAndroidManager.InterstitialLoaded(); }
        else InMobiAndroidManager.InterstitialFailed("NO_FILL");
    }
    public static bool getInterstitialState(string placementName) { return loaded.Contains(placementName); }
    public static void showInterstitial(string placementName)
    {
        InMobiStandIn.Calls.Add("showInterstitial " + placementName);
        if (!loaded.Remove(placementName)) return;
        UnityEngine.Debug.Log("[InMobi] interstitial shown and dismissed");
        InMobiAndroidManager.InterstitialDismissed();
    }
    internal static void Reset() { initialized = false; loaded.Clear(); }
}

// Test hooks and records of the stand-in (not part of the SDK).
public static class InMobiStandIn
{
    public static bool Ready = true;
    public static readonly List<string> Calls = new List<string>();
    public static void Reset() { InMobiAndroid.Reset(); Ready = true; Calls.Clear(); }
}
