/*
 * Connects the game to Everyplay recording: Awake disables single-core devices, caches whether
 * recording is supported, and subscribes to start, stop and readiness events. The readiness
 * handler stores the latest state in a static flag that other code can read without a reference to
 * this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class EveryPlayManager : MonoBehaviour  {

    public static bool isSupported;

    public static bool ReadyForRecording;

    #region Implementation
    private void Awake() { 
       
        Everyplay.SetDisableSingleCoreDevices(true);
        
        // Check support by simple static method call
        isSupported = Everyplay.IsSupported();		
        // Register recording event callbacks
        Everyplay.RecordingStarted += RecordingStartedDelegate;
        Everyplay.RecordingStopped += RecordingStoppedDelegate;

        Everyplay.ReadyForRecording += OnReadyForRecording;
    }

    /// <summary>
    /// Each event overwrites the flag, so it always holds the most recent readiness state.
    /// </summary>
    public void OnReadyForRecording(bool enabled)
    {
        if (enabled) {
            ReadyForRecording = true;
        } else {
            ReadyForRecording = false;
        }
    }

    private void OnDestroy() {
        // Unregister recording event callbacks
        Everyplay.RecordingStarted -= RecordingStartedDelegate;
		Everyplay.RecordingStopped -= RecordingStoppedDelegate;
    }
    public void RecordingStartedDelegate() {
        
    }
    public void RecordingStoppedDelegate() {
       

    }
    #endregion
}
