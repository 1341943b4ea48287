// Stand-in for Google Analytics V4 for Unity (GoogleAnalyticsV4): screens logged are recorded in GoogleAnalyticsV4StandIn.
using System.Collections.Generic;

public class GoogleAnalyticsV4
{
    public static readonly GoogleAnalyticsV4 INSTANCE = new GoogleAnalyticsV4();
    public void LogScreen(string title) { GoogleAnalyticsV4StandIn.Screens.Add(title); }
}

// Records of the stand-in (not part of the SDK).
public static class GoogleAnalyticsV4StandIn
{
    public static readonly List<string> Screens = new List<string>();
    public static void Reset() { Screens.Clear(); }
}
