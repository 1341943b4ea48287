/*
 * Runs the splash scene. On Android it calls a native splash activity in Awake and later caps the
 * screen width at 1280 while keeping the aspect ratio. The logo animator is enabled one second in,
 * and the intro scene loads about two seconds after Start begins.
 */
using UnityEngine;
using System.Collections;

public class UISplash : MonoBehaviour 
{
    public Animator Logo;
	void Awake ()
    {
        // The Java activity exists only on the device.
        if (Application.platform == RuntimePlatform.Android)
            StartSplash("com.lorvoro.gcm.SplashActivity");
        Logo.SetTrigger("open");
        // The logo animator stays disabled until Start enables it one second in.
        Logo.enabled = false;
    }
	
	IEnumerator Start ()
    {
        yield return new WaitForSeconds(0.5f);
        if (Application.platform == RuntimePlatform.Android)
        {
            var width = Screen.width;
            var aspect = (float)Screen.height / Screen.width;
            if (Application.platform == RuntimePlatform.Android)
            {
                // For example, a 1440×2560 screen gives width 1280, aspect 1.778 and a resolution
                // of 1280×2275.
                width = (Screen.width <= 1280) ? Screen.width : 1280;
            }
            Screen.SetResolution(width, (int)(width * aspect), true);
        }
        yield return new WaitForSeconds(0.5f);
        Logo.enabled = true;
        yield return new WaitForSeconds(1f);
        // Loads after 0.5 + 0.5 + 1 = 2 seconds of waits.
        Application.LoadLevel((int)SCENE_INDEX.INTRO);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

    /// <summary>
    /// Gets the current activity from UnityPlayer and calls the static Call method of the named
    /// Java class, passing that activity.
    /// </summary>
    void StartSplash(string package)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass customClass = new AndroidJavaClass(package);
        customClass.CallStatic("Call", activity);
    }
}
