/*
 * Shows the result panel after a multiplayer race, ranks players by finish time, grants rank
 * points and gold, and offers leaderboard and social sharing. Init must follow Awake, which only
 * loads the reward table and wires the Home and Rank buttons when UIMultiplay.currentMapID is
 * above -1. Init refreshes the Facebook buttons and calls UpdateFinishTime, which sets myRank,
 * myTime and playerTotal. It then uses these to look up rewards, add them to the saved data and
 * the static running total, and report that total. The counting animation is an enumerator that
 * Update steps once per frame, so close stops it by clearing the field. OnShareRanking captures
 * the ranking panel from the screen and uploads it, granting a one-time bonus on the first
 * success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Lean;
using TMPro;
using Facebook.Unity;

public class UIGameMPResult : MonoBehaviour, IDialog
{
    public Button btnHome = null;
    public Button btnRank = null;
    public Button btnNextReady = null;

    public GameObject shareBtn = null;
    public Button facebookBtn = null;
    public TextMeshProUGUI facebookBtnText = null;

    /// <summary>
    /// OnShareRanking reads this rect's world corners to decide which part of the screen is
    /// captured.
    /// </summary>
    public RectTransform ShareRankingRtTrans = null;
    public Button ShareRankingBtn = null;
    /// <summary>
    /// Shown while PlayerData.instance.IsSharedAtRank is false, and hidden once the first
    /// successful share claims the bonus.
    /// </summary>
    public GameObject ShareFirstAtRankingIcon = null;



    public TextMeshProUGUI txtRank = null;
    public TextMeshProUGUI txtScore = null;
    public TextMeshProUGUI txtTotal = null;

    public TextMeshProUGUI txtRewardGold = null;
    public TextMeshProUGUI txtClearTime = null;

    /// <summary>
    /// UpdateFinishTime indexes slots 0 to 7, so the array needs at least eight cells.
    /// </summary>
    public UIRankMPCellView[] cellRankList = null;




    /// <summary>
    /// Copy of mpplayer._finishTimes keyed by participant id; a negative value or 999999 marks a
    /// player who did not finish.
    /// </summary>
    public Dictionary<string, float> finishTimes;

    public GameObject rootContents;



    /// <summary>
    /// Set by Init and cleared by close; the delayed hide in close checks it, so reopening within
    /// 0.5 s keeps the contents visible.
    /// </summary>
    bool isOpen = false;
    /// <summary>
    /// GetRewardGold and GetRewardPoint read this table, and Awake only loads it when
    /// UIMultiplay.currentMapID is above -1.
    /// </summary>
    multi_reward_table rewardTable;



    void Awake()
    {
        // Contents stay hidden until Init shows them.
        rootContents.SetActive(false);

        if (UIMultiplay.currentMapID > -1)
        {
            rewardTable = Resources.Load<multi_reward_table>("table multi_reward_table");

            btnHome.onClick.AddListener(() =>
            {
                GameManager.instance.GotoMainMenu();
            });

            btnRank.onClick.AddListener(() =>
            {
                Social.ShowLeaderboardUI();
            });
        }
    }

    /// <summary>
    /// Row playerCount-2 is used, so row 0 is the two-player match; for example, 4 players at rank
    /// 2 read dataArray[2].Gold_02. Rank 999 (not finished) reads Gold_r from row 0 whatever the
    /// count, and any other rank, including 0, gives 0.
    /// </summary>
    int GetRewardGold(int playerCount, int rank)
    {
        if (rank == 1)
            return rewardTable.dataArray[playerCount - 2].Gold_01;
        else if (rank == 2)
            return rewardTable.dataArray[playerCount - 2].Gold_02;
        else if (rank == 3)
            return rewardTable.dataArray[playerCount - 2].Gold_03;
        else if (rank == 4)
            return rewardTable.dataArray[playerCount - 2].Gold_04;
        else if (rank == 5)
            return rewardTable.dataArray[playerCount - 2].Gold_05;
        else if (rank == 6)
            return rewardTable.dataArray[playerCount - 2].Gold_06;
        else if (rank == 7)
            return rewardTable.dataArray[playerCount - 2].Gold_07;
        else if (rank == 8)
            return rewardTable.dataArray[playerCount - 2].Gold_08;
        else if (rank == 999)
            return rewardTable.dataArray[0].Gold_r;

        return 0;
    }
    /// <summary>
    /// Same row layout as GetRewardGold: row playerCount-2, column by rank, row 0 for rank 999.
    /// </summary>
    int GetRewardPoint(int playerCount, int rank)
    {
        if (rank == 1)
            return rewardTable.dataArray[playerCount - 2].Rank_01;
        else if (rank == 2)
            return rewardTable.dataArray[playerCount - 2].Rank_02;
        else if (rank == 3)
            return rewardTable.dataArray[playerCount - 2].Rank_03;
        else if (rank == 4)
            return rewardTable.dataArray[playerCount - 2].Rank_04;
        else if (rank == 5)
            return rewardTable.dataArray[playerCount - 2].Rank_05;
        else if (rank == 6)
            return rewardTable.dataArray[playerCount - 2].Rank_06;
        else if (rank == 7)
            return rewardTable.dataArray[playerCount - 2].Rank_07;
        else if (rank == 8)
            return rewardTable.dataArray[playerCount - 2].Rank_08;
        else if (rank == 999)
            return rewardTable.dataArray[0].Rank_r;

        return 0;
    }

    void Start()
    {

    }

    /// <summary>
    /// Also sets myRank, myTime and playerTotal, which Init reads right after, so this must run
    /// before the reward lookups.
    /// </summary>
    public void UpdateFinishTime()
    {
        finishTimes = new Dictionary<string, float>(mpplayer._finishTimes);
        var rankList = new List<KeyValuePair<string, float>>(finishTimes);
        // Finished times sort ascending and unfinished ones go last; for example, {A:12.3, B:-1,
        // C:9.8} sorts to C, A, B.
        rankList.Sort(delegate (KeyValuePair<string, float> firstPair, KeyValuePair<string, float> nextPair)
        {
            // Two unfinished entries are equal.
            if ((firstPair.Value < 0 || firstPair.Value == 999999f) && (nextPair.Value < 0 || nextPair.Value == 999999f))
                return 0;

            // Reached only when at most one side is unfinished, so an unfinished first entry sorts
            // after the other.
            if (firstPair.Value < 0)
                return 1;

            if (firstPair.Value == 999999f)
                return 1;

            if (nextPair.Value < 0)
                return -1;

            if (nextPair.Value == 999999f)
                return -1;

            return firstPair.Value.CompareTo(nextPair.Value);
        });

        var list = mpplayer.mpPlayerList;
        var myParticipantId = mpplayer.instance._myParticipantId;

        // If the local player is not among the first eight entries found in the list, myRank stays
        // 0 and both reward lookups return 0.
        myRank = 0;
        myTime = 0;

        // Counts the player list, not the finish-time entries, and selects the reward-table row.
        playerTotal = list.Count;

        for (int i = 0; i < 8; i++)
        {
            if (rankList.Count >= i + 1)
            {
                // An entry whose id is missing from the player list leaves its cell untouched.
                var p = list.Find(_p => _p.ParticipantId == rankList[i].Key);
                if (p != null)
                {
                    if (myParticipantId == p.ParticipantId)
                    {
                        myTime = rankList[i].Value;

                        // Rank 999 selects the Gold_r and Rank_r values in the reward table.
                        if (myTime < 0 || myTime == 999999f)
                            myRank = 999;
                        else
                        {
                            myRank = i + 1;
                        }
                    }

                    cellRankList[i].gameObject.SetActive(true);
                    // The cell gets position i+1 even for players who did not finish.
                    cellRankList[i].SetData(p, rankList[i].Value, i + 1, (myParticipantId == p.ParticipantId));
                }
            }
            else
                cellRankList[i].gameObject.SetActive(false);

        }

    }

    /// <summary>
    /// Waits 1.5 s of unscaled time, then counts the clear time up over 1 s with a looping sound.
    /// After a 0.5 s pause, score, total and gold count up together over 0.5 s.
    /// </summary>
    IEnumerator crtResultDirector(float clearTime, int gold, int score, long total)
    {
        // Starting at minus one frame's delta makes the first step add up to zero, so the wait
        // counts from the following frames; unscaled time keeps it running when timeScale is 0.
        float delay = -Time.unscaledDeltaTime;
        while (1.5f > (delay += Time.unscaledDeltaTime)) yield return 0;


        bool isPlaySFX = false;
        float playTime = 1f;
        // Init passes -1 for an unfinished player, which skips the clear-time count and enables
        // sharing at once.
        if (0 < clearTime)
        {
            isPlaySFX = true;
            LeanTween.value(gameObject, value =>
            {
                txtClearTime.text = string.Format("{0:F2} sec", value);
            }, 0, clearTime, playTime).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                txtClearTime.text = string.Format("{0:F2} sec", clearTime);
                // Sharing stays disabled until the final clear time is written.
                ShareRankingBtn.interactable = true;
            });

            txtClearTime.transform.parent.GetComponent<Animator>().SetTrigger("FlashWhite");
        }
        else
        {
            ShareRankingBtn.interactable = true;
        }


        if (isPlaySFX)
        {
            SoundManager.Instance.PlaySFXLoop("58", 1f);
            delay = -Time.unscaledDeltaTime;
            while (playTime > (delay += Time.unscaledDeltaTime)) yield return 0;
            SoundManager.Instance.StopSFXLoop();
        };



        if (isPlaySFX)
        {
            delay = -Time.unscaledDeltaTime;
            while (0.5f > (delay += Time.unscaledDeltaTime)) yield return 0;
        }

        SoundManager.Instance.StopSFXLoop();
        isPlaySFX = false;
        playTime = 0.5f;

        if (0 < score)
        {
            isPlaySFX = true;
            string checkText = string.Empty;
            // Plays a click only when the rounded number shown changes; counting 0 to 3 gives at
            // most four clicks, since the first "0" differs from the empty start.
            LeanTween.value(gameObject, value =>
            {
                txtScore.text = Mathf.RoundToInt(value).ToString();
                if (checkText != txtScore.text)
                {
                    checkText = txtScore.text;
                    SoundManager.Instance.PlaySFX("58", 1f);
                }
            }, 0, score, playTime).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                txtScore.text = score.ToString();
            });
        }
        // The tween works in float; the completion callback writes the exact long value.
        if (0 < total)
        {
            isPlaySFX = true;
            string checkText = string.Empty;
            LeanTween.value(gameObject, value =>
            {
                txtTotal.text = Mathf.RoundToInt(value).ToString();
                if (checkText != txtTotal.text)
                {
                    checkText = txtTotal.text;
                    SoundManager.Instance.PlaySFX("58", 1f);
                }
            }, 0, total, playTime).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                txtTotal.text = total.ToString();
            });
        }
        if (0 < gold)
        {
            isPlaySFX = true;
            string checkText = string.Empty;
            LeanTween.value(gameObject, value =>
            {
                txtRewardGold.text = Mathf.RoundToInt(value).ToString();
                if (checkText != txtRewardGold.text)
                {
                    checkText = txtRewardGold.text;
                    SoundManager.Instance.PlaySFX("58", 1f);
                }
            }, 0, gold, playTime).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                txtRewardGold.text = gold.ToString();
            });

            txtRewardGold.transform.parent.Find("Image").GetComponent<Animator>().SetTrigger("FlashWhite");
        }
    }

    /// <summary>
    /// Stepped by Update instead of StartCoroutine, so only plain yields work here and setting it
    /// to null stops the sequence.
    /// </summary>
    IEnumerator etorResultDirector;

    void Update()
    {
        // The MoveNext result is discarded; after the sequence ends, each frame calls MoveNext
        // again with no effect.
        if (null != etorResultDirector && etorResultDirector.MoveNext()) ;
    }

    int myRank;
    float myTime;

    int playerTotal;

    /// <summary>
    /// Disables sharing until the clear-time count ends, then sets up Facebook, ranks, rewards,
    /// saves and reports in that order.
    /// </summary>
    public void Init()
    {
        ShareRankingBtn.gameObject.SetActive(true);
        ShareRankingBtn.interactable = false;
        ShareFirstAtRankingIcon.SetActive(!PlayerData.instance.IsSharedAtRank);

        isOpen = true;
        rootContents.SetActive(true);
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                facebookBtn.gameObject.SetActive(false);
                shareBtn.SetActive(true);

                // Logged in but without a cached user id: fetches the profile and logs out if that
                // fails.
                if (string.IsNullOrEmpty(PlayerData.localuser.id))
                {
                    FacebookManager.GetBaseInfo(success =>
                    {
                        if (!success)
                        {
                            FB.LogOut();
                            return;
                        }
                    });
                }
            }
            else
            {
                facebookBtn.gameObject.SetActive(true);
                shareBtn.SetActive(false);
                facebookBtnText.text = LeanLocalization.GetTranslationText("l0003");

                // Clearing first keeps repeated Init calls from stacking login handlers.
                facebookBtn.onClick.RemoveAllListeners();
                facebookBtn.onClick.AddListener(() =>
                {
                    FacebookManager.LoginAndGetInfo(success =>
                    {
                        if (success)
                        {
                            facebookBtn.gameObject.SetActive(false);
                            shareBtn.SetActive(true);
                        }
                        else
                        {
                            FB.LogOut();
                        }
                    });
                });
            }
        }

        UpdateFinishTime();


        int score = GetRewardPoint(playerTotal, myRank);
        // Points add up in the static UIMultiplay.totalScore across rounds, and the total
        // animation shows the sum including this round.
        UIMultiplay.totalScore += score;

        if (myRank == 999)
            txtRank.text = "-";
        else
        {
            txtRank.text = UIRankBeatFriendDirector.AddOrdinal(myRank).ToString();
        }

        txtTotal.text = "0";
        txtScore.text = "0";

        int gold = GetRewardGold(playerTotal, myRank);
        // An unfinished run shows "--" and passes -1 so the clear-time count is skipped.
        if (myTime == -1f || myTime == 999999f)
        {
            txtClearTime.text = "--";
            etorResultDirector = crtResultDirector(-1, gold, score, UIMultiplay.totalScore);
        }
        else
        {
            etorResultDirector = crtResultDirector(myTime, gold, score, UIMultiplay.totalScore);
        }

        // Gold is credited and saved at once, before the animation shows it.
        PlayerData.instance.Gold += gold;
        PlayerData.SaveData();

        // Only a positive running total is reported to the leaderboard.
        if (UIMultiplay.totalScore > 0)
            Social.ReportScore(UIMultiplay.totalScore, "YOUR_LEADERBOARD_ID", isok =>
            {

            });
    }

    /// <summary>
    /// Stops the animation and any looping sound, then hides the contents after 0.5 s unless Init
    /// has reopened the panel.
    /// </summary>
    public void close()
    {
        isOpen = false;
        etorResultDirector = null;
        SoundManager.Instance.StopSFXLoop();

        LeanTween.delayedCall(0.5f, () =>
        {
            if (false == isOpen)
                rootContents.SetActive(false);
        });
    }



    /// <summary>
    /// Bilinear resample: pixel index px maps to column px % targetWidth and row px / targetWidth,
    /// then to normalized coordinates; with targetWidth 4, px 5 samples at (0.25, 0.25).
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)targetWidth);
        float incY = (1.0f / (float)targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }
    /// <summary>
    /// Waiting for end of frame lets ReadPixels read the fully rendered frame; the size rounds to
    /// the nearest pixel, so 300.6 becomes 301.
    /// </summary>
    IEnumerator etorShareSShot(Rect shotRect, string descText, Action<bool> onComplete)
    {
        yield return new WaitForEndOfFrame();
        int width = (int)(shotRect.width + .5f);
        int height = (int)(shotRect.height + .5f);

        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(shotRect, 0, 0);
        tex.Apply();

        WWWForm form = new WWWForm();
        // The tick count gives each uploaded file a distinct name.
        form.AddBinaryData("image", tex.EncodeToPNG(), "JumpingWorld_" + DateTime.Now.Ticks + ".png");
        // The PNG bytes are already in the form, so the texture can be freed before the upload.
        Destroy(tex);
        FacebookManager.ShareSShotWithContents(form, descText, onComplete);
    }
    /// <summary>
    /// Does nothing unless logged in to Facebook, and requests publish permission first if the
    /// current token lacks it.
    /// </summary>
    public void OnShareRanking()
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Action publishSharePhoto = () =>
            {
                ShareRankingBtn.interactable = false;
                SoundManager.Instance.PlaySFX("3");
                Vector3[] WorldCorners = new Vector3[4];
                ShareRankingRtTrans.GetWorldCorners(WorldCorners);
                // Corner 0 is bottom-left and corner 2 is top-right; their coordinates are used
                // directly as the screen rect for ReadPixels.
                float shotWidth = WorldCorners[2].x - WorldCorners[0].x;
                float shotHeight = WorldCorners[2].y - WorldCorners[0].y;
                Rect shotRect = new Rect(WorldCorners[0].x, WorldCorners[0].y, shotWidth, shotHeight);
                StartCoroutine(etorShareSShot(shotRect, LeanLocalization.GetTranslationText("l0175"), isSuccess =>
                {
                    // The bonus is granted once: the flag is saved with 3 moonstones, the icon is
                    // hidden, and a popup confirms the reward.
                    if (isSuccess && !PlayerData.instance.IsSharedAtRank)
                    {
                        PlayerData.instance.IsSharedAtRank = true;
                        PlayerData.instance.Moonstone += 3;
                        PlayerData.SaveData();

                        ShareFirstAtRankingIcon.SetActive(false);
                        UICommonPopup.Open(string.Format(LeanLocalization.GetTranslationText("l0127"), string.Format("{0} {1}", LeanLocalization.GetTranslationText("l0039"), 3)));
                    }
                }));
            };

            // Without a token nothing is shared, and the button stays interactable.
            if (AccessToken.CurrentAccessToken == null) return;

            bool publish = false;
            foreach (string perm in AccessToken.CurrentAccessToken.Permissions)
            {
                if (perm == "publish_actions")
                {
                    publish = true;
                    break;
                }
            }

            if (!publish)
            {
                var scope = new List<string>() { "publish_actions" };
                // Shares only if the permission request returns no error and was not cancelled.
                FB.LogInWithPublishPermissions(scope, (ILoginResult r) =>
                {
                    if (string.IsNullOrEmpty(r.Error) && !r.Cancelled)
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
}
