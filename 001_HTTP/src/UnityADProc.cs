/*
 * Drives a gift box tied to a rewarded video ad, with a cooldown kept in
 * PlayerData.lastAdViewTime. Enabling the object starts UpdateTime, which counts down to that
 * time. When the time has passed, it enables the gift, picks a random reward label and marks the
 * box ready if the ad manager does not report Fail. ShowRewardedAd plays the ad only in that ready
 * state. On success it plays the result effect, sets a new five-minute cooldown and restarts the
 * countdown.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnityADProc : MonoBehaviour
{
    public int rewardType;
    public TextMeshProUGUI textLeftTime;
    public GameObject timeGO;
    public GameObject shinyEffect;
    public GameObject effectRoot;
    public Animator giftboxAnim;
    public UIGiftBoxResult resultEffect;

    bool isReady;

    private void OnEnable()
    {
        effectRoot.SetActive(false);
        isReady = false;
        StartCoroutine(UpdateTime());
    }

    private void OnDisable()
    {
        effectRoot.SetActive(false);
        timeGO.SetActive(false);
    }

    public void ShowRewardedAd()
    {
        // Both conditions are needed: the ad must not report Fail now, and UpdateTime must have
        // finished its countdown and set isReady.
        if (AdManager.Instance.UVAIsReady(null) != AdManager.UVAReadyCode.Fail && isReady)
        {
            textLeftTime.text = string.Empty;

            ValuePotionManager.TrackEvent("Ad", "Video", "MainVideo", 0);

            AdManager.Instance.UVAShow((AdManager.UVAResultCode result) =>
            {
                // Results other than Success change nothing, so isReady stays true and the player
                // can try again.
                if (result == AdManager.UVAResultCode.Success)
                {
                    resultEffect.StartAction(UIGiftBoxType.General);
                    isReady = false;
                    // Setting the cooldown before restarting UpdateTime makes the new coroutine
                    // show the box as disabled with a fresh countdown.
                    PlayerData.lastAdViewTime = System.DateTime.Now.AddMinutes(5);
                    this.effectRoot.SetActive(false);

                    StartCoroutine(UpdateTime());
                }
            }, null);
        }
    }

    private void EnableGift()
    {
        this.timeGO.SetActive(false);
        this.shinyEffect.SetActive(true);
        this.giftboxAnim.SetTrigger("enable");
    }

    private void DisableGift()
    {
        this.timeGO.SetActive(true);
        this.shinyEffect.SetActive(false);
        this.giftboxAnim.SetTrigger("disable");
    }

    private IEnumerator UpdateTime()
    {
        // The box stays hidden for three seconds after each start before it appears in either
        // state.
        yield return new WaitForSeconds(3f);
        this.effectRoot.SetActive(true);

        if (System.DateTime.Now <= PlayerData.lastAdViewTime)
        {
            this.DisableGift();
        }

        while (Application.isPlaying)
        {
            if (System.DateTime.Now <= PlayerData.lastAdViewTime)
            {
                System.TimeSpan leftTime = PlayerData.lastAdViewTime - System.DateTime.Now;
                // Only the minutes and seconds parts are shown, which covers the five-minute
                // cooldown; 4 min 7.8 s left displays "04:07".
                textLeftTime.text = string.Format("{0:00}:{1:00}", leftTime.Minutes, leftTime.Seconds);
            }
            else
            {
                this.EnableGift();
                break;
            }
            yield return new WaitForSeconds(0.5f);
        }

        if (AdManager.Instance.UVAIsReady(null) != AdManager.UVAReadyCode.Fail)
        {
            // The integer Range excludes its upper bound, so rewardType is 0, 1 or 2, matching the
            // three labels below.
            this.rewardType = UnityEngine.Random.Range(0, 3);

            if (this.rewardType == 0)
            {
                this.textLeftTime.text = "<sprite name=stone> 1";
            }
            else if (this.rewardType == 1)
            {
                this.textLeftTime.text = "<sprite name=stamp> 1";
            }
            else if (this.rewardType == 2)
            {
                this.textLeftTime.text = "<sprite name=gold> 300";
            }

            // If the ad reports Fail at this point, isReady stays false and the box cannot be used
            // until UpdateTime runs again.
            isReady = true;
        }
    }
}
