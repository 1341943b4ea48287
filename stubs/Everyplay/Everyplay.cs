// Stand-in for the Everyplay SDK: recording is not supported here (IsSupported is false, no thumbnails); calls are recorded and what the player would see is logged in EveryplayStandIn.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void ReadyForRecordingDelegate(bool enabled);

    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event ReadyForRecordingDelegate ReadyForRecording;

    public static void SetDisableSingleCoreDevices(bool disable) { EveryplayStandIn.Calls.Add("SetDisableSingleCoreDevices " + disable); }
    public static bool IsSupported() { EveryplayStandIn.Calls.Add("IsSupported"); return false; }
    public static void PlayLastRecording() { EveryplayStandIn.Calls.Add("PlayLastRecording"); Debug.Log("[Everyplay] no recording to play"); }

    internal static int ListenerCount
    {
        get { return (RecordingStarted?.GetInvocationList().Length ?? 0) + (RecordingStopped?.GetInvocationList().Length ?? 0) + (ReadyForRecording?.GetInvocationList().Length ?? 0); }
    }
}

public class EveryplayThumbnailPool : MonoBehaviour
{
    public int availableThumbnailCount;
    public Texture2D[] thumbnailTextures = new Texture2D[0];
}

// Records of the stand-in (not part of the SDK).
public static class EveryplayStandIn
{
    public static readonly List<string> Calls = new List<string>();
    public static int Listeners { get { return Everyplay.ListenerCount; } }
    public static void Reset() { Calls.Clear(); }
}
