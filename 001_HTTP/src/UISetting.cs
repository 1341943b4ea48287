/*
 * Runs the settings dialog: sound, music and iOS push toggles, a language picker, and login
 * buttons for Facebook and the platform social service. Awake wires one listener per available
 * language toggle and labels each toggle with that language's own name. Init then loads the saved
 * values into the controls and calls the toggle handlers so the labels match. The handlers write
 * straight into PlayerData and set isDirty, and close saves only when isDirty is set. Choosing a
 * language calls Init again, so every label is redrawn in the new language, and each login button
 * checks the current login state before acting and updates its label from the result callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Lean;
using UnityLib.Json;
using TMPro;
using UnityEngine.EventSystems;
using Facebook.Unity;

public class UISetting : MonoBehaviour, IDialog
{
    public Toggle sndEffect;
    public Toggle sndMusic;
    public Toggle push;
    public Toggle facebook;

    public Toggle[] languageToggle;
    public TextMeshProUGUI sndEffectText;
    public TextMeshProUGUI sndMusicText;
    public TextMeshProUGUI facebookText;
    public TextMeshProUGUI pushText;
    public TextMeshProUGUI snsText;
    public TextMeshProUGUI currentLanguage;
    public GameObject languageSelect;

    public GameObject snsMenu;
    public GameObject pushMenu;

    public Image SocialPlatformImg;
    public Image SocialPlatformLoginImg;
    public Image SocialPlatformAchivementImg;

    public Sprite iconGameCenter;
    public Sprite iconGooglePlay;
    public Sprite iconGameCenterAchivement;
    public Sprite iconGooglePlayAchivement;

    public GameObject Debug_reset;
    public GameObject Debug_all;

    bool isDirty = false;

     int[] availableLaunuageIndexMap = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,16, 17};

    /// <summary>
    /// Toggles whose index is in this set get a listener and stay visible; any toggle with an index
    /// outside 0 to 17 is hidden.
    /// </summary>
    HashSet<int> availableLaunuageHashMap = new HashSet<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15,16, 17
    };
    private void Awake()
    {
        // The push setting is offered only on iOS, and Init touches the push toggle only there as
        // well.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            pushMenu.SetActive(true);
        }
        else
        {
            pushMenu.SetActive(false);
        }

        for (int i = 0; i < languageToggle.Length; i++)
        {
            if (availableLaunuageHashMap.Contains(i) == false)
            {
                languageToggle[i].gameObject.SetActive(false);
                continue;
            }

            languageToggle[i].gameObject.SetActive(true);

            // Copies the loop index so each listener keeps its own value; a lambda capturing i
            // would share the single loop variable and see its value after the loop ends.
            int idx = i;

            languageToggle[i].onValueChanged.AddListener((bool isOn) =>
            {
                OnSelectLanguage(isOn, idx);
            });
            // Gray marks an unselected language, and OnSelectLanguage turns the chosen one white.
            languageToggle[i].GetComponent<Image>().color = Color.gray;

            // 언어 이름 표시하기
            string languageName = LeanLocalization.Instance.Languages[i];

            var found = LeanLocalization.Instance.Phrases.Find(s => s.Name == "language_name");

            // Toggle i is paired with LeanLocalization language i, and its second child shows the
            // "language_name" phrase translated into that language, so each entry names itself in
            // its own language.
            languageToggle[i].transform.GetChild(1).GetComponent<TextMeshProUGUI>().text = found.FindTranslation(languageName).Text;
        }
        // The Google Play icons are assigned on every platform; the Game Center sprites are not
        // used here.
        SocialPlatformImg.sprite = iconGooglePlay;
        SocialPlatformLoginImg.sprite = iconGooglePlay;
        SocialPlatformAchivementImg.sprite = iconGooglePlayAchivement;
    }

    public void Init()
    {
        // Reset first, because the handler calls below set it again.
        isDirty = false;
        gameObject.SetActive(true);

        sndEffect.isOn = PlayerData.instance.isEffectSoundON;
        // Calling the handler directly keeps the label and PlayerData in step with the toggle even
        // when isOn did not change and so fired no event.
        OnEffectToggle(sndEffect.isOn);

        sndMusic.isOn = PlayerData.instance.isMusicSoundON;
        OnEffectMusic(sndMusic.isOn);

        if (Application.platform ==  RuntimePlatform.IPhonePlayer)
        {
            push.isOn = PlayerData.isAllowPush;
            OnPush(push.isOn);
        }

        // OnEveryPlay does nothing.
        OnEveryPlay(true);

        // The Facebook label shows the logged-in phrase l0015 or the logged-out phrase l0003; the
        // social label below uses the same pair.
        if (FB.IsLoggedIn)
        {
            facebookText.text = LeanLocalization.GetTranslationText("l0015");
        }
        else
        {
            facebookText.text = LeanLocalization.GetTranslationText("l0003");
        }

        if (UnityEngine.Social.localUser.authenticated)
        {
            snsText.text = LeanLocalization.GetTranslationText("l0015");
        }
        else
        {
            snsText.text = LeanLocalization.GetTranslationText("l0003");
        }

        var lang = LeanLocalization.Instance;

        // Position of the saved language in the LeanLocalization list, which is also the toggle
        // index paired with it in Awake.
        var idx = lang.Languages.FindIndex(l => l == PlayerData.LANGUAGE);

        // If this toggle was off, Unity fires its listener and OnSelectLanguage runs for it; that
        // calls Init again, which finds the toggle already on, so no further event fires and the
        // recursion stops after one level.
        languageToggle[idx].isOn = true;

        currentLanguage.text = LeanLocalization.GetTranslationText("language_name");
    }

    public void ShowLanguageSelect(bool isShow)
    {
        languageSelect.SetActive(isShow);
    }

    public void ShowSnsMenu(bool isShow)
    {
        snsMenu.SetActive(isShow);
    }

    public void OnSelectLanguage(bool isOn, int idx)
    {
        if (isOn)
        {
            var lang = LeanLocalization.Instance;

            // The achievement is logged only for a real change, so the selection Init makes for
            // the saved language counts nothing.
            if (PlayerData.LANGUAGE != lang.Languages[idx])
            {
                PlayerData.setAchivementLog(ACHIVEMENT_TYPE.LANGUAGE_CHANGE, 1);
                PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LANGUAGE_CHANGE);
            }

            // Stored before SetLanguage so that the Init call below looks up and selects this same
            // toggle.
            PlayerData.LANGUAGE = lang.Languages[idx];

            lang.SetLanguage(lang.Languages[idx]);

            currentLanguage.text = LeanLocalization.GetTranslationText("language_name");
            languageToggle[idx].GetComponent<Image>().color = Color.white;
            // Running Init again rewrites every label in the newly set language.
            Init();

            UIMainControl.instance.playerPost.UpdatePost(-1);
        }
        else
        {
            languageToggle[idx].GetComponent<Image>().color = Color.gray;
        }
    }

    public void close()
    {
        // PlayerData is written only when a handler has run since Init reset the flag.
        if (isDirty)
            PlayerData.SaveData();

        // The sub-panels are closed too, so the dialog reopens without them.
        languageSelect.SetActive(false);
        snsMenu.SetActive(false);
        gameObject.SetActive(false);
    }

    public void OnEffectToggle(bool isOn)
    {
        // Any change marks the settings for saving in close.
        isDirty = true;
        PlayerData.instance.isEffectSoundON = isOn;
        if (isOn)
        {
            sndEffectText.text = LeanLocalization.GetTranslationText("l0013");
        }
        else
        {
            sndEffectText.text = LeanLocalization.GetTranslationText("l0014");
        }
    }

    public void OnEffectMusic(bool isOn)
    {
        isDirty = true;
        PlayerData.instance.isMusicSoundON = isOn;
        if (isOn)
        {
            // Turning music on starts background track "1" immediately, and turning it off stops
            // it, so the change is heard at once.
            SoundManager.Instance.PlayBGM("1");
            sndMusicText.text = LeanLocalization.GetTranslationText("l0013");
        }
        else
        {
            SoundManager.Instance.StopBGM();
            sndMusicText.text = LeanLocalization.GetTranslationText("l0014");
        }
    }

    public void OnPush(bool isOn)
    {
        isDirty = true;
        // The value is kept in PlayerData and also passed to the push service so that both agree.
        PlayerData.isAllowPush = isOn;
        if (isOn)
        {
            pushText.text = LeanLocalization.GetTranslationText("l0013");
            ValuePotionManager.SetPushEnable(true);
        }
        else
        {
            pushText.text = LeanLocalization.GetTranslationText("l0014");
            ValuePotionManager.SetPushEnable(false);
        }
    }

    public void OnFaceBook(bool isOn)
    {
        // The isOn argument is ignored; the action depends only on whether Facebook reports a
        // login.
        if (FB.IsLoggedIn)
        {
            FacebookManager.Logout((isok) =>
            {
                // A successful logout shows the logged-out phrase, while a failed one keeps the
                // logged-in phrase; the login reward icon is refreshed in either case.
                if(isok)
                {
                    facebookText.text = LeanLocalization.GetTranslationText("l0003");
                }
                else
                {
                    facebookText.text = LeanLocalization.GetTranslationText("l0015");
                }
                FacebookManager.RefreshFBLoginRewardIconActive();
            });
        }
        else
        {
            FacebookManager.LoginAndGetInfo((success) =>
            {
                if (success)
                {
                    facebookText.text = LeanLocalization.GetTranslationText("l0015");

                    // After login, requests are fetched, and the message box is refreshed only
                    // when the fetch succeeds and its static instance is not null.
                    FacebookManager.GetRequestAll((success2) =>
                    {
                        
                        if (success2 && UIMessageBox.intance != null)
                        {
                            UIMessageBox.intance.Refresh();
                        }
                    });
                }
                else
                {
                    facebookText.text = LeanLocalization.GetTranslationText("l0003");
                }
            });
            
        }
    }

	public void OnEveryPlay(bool isUpdate)
    {
    }

    public void EveryPlayHelp(bool isOn)
    {
        // Only switching on opens the help popup; the second phrase is wrapped in a size 19
        // rich-text tag so it shows smaller than the first.
        if (isOn)
        {
            UICommonPopup.Open(LeanLocalization.GetTranslationText("l0150") + "\n\n" + "<size=19>" + LeanLocalization.GetTranslationText("l0151") + "</size>", null);
        }
    }

    public void OnSns()
    {
        // When logged in, this signs out through Google Play Games and sets the logged-out label
        // at once, without waiting for a result.
        if(Social.localUser.authenticated)
        {
            ValuePotionManager.TrackEvent("Google", "Login", "Logout", 0);
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

            snsText.text = LeanLocalization.GetTranslationText("l0003");
        }
        else
        {
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    // A successful login turns on automatic login and counts toward the Google
                    // Play login achievement.
                    PlayerData.isGPGSAutoLogin = true;
                    ValuePotionManager.TrackEvent("Google", "Login", "Login", 0);
                    PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
                    PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);
                    snsText.text = LeanLocalization.GetTranslationText("l0015");
                }
                else
                {
                    snsText.text = LeanLocalization.GetTranslationText("l0003");
                }
            });
        }
    }

    public void OnSnsLeaderBoard()
    {
        // A player who is not logged in is asked to log in first, and the leaderboard opens only
        // if that login succeeds; a logged-in player goes straight to it.
        if (Social.localUser.authenticated == false)
        {
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    PlayerData.isGPGSAutoLogin = true;

                    PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
                    PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);
                    ValuePotionManager.TrackEvent("Google", "Login", "Login", 0);
                    ValuePotionManager.TrackEvent("Google", "Games", "Leaderboard", 0);
                    Social.ShowLeaderboardUI();
                snsText.text = LeanLocalization.GetTranslationText("l0015");
                }
                else
                {
                    snsText.text = LeanLocalization.GetTranslationText("l0003");
                }
            });
        }
        else
        {
            ValuePotionManager.TrackEvent("Google", "Games", "Leaderboard", 0);
            Social.ShowLeaderboardUI();
        }

    }

    public void OnSnsAchivement()
    {
        // Follows the same flow as the leaderboard, but ends in the achievements screen and is
        // tracked as "Rank".
        if (Social.localUser.authenticated == false)
        {
            Social.localUser.Authenticate((success) =>
            {
                if (success)
                {
                    PlayerData.isGPGSAutoLogin = true;

                    PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
                    PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);
                    ValuePotionManager.TrackEvent("Google", "Login", "Login", 0);
                    ValuePotionManager.TrackEvent("Google", "Games", "Rank", 0);
                    Social.ShowAchievementsUI();
                    snsText.text = LeanLocalization.GetTranslationText("l0015");
                }
                else
                {
                    snsText.text = LeanLocalization.GetTranslationText("l0003");
                }
            });
        }
        else
        {
            ValuePotionManager.TrackEvent("Google", "Games", "Rank", 0);
            Social.ShowAchievementsUI();
        }

    }
}
