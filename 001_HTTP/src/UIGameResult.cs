/*
 * Shows the end-of-stage result dialog. Init resets the panel, finds the finished stage's saved
 * status, opens an interstitial, plays the star animation and builds a reveal sequence that Update
 * then steps by hand each frame. That sequence waits, counts up the clear time, then counts the
 * gold, stone and stamp rewards together, using unscaled time so it runs while the game is paused.
 * The two share handlers check Facebook publish permission, capture a screen rectangle as PNG and
 * grant a one-time Moonstone bonus. close stops the sequence and hides the contents half a second
 * later unless the dialog was reopened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Facebook.Unity;

public class UIGameResult : MonoBehaviour, IDialog
{
    public Image character;
    public Sprite[] missionTypeIcon;

    public RectTransform ShareRankingRtTrans;
    public RectTransform ShareBeatFriendRtTrans;
    public Button ShareRankingBtn;
    public Button ShareBeatFriendBtn;
    public Button BeatFriendAcceptBtn;
    public GameObject ShareFirstAtRankingIcon;
    public GameObject ShareFirstAtBeatFriendIcon;

    public TextMeshProUGUI stageText;
    public TextMeshProUGUI clearTimeText;

    public UIMission[] mission;

    //기록
    public TextMeshProUGUI[] rewardText;

    /// <summary>
    /// Init re-enables these and close disables them; btnRank is shown only after a hidden stage.
    /// </summary>
    public Button btnRetry;
    public Button btnNextStage;
    public Button btnHome;
    public Button btnRank;

    /// <summary>
    /// Init sends it one of the triggers star0 to star3, one step per cleared mission.
    /// </summary>
    public Animator animStars;

    /// <summary>
    /// Hidden in Awake and again after close; only Init shows it.
    /// </summary>
    public GameObject rootContents;

    /// <summary>
    /// Set by Init and cleared by close; the delayed hide in close reads it to skip hiding when the
    /// dialog was reopened in the meantime.
    /// </summary>
    public bool isOpen = false;
    /// <summary>
    /// Init builds the reveal sequence, but it is not started as a Unity coroutine. Update advances
    /// it, so setting this to null stops it at once.
    /// </summary>
    IEnumerator etorResultDirector;

    private void Awake()
    {
        rootContents.SetActive(false);
    }
    //IDialog 인터페이스용
    public void Init()
    {
        isOpen = true;
        rootContents.SetActive(true);

        stageText.text = GameManager.instance.stageText.text;
        // These placeholders stay until the reveal sequence counts them up. They remain as they
        // are if no level status is found.
        clearTimeText.text = "--";

        rewardText[0].text = "0";
        rewardText[1].text = "0";
        rewardText[2].text = "0";

        // Ranking share is visible but locked until the clear-time count finishes; beat-friend
        // share starts hidden.
        ShareRankingBtn.gameObject.SetActive(true);
        ShareRankingBtn.interactable = false;
        ShareBeatFriendBtn.gameObject.SetActive(false);
        ShareBeatFriendBtn.interactable = true;
        BeatFriendAcceptBtn.gameObject.SetActive(false);

        // Each first-share badge shows until that share has succeeded once.
        ShareFirstAtRankingIcon.SetActive(!PlayerData.instance.IsSharedAtRank);
        ShareFirstAtBeatFriendIcon.SetActive(!PlayerData.instance.IsSharedAtBeatFriend);

        int star = 0;
        LevelStatus levelStatus = null;
        StageData stage = null;

        btnNextStage.enabled = true;
        btnRetry.enabled = true;
        btnHome.enabled = true;
        btnRank.gameObject.SetActive(false);
        // A non-negative hidden index means a hidden stage was played. Ad placement names use
        // 1-based numbers, so index 0 becomes End_HiddenStage1.
        if(GameManager.currentDataIdx > -1 )
        {
            ValuePotionManager.OpenInterstitial("End_HiddenStage" + (GameManager.currentDataIdx + 1));

            levelStatus = PlayerData.instance.GetHiddenLevelStatus(GameManager.currentDataIdx);
            stage = GameManager.GetHiddenStageData(GameManager.currentDataIdx + 1);

            btnNextStage.gameObject.SetActive(false);
            btnRetry.gameObject.SetActive(false);
            btnRank.gameObject.SetActive(true);
        }
        else if( PlayerData.instance.openLevelCount > GameManager.currentLevelIdx )
        {
            // Only levels below openLevelCount have a saved status. For example, with 5 open
            // levels, index 4 lands here, while index 5 falls to the branch below, which only
            // shows the ad and builds no reveal sequence.
            levelStatus = PlayerData.instance.GetLevelStatus(GameManager.currentLevelIdx);
            stage = GameManager.GetStageData(GameManager.currentLevelIdx);

            ValuePotionManager.OpenInterstitial("End_Stage" + (GameManager.currentLevelIdx + 1));
        }
        else
        {
            ValuePotionManager.OpenInterstitial("End_Stage" + (GameManager.currentLevelIdx + 1));
        }

        int rewardGold;
        int rewardStone;
        int rewardStamp;
        // Without a status nothing is counted and the star count stays 0.
        if (levelStatus != null)
        {
            rewardGold = GameManager.lastRewardGold;
            rewardStone = GameManager.lastRewardStone;
            rewardStamp = GameManager.lastRewardPost;

            // Each of the three cleared-mission flags adds one star, giving 0 to 3.
            if (levelStatus.lastMissionClear[0])
                star += 1;
            if (levelStatus.lastMissionClear[1])
                star += 1;
            if (levelStatus.lastMissionClear[2])
                star += 1;

            // This only builds the sequence; its first step runs on the next Update.
            etorResultDirector = crtResultDirector(levelStatus.lastTime, rewardGold, rewardStone, rewardStamp);
        }

        animStars.SetTrigger("star" + star);

        if (star > 0)
        {
            // One chime plays per earned star, spaced a third of a second apart; with 2 stars,
            // sound 55 plays at once and 56 at 0.33 s.
            float[] timings = new float[] { 0f, 0.33333333333f, 0.66666666666f };
            string[] soundIds = new string[] { "55", "56", "57" };

            for (int i = 0; i < star; i++)
            {
                // Copies the loop counter so each delayed closure keeps its own index instead of
                // sharing the final value.
                int idx = i;
                LeanTween.delayedCall(timings[idx], () =>
                {
                    SoundManager.Instance.PlaySFX(soundIds[idx], 1);
                }).setIgnoreTimeScale(true);
            }
        }

    }

    public void OnRankBtn()
    {
        if (Social.localUser != null)
        {
            // When already signed in, the leaderboard opens directly. Otherwise sign-in is
            // requested through Google Play Games, the leaderboard opens only on success, and a
            // failure does nothing.
            if (Social.localUser.authenticated)
            {
                Social.ShowLeaderboardUI();
            }
            else
            {
                ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).Authenticate((bool success) =>
                {
                    if (success)
                    {
                        // A successful sign-in also turns on auto login, logs an analytics event
                        // and advances the Google Play login achievement before the board is
                        // shown.
                        PlayerData.isGPGSAutoLogin = true;

                        ValuePotionManager.TrackEvent("Google", "Login", "Login");
                        PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);
                        PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);

                        Social.ShowLeaderboardUI();
                    }
                });
            }
        }

    }

    /// <summary>
    /// Update drives this, so each yield return null is one frame, and all timing uses unscaled
    /// delta time.
    /// </summary>
    IEnumerator crtResultDirector(float clearTime, int gold, int stone, int stamp)
    {
        float wait;
        bool isCountDirect;
        float countTime;

        // Starting at minus the current delta makes the first check land on zero, so the 1.5 s
        // pause is measured from the first step.
        wait = -Time.unscaledDeltaTime;
        while (1.5f > (wait += Time.unscaledDeltaTime))
        {
            yield return null;
        }

        isCountDirect = false;
        countTime = 1f;
        // A clear time of zero or less skips the count, its looping sound and the extra pause, and
        // leaves ranking share locked.
        if (0f < clearTime)
        {
            isCountDirect = true;
            // Counts the label from 0 to the clear time over one second, then writes the exact
            // value and unlocks ranking share.
            LeanTween.value(gameObject, (float value) =>
            {
                clearTimeText.text = string.Format("{0:F2} sec", value);
            }, 0f, clearTime, countTime)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                clearTimeText.text = string.Format("{0:F2} sec", clearTime);

                ShareRankingBtn.interactable = true;
            });
            this.clearTimeText.transform.parent.GetComponent<Animator>().SetTrigger("FlashWhite");
        }

        if (isCountDirect)
        {
            // The looping tick lasts for the same one second as the tween.
            SoundManager.Instance.PlaySFXLoop("58");

            wait = -Time.unscaledDeltaTime;
            while (countTime > (wait += Time.unscaledDeltaTime))
            {
                yield return null;
            }

            SoundManager.Instance.StopSFXLoop();

        }

        if (isCountDirect)
        {
            wait = -Time.unscaledDeltaTime;
            // Extra half-second pause before the rewards start.
            while (0.5f > (wait += Time.unscaledDeltaTime))
            {
                yield return null;
            }
        }
        SoundManager.Instance.StopSFXLoop();

        isCountDirect = false;
        // The three reward counts below start in the same frame and run together over half a
        // second.
        countTime = 0.5f;
        if (0 < gold)
        {
            isCountDirect = true;
            string prevText = string.Empty;
            // Rounds each tween value and plays a tick only when the shown number changes.
            // prevText starts empty, so the first 0 ticks too: gold 3 ticks up to four times (0,
            // 1, 2, 3), or fewer if frames skip values.
            LeanTween.value(gameObject, (float value) =>
            {
                rewardText[0].text = Mathf.RoundToInt(value).ToString();
                if (prevText != rewardText[0].text)
                {
                    prevText = rewardText[0].text;
                    SoundManager.Instance.PlaySFX("58");
                }
            }, 0f, gold, countTime)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                rewardText[0].text = gold.ToString();
            });
            rewardText[0].transform.parent.Find("Image").GetComponent<Animator>().SetTrigger("FlashWhite"); //계산되는 숫자에는 없고 골드에만 하면 이펙트 때문에 어색함

        }

        // Stone and stamp follow the same pattern in rewardText 1 and 2; a zero reward keeps its 0
        // text and animates nothing.
        if (0 < stone)
        {
            isCountDirect = true;
            string prevStone = string.Empty;
            LeanTween.value(gameObject, (float value) =>
            {
                rewardText[1].text = Mathf.RoundToInt(value).ToString();
                if (prevStone != rewardText[1].text)
                {
                    prevStone = rewardText[1].text;
                    SoundManager.Instance.PlaySFX("58");
                }
            }, 0f, stone, countTime)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                rewardText[1].text = stone.ToString();
            });
            rewardText[1].transform.parent.Find("Image").GetComponent<Animator>().SetTrigger("FlashWhite"); //계산되는 숫자에는 없고 골드에만 하면 이펙트 때문에 어색함

        }

        if (0 < stamp)
        {
            isCountDirect = true;
            string prevPost = string.Empty;
            LeanTween.value(gameObject, (float value) =>
            {
                rewardText[2].text = Mathf.RoundToInt(value).ToString();
                if (prevPost != rewardText[2].text)
                {
                    prevPost = rewardText[2].text;
                    SoundManager.Instance.PlaySFX("58");
                }
            }, 0f, stamp, countTime)
            .setIgnoreTimeScale(true)
            .setOnComplete(() =>
            {
                rewardText[2].text = stamp.ToString();
            });
            rewardText[2].transform.parent.Find("Image").GetComponent<Animator>().SetTrigger("FlashWhite"); //계산되는 숫자에는 없고 골드에만 하면 이펙트 때문에 어색함

        }

    }

    public void OnShare()
    {
        SoundManager.Instance.PlaySFX("3");
        // Shares localized text followed by the store page link through the common popup helper.
        UICommonPopup.shareText(Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0052") + " https://play.google.com/store/apps/details?id=com.lansalor.jumpingworld");
    }

    /// <summary>
    /// Resamples source into a new texture of the target size with bilinear lookups. Pixel px maps
    /// to column px % targetWidth and row px / targetWidth, each scaled to 0..1; in a 4 by 4
    /// target, px 6 is column 2, row 1, sampled at (0.5, 0.25).
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        // Reading the new texture's pixels only supplies an array of the right length.
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)targetWidth);
        float incY = (1.0f / (float)targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }
        result.SetPixels(rpixels);
        result.Apply();
        return result;
    }

    IEnumerator etorShareSShot(Rect shotRect, string descText, System.Action<bool> onComplete)
    {
        // Waits until rendering is done for the frame so ReadPixels captures the finished screen.
        yield return new WaitForEndOfFrame();

        // Rounds the rect size to whole pixels, so 299.6 becomes 300.
        int width = (int)(shotRect.width + 0.5f);
        int height = (int)(shotRect.height + 0.5f);

        // RGB24 drops alpha; ReadPixels copies the rect from the active render target to the
        // texture's origin.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(shotRect, 0, 0);
        tex.Apply();

        WWWForm form = new WWWForm();
        // The tick count gives each uploaded file a distinct name.
        form.AddBinaryData("image", tex.EncodeToPNG(), "JumpingWorld_" + System.DateTime.Now.Ticks + ".png");
        // The PNG bytes are already in the form, so the texture can be freed before the upload.
        Destroy(tex);

        FacebookManager.ShareSShotWithContents(form, descText, onComplete);

        yield break;
    }

    public void OnShareRanking()
    {
        // Does nothing unless logged in to Facebook, and also returns when no access token exists.
        if (FB.IsLoggedIn)
        {
            System.Action publishSharePhoto = () =>
            {
                // Locks the button so one press starts only one capture.
                ShareRankingBtn.interactable = false;
                SoundManager.Instance.PlaySFX("3");

                // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right, so
                // corner 2 minus corner 0 gives the size. World units are used as screen pixels,
                // which matches a screen-space overlay canvas.
                var corners = new Vector3[4];
                ShareRankingRtTrans.GetWorldCorners(corners);
                float width = corners[2].x - corners[0].x;
                float height = corners[2].y - corners[0].y;
                Rect shotRect = new Rect(corners[0].x, corners[0].y, width, height);

                StartCoroutine(etorShareSShot(shotRect, Lean.LeanLocalization.GetTranslationText("l0175"), (bool isSuccess) =>
                {
                    // The bonus of 3 Moonstone is granted only on the first successful ranking
                    // share; it is saved at once and the badge is hidden.
                    if (isSuccess && !PlayerData.instance.IsSharedAtRank)
                    {
                        PlayerData.instance.IsSharedAtRank = true;
                        PlayerData.instance.Moonstone += 3;
                        PlayerData.SaveData();

                        ShareFirstAtRankingIcon.SetActive(false);

                        string msg = string.Format(Lean.LeanLocalization.GetTranslationText("l0127"), string.Format("{0} {1}", Lean.LeanLocalization.GetTranslationText("l0039"), 3));
                        UICommonPopup.Open(msg);
                    }
                }));
            };

            var token = Facebook.Unity.AccessToken.CurrentAccessToken;
            if (token == null)
                return;
            bool isPublishAuth = false;
            foreach (var publishAuth in token.Permissions)
            {
                if (publishAuth == "publish_actions")
                {
                    isPublishAuth = true;
                    break;
                }
            }
            // A missing publish_actions permission is requested first. The capture runs only if
            // that request has no error and was not cancelled.
            if (!isPublishAuth)
            {
                var perms = new System.Collections.Generic.List<string>();
                perms.Add("publish_actions");
                FB.LogInWithPublishPermissions(perms, (result) =>
                {
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        publishSharePhoto();
                    }
                });
            }
            else
            {
                publishSharePhoto();
            }

        }
    }

    /// <summary>
    /// Same flow as OnShareRanking, but for the beat-friend panel, with its own description text
    /// and its own one-time bonus flag.
    /// </summary>
    public void OnShareBeatFriend()
    {
        if (FB.IsLoggedIn)
        {
            System.Action publishSharePhoto = () =>
            {
                ShareBeatFriendBtn.interactable = false;
                SoundManager.Instance.PlaySFX("3");

                var corners = new Vector3[4];
                ShareBeatFriendRtTrans.GetWorldCorners(corners);
                float width = corners[2].x - corners[0].x;
                float height = corners[2].y - corners[0].y;
                Rect shotRect = new Rect(corners[0].x, corners[0].y, width, height);

                StartCoroutine(etorShareSShot(shotRect, Lean.LeanLocalization.GetTranslationText("l0176"), (bool isSuccess) =>
                {
                    if (isSuccess && !PlayerData.instance.IsSharedAtBeatFriend)
                    {
                        PlayerData.instance.IsSharedAtBeatFriend = true;
                        PlayerData.instance.Moonstone += 3;
                        PlayerData.SaveData();

                        ShareFirstAtBeatFriendIcon.SetActive(false);

                        string msg = string.Format(Lean.LeanLocalization.GetTranslationText("l0127"), string.Format("{0} {1}", Lean.LeanLocalization.GetTranslationText("l0039"), 3));
                        UICommonPopup.Open(msg);
                    }
                }));
            };

            var token = Facebook.Unity.AccessToken.CurrentAccessToken;
            if (token == null)
                return;
            bool isPublishAuth = false;
            foreach (var publishAuth in token.Permissions)
            {
                if (publishAuth == "publish_actions")
                {
                    isPublishAuth = true;
                    break;
                }
            }
            if (!isPublishAuth)
            {
                var perms = new System.Collections.Generic.List<string>();
                perms.Add("publish_actions");
                FB.LogInWithPublishPermissions(perms, (result) =>
                {
                    if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
                    {
                        publishSharePhoto();
                    }
                });
            }
            else
            {
                publishSharePhoto();
            }

        }
    }

    void Update()
    {
        // MoveNext does all the work, so the body is empty. Once the sequence ends, MoveNext
        // returns false, and any later call also returns false.
        if (etorResultDirector != null && etorResultDirector.MoveNext())
        { }
    }

    void OnDestroy()
    {
        // Stops the count loop sound if the dialog is destroyed mid-count, checking isNull first
        // so a missing sound manager is not touched.
        if (!SoundManager.isNull)
            SoundManager.Instance.StopSFXLoop();
    }

    public void close()
    {
        isOpen = false;
        // Disabling the components leaves the buttons visible but ignoring clicks during the
        // closing delay.
        btnNextStage.enabled = false;
        btnRetry.enabled = false;
        btnHome.enabled = false;

        // Dropping the sequence halts its remaining steps; tweens that have already started still
        // finish.
        etorResultDirector = null;

        SoundManager.Instance.StopSFXLoop();

        // Unscaled time, so the contents still hide when closed while the game is paused.
        LeanTween.delayedCall(0.5f, () =>
        {
            // A reopen within the half second sets isOpen again, so the contents stay shown.
            if (isOpen)
                return;
            
            rootContents.SetActive(false);
        }).setIgnoreTimeScale(true);
    }
}
