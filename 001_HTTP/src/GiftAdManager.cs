/*
 * Plays a rewarded video through AdManager under the placement "revive1Chance" and, when it
 * finishes, grants a heart through GameManager. The game is paused by setting Time.timeScale to 0
 * before the ad, and the saved scale is put back only for a result other than Finished. The
 * freeHeart object is hidden on wake, shown by ShoudShowAD when an ad may be available, and hidden
 * again when an ad result arrives or CloseAD is called. isProgress is true from the request until
 * the callback runs, and isComplete turns true only after a finished view.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class GiftAdManager : MonoBehaviour
{
    public GameObject freeHeart;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
    /// is destroyed.
    /// </summary>
    public static GiftAdManager instance;
    public bool isProgress = false;
    public bool isComplete;

    void Awake()
    {
        instance = this;
        freeHeart.SetActive(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void ShoudShowAD()
    {
        // Any ready code other than Fail counts as showable; nothing here hides the button again.
        if (AdManager.Instance.UVAIsReady("revive1Chance") != AdManager.UVAReadyCode.Fail)
        {
            freeHeart.SetActive(true);
        }
    }


    public void ShowAD ( )
    {
        if (GameManager.instance.isGameStarted)
        {
            // Saved before pausing so the callback can restore it; reading it after zeroing would
            // always give 0.
            float currenttimeScale = Time.timeScale;
            Time.timeScale = 0;

            isComplete = false;
            isProgress = true;
            
            Time.timeScale = 0;
            AdManager.Instance.UVAShow((result) =>
            {
                freeHeart.SetActive(false);
                isProgress = false;
                switch (result)
                {
                    case AdManager.UVAResultCode.Finished:
                        GameManager.instance.BuyFreeHeart();
                        GameManager.instance.AdHeartComplete();
                        isComplete = true;
                        break;
                    // Default shares this branch, so any unlisted result also restores the saved
                    // time scale.
                    default:
                    case AdManager.UVAResultCode.Skipped:
                    case AdManager.UVAResultCode.Failed:
                        Time.timeScale = currenttimeScale;
                        break;
                }
            }, "revive1Chance");
        }
    }

    /// <summary>
    /// Same flow as ShowAD, but without the isGameStarted check.
    /// </summary>
    public void ShowADGameOver()
    {
        isComplete = false;
        isProgress = true;
        float currenttimeScale = Time.timeScale;
        Time.timeScale = 0;
        AdManager.Instance.UVAShow((result) =>
        {
            freeHeart.SetActive(false);
            isProgress = false;
            switch (result)
            {
                case AdManager.UVAResultCode.Finished:
                    GameManager.instance.BuyFreeHeart();
                    GameManager.instance.AdHeartComplete();
                    isComplete = true;
                    break;
                default:
                case AdManager.UVAResultCode.Skipped:
                case AdManager.UVAResultCode.Failed:
                    Time.timeScale = currenttimeScale;
                    break;
            }
        }, "revive1Chance");
    }


    public void CloseAD()
    {
        freeHeart.SetActive(false);        
    }

    void HandleShowResult(ShowResult result)
    {
        freeHeart.SetActive(false);
        isProgress = false;
        switch (result)
        {
            //Rewarded
            case ShowResult.Finished:
                GameManager.instance.BuyFreeHeart();
                GameManager.instance.AdHeartComplete();
                isComplete = true;
                break;
            //Fail
            case ShowResult.Failed:
            case ShowResult.Skipped:
                break;
        }
        PlayerData.lastAdViewTime = UnbiasedTime.Instance.Now().AddMinutes(1);
    }
}
