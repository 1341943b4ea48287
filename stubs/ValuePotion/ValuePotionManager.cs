// Stand-in for the ValuePotion plugin (ValuePotionManager): tracked events, interstitial placements opened and the push setting are recorded in ValuePotionStandIn and interstitials logged; nothing is shown.
using System.Collections.Generic;

public static class ValuePotionManager
{
    public static void TrackEvent(string category, string action, string label = null, double value = 0)
    {
        ValuePotionStandIn.Events.Add(category + "/" + action + "/" + label + "/" + value);
    }
    public static void OpenInterstitial(string placement) { ValuePotionStandIn.Interstitials.Add(placement); UnityEngine.Debug.Log("[ValuePotion] interstitial " + placement); }
    public static void SetPushEnable(bool enable) { ValuePotionStandIn.PushEnabled = enable; }
}

// Records of the stand-in (not part of the SDK).
public static class ValuePotionStandIn
{
    public static readonly List<string> Events = new List<string>();
    public static readonly List<string> Interstitials = new List<string>();
    public static bool? PushEnabled;
    public static void Reset() { Events.Clear(); Interstitials.Clear(); PushEnabled = null; }
}
