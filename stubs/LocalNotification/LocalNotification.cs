// Stand-in for the Android local notification plugin (LocalNotification): scheduled and cancelled notifications are recorded in LocalNotificationStandIn and logged.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color bgColor)
    {
        LocalNotificationStandIn.Scheduled[id] = new LocalNotificationStandIn.Notification { Id = id, Delay = delay, Timeout = timeout, Title = title, Message = message };
        LocalNotificationStandIn.Calls.Add("SendRepeatingNotification " + id + " " + delay + " " + timeout);
        Debug.Log("[LocalNotification] " + id + " in " + delay + " s, every " + timeout + " s: " + message);
    }
    public static void CancelNotification(int id)
    {
        LocalNotificationStandIn.Scheduled.Remove(id);
        LocalNotificationStandIn.Calls.Add("CancelNotification " + id);
        Debug.Log("[LocalNotification] " + id + " cancelled");
    }
}

// Records of the stand-in (not part of the SDK).
public static class LocalNotificationStandIn
{
    public class Notification { public int Id; public long Delay, Timeout; public string Title, Message; }
    public static readonly Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();
    public static readonly List<string> Calls = new List<string>();
    public static void Reset() { Scheduled.Clear(); Calls.Clear(); }
}
