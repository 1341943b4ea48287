/*
 * Runs the main menu screen: it sets up the navigation, dialogs, currency counters and reward
 * effects, and hands off to the in-game scene. Awake publishes the single instance, and the Start
 * coroutine then waits a few frames while it initialises the shop, the reward effect director, the
 * hidden-key rotation and the counters. UpdatePlayerData is the shared refresh point. It compares
 * the stored prev* balances with PlayerData and, for each increase, flies pooled icons from the
 * last touch point to the matching counter. OpenDialog and CloseDialog keep currentDialogs and the
 * navigation buttons in step. The ad reward path goes through OpenRewardADPopup, CheckTNKClose and
 * RewardSelectableAds, and the isProgress flag blocks a second request while one is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMainControl : MonoBehaviour
{
	// Help 메뉴얼 변수들
    // FB login reward
    public GameObject ShopFBLoginRewardIcon;
    /// <summary>
    /// Each of the four icon fields below is assigned only in the inspector; nothing in this class
    /// reads or toggles them.
    /// </summary>
    public GameObject MsgBoxFBLoginRewardIcon;
    public GameObject RankFBLoginRewardIcon;
    public GameObject SettingFBLoginRewardIcon;

    public MainHelpManual MainHelpManualInst;

    /// <summary>
    /// Used as the event camera when screen points are converted into the effect layer's local
    /// space for the flying icons.
    /// </summary>
    public Camera uiCam;					//UI 카메라
	public GameObject mainCam;				//메인 카메라

	public GameObject title;
	public GameObject introPanel;

    public Image popupbg;
    public GameObject nativePopupbg;

    public CanvasGroup navigation;
    public Animator naviAnim;

	public UIGiftBoxResult giftBoxResultEffect;

    public GameObject naviLeftTOP;
	public GameObject naviRightTOP;
    public GameObject naviRightBottom;
    public GameObject naviHiddenLeft;
	public GameObject naviHiddenRight;
    public GameObject btnAD;
    public GameObject btnMultiplay;

    public GameObject[] dialogs;
	/// <summary>
	/// The dialog from dialogs that is open now, or null when none is; OpenDialog compares against
	/// it to skip reopening the same one.
	/// </summary>
	public GameObject currentDialogs;

	public static UIMainControl instance;

	public Sprite[] unitSprite;
	public Sprite[] btnSprite;

	public TextMeshProUGUI playerMoonstone;
	public TextMeshProUGUI playerGold;
	public UIPost playerPost;
	public UIShop characterShop;
	public CharControl player;

	/// <summary>
	/// Set true in Awake, and cleared when Intro runs or when Start finds itself in the main scene.
	/// </summary>
	public bool isShowIntro;

	public Image newAchievment;
	public Image newCharacter;
	public Image newHiddenStage;
    public Image newGift;
    public Image newEvent;


    //******************* 쿠폰 & 기타 ******************/
    public GameObject couponEtc;
    public GameObject couponBtnRoot;
    public GameObject freeMoonstoneBtnRoot;
    public GameObject RatingBtnRoot;
    public GameObject YouTubeBtnRoot;

    public RectTransform moonstoneIcon;
    public RectTransform goldIcon;
    public RectTransform postIcon;

    /// <summary>
    /// Pool that supplies the flying reward icons; each icon is returned with FastDespawn when its
    /// flight ends.
    /// </summary>
    public Lean.LeanPool obtainEffectPooler;
    public WorldmapBonusManager WorldmapBonusMgr;

    /// <summary>
    /// The declaration order sets the effect order, because the coroutine casts 0, 1, 2 to these
    /// values and plays them in that order.
    /// </summary>
    enum ObtainEffectType
    {
        Moonstone,
        Gold,
        Post
    }

    /// <summary>
    /// Latched true once a start is scheduled, so that further GameStart calls do nothing; nothing
    /// in this class resets it.
    /// </summary>
    private bool isStartGame;

    /// <summary>
    /// True while an offerwall or ad list is open; OpenRewardADPopup returns at once while it is
    /// set.
    /// </summary>
    public bool isProgress;

    /// <summary>
    /// Last balances the counters show; -1 until initPrevVariables copies the real values from
    /// PlayerData.
    /// </summary>
    public int prevMoonstone = -1;
    public int prevGold = -1;
    public int prevPost = -1;

    void Awake()
	{
		// The device's own sleep setting applies.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		// Other classes reach this screen through the static instance, and OnDestroy clears it
		// again.
		instance = this;
		isShowIntro = true;
		introPanel.SetActive(false);
		// The navigation starts visible and usable here; Intro later hides it and fades it back
		// in.
		navigation.interactable = true;
		navigation.alpha = 1f;
		mainCam.transform.position = new Vector3(0, 0, -50);
		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			// For a Japanese system language the first child of both hidden-stage nav buttons is
			// moved to y = -130, keeping its x.
			RectTransform _naviHiddenLeftRect = naviHiddenLeft.transform.GetChild(0).GetComponent<RectTransform>();
			RectTransform _naviHiddenRightRect = naviHiddenRight.transform.GetChild(0).GetComponent<RectTransform>();
			Vector2 _naviHiddenLeftRectPos = _naviHiddenLeftRect.anchoredPosition;
			Vector2 _naviHiddenRightRectPos = _naviHiddenRightRect.anchoredPosition;
			_naviHiddenLeftRectPos.y = -130.0f;
			_naviHiddenRightRectPos.y = -130.0f;
			_naviHiddenLeftRect.anchoredPosition = _naviHiddenLeftRectPos;
			_naviHiddenRightRect.anchoredPosition = _naviHiddenRightRectPos;
		}
		// Both multiplay ids are reset to -1 whenever the main menu loads.
		UIMultiplay.currentMapID = -1;
		UIMultiplay.currentMyID = -1;
	}
	
	/// <summary>
	/// After player data is reloaded the prev values are synced to it, so the next refresh shows
	/// the loaded balances directly instead of animating them.
	/// </summary>
	private void OnEvent_LoadedPlayerData()
    {
        initPrevVariables();
    }

    private void initPrevVariables()
    {
        prevMoonstone = PlayerData.instance.Moonstone;
        prevGold = PlayerData.instance.Gold;
        prevPost = PlayerData.instance.Post;
    }

    public void ResetPrevVarPost()
    {
        prevPost = PlayerData.instance.Post;
    }

    /// <summary>
    /// Each yield return 0 pushes the next group of steps one frame later.
    /// </summary>
    IEnumerator Start()
	{
        yield return 0;

        PlayerData.CharactorUnlockCheck();

        var charItems = Item.ItemDataBase.FindAll(item => item is CharacterItem);
        characterShop.Init(charItems.ToArray());

        // The listener is registered and the prev values are synced before the first
        // UpdatePlayerData below. Without the sync, prev would still be -1 and every balance would
        // count as an increase of balance + 1.
        PlayerData.globalEventSystem.AddEventListener(UIConstant.kEVENT_LOADPLAYERDATA, OnEvent_LoadedPlayerData);
        initPrevVariables();

        // common reward effect
        CommonObtainDirector.Instance.Init();

        // check YouTube & Rating
        yield return 0;

        // 4스테이지 클리어 이후 유투브 채널 홍보 버튼 활성화
        if (!PlayerData.isViewYouTube && PlayerData.instance.openLevelCount > 4)
            YouTubeBtnRoot.SetActive(true);
        else
            YouTubeBtnRoot.SetActive(false);


        // 십스테이지 클리어 이후 평가하기 버튼 활성화
        if (!PlayerData.isViewRating && PlayerData.instance.openLevelCount > 9)
            RatingBtnRoot.SetActive(true);
        else
            RatingBtnRoot.SetActive(false);

        yield return 0;

		SceneLoader.instance.Hide();

		UISummary.instance.SummaryUpdate();

		UpdatePlayerData();

		// A negative CurrentHiddenKeyLevel means no hidden-key level is chosen yet; one is only
		// picked once lastOpenChapter is above -1.
		if (PlayerData.instance.CurrentHiddenKeyLevel < 0)
		{
			if (PlayerData.lastOpenChapter > -1)
			{
				PlayerData.instance.HiddenKeyShowCount = 3;
				// The int overload of Random.Range excludes the upper bound, so the level falls in
				// 0 to levelStatusCount - 1.
				PlayerData.instance.CurrentHiddenKeyLevel = UnityEngine.Random.Range(0, PlayerData.instance.levelStatusCount);
			}
		}
		else
		{
			// Otherwise each main-menu start uses up one showing. With a count of 3, the next
			// three starts take it to 0 and the fourth rerolls the level and sets the count back
			// to 3.
			if (PlayerData.instance.HiddenKeyShowCount > 0)
			{
				PlayerData.instance.HiddenKeyShowCount--;
			}
			else
			{
				PlayerData.instance.HiddenKeyShowCount = 3;
				PlayerData.instance.CurrentHiddenKeyLevel = UnityEngine.Random.Range(0, PlayerData.instance.levelStatusCount);
			}
		}

		// The music, daily chance check, bonus table and Facebook refresh run only when the loaded
		// scene is the main one.
		if (Application.loadedLevel == (int)SCENE_INDEX.MAIN)
		{
			SoundManager.Instance.PlayBGM("1");
			isShowIntro = false;

            FacebookManager.RefreshFBLoginRewardIconActive();

            checkDailyChance();

			WorldmapBonusMgr.InitWithDataRaw(Resources.Load<character_table>("table character"));
			Init();
		}

        yield return 0;
        // Set only after the whole setup above has run, including the table load and Init in the
        // main scene.
        isReadyMainMenuControl = true;


        GoogleAnalyticsV4.INSTANCE.LogScreen("MAINMENU");
		TnkEventHandler.INSTANCE.Init();

        yield return new WaitForSeconds(2);
    }

	public bool isReadyMainMenuControl;
    /// <summary>
    /// When the Facebook SDK reports a login, friend progress and requests are fetched; after a
    /// successful fetch the message box refreshes, if one exists. The coupon button is shown either
    /// way.
    /// </summary>
    public void Init()
	{
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			FacebookManager.FriendProgressUpdate(null);

			FacebookManager.GetRequestAll(
				(success) => { if (success && UIMessageBox.intance != null) UIMessageBox.intance.Refresh(); }
			);
		}
		couponBtnRoot.SetActive(true);
	}

	void OnDestroy()
	{
		instance = null;
		PlayerData.globalEventSystem.RemoveEventListener(UIConstant.kEVENT_LOADPLAYERDATA, OnEvent_LoadedPlayerData);
	}

	public void FaceBookLogout()
	{
		if (Facebook.Unity.FB.IsLoggedIn == true)
			Facebook.Unity.FB.LogOut();
	}

    void onExecObtainDirector(Transform target, Vector3 startPos, Vector3 endPos, Action onFinish, Action<float> onUpdate)
    {
        // Each flight lasts period 1 with sphere radius 15. On completion the icon goes back to
        // the pool before onFinish runs, so onFinish must not use the icon object.
        CommonObtainDirector.Instance.StartGeneral(target, startPos, endPos, period: 1, sphereRadius: 15, onComplete: delegate ()
        {
            obtainEffectPooler.FastDespawn(target.gameObject);
            onFinish();
        }, onUpdate: onUpdate);
    }

    void onExecObtainText(TextMeshProUGUI targetText, int fromValue, int toValue, float period)
    {
        // value is the tweened number, not 0..1; it is rounded for display.
        LeanTween.value(targetText.gameObject, (value) => targetText.text = Mathf.RoundToInt(value).ToString(), fromValue, toValue, period);
    }

    /// <summary>
    /// Same tween as onExecObtainText, but each rounded value goes through UIPost.UpdatePost
    /// instead of a text field.
    /// </summary>
    void onExecObtainPostText(UIPost targetPlayerPost, int fromValue, int toValue, float period)
    {
        LeanTween.value(targetPlayerPost.gameObject, (value) => targetPlayerPost.UpdatePost(Mathf.RoundToInt(value)), fromValue, toValue, period);
    }
    
    /// <summary>
    /// 로컬 데이터가 갱신될때, 서버로 로드한 데이터가 변경되었을때 공통으로 호출되는 함수.
    /// 데이터 변경이 일어난 후 이 함수를 호출해서 UI의 정보도 갱신해준다.
    /// 함수내에 갱신로직은 항상 최신의 상태를 유지하기위해따로 파라매터를 받지않고 어떤 변수가 변경되었는지 함수내에서 확인을 한다.
    /// </summary>
    IEnumerator etorObtainEffectDirector()
    {
        // The touch point is read once, so every icon in this pass starts from the same place even
        // if the player touches again during the effect.
        Vector2 lastTouchPoint = CommonObtainDirector.Instance.LastTouchPoint;

        // This walks Moonstone, Gold and Post in order. Because of the waits inside, the gold
        // icons only start after all moonstone icons have spawned.
        for (int effectTypeIdx = 0, maxEffectTypeLoop = Enum.GetValues(typeof(ObtainEffectType)).Length; effectTypeIdx < maxEffectTypeLoop; effectTypeIdx++)
        {
            var effectType = (ObtainEffectType)effectTypeIdx;
            // One of five size tiers is picked by tableItemIdx. Icons grow from half the tier size
            // up to the full tier size, and larger tiers spawn more icons.
            float[] effectScale = new float[] { 0.75f, 0.9f, 1.0f, 1.15f, 1.35f }; // 0~4
            float[] effectFromScale = new float[] { effectScale[0] * 0.5f, effectScale[1] * 0.5f, effectScale[2] * 0.5f, effectScale[3] * 0.5f, effectScale[4] * 0.5f };
            int[] stepIncCountEffect = new int[] { 3, 5, 8, 12, 16 };

            switch (effectType)
            {
                case ObtainEffectType.Moonstone:
                    if (prevMoonstone < PlayerData.instance.Moonstone)
                    {
                        int increasedMoonstone = PlayerData.instance.Moonstone - prevMoonstone;
                        // The returned index is used directly on the five-element tier arrays, so
                        // it has to lie in 0..4.
                        int tableItemIdx = PlayerData.instance.GetShopItemIndex(ITEM_TYPE.STONE, increasedMoonstone);
                        // prev is updated before any icon flies, so a second UpdatePlayerData
                        // during the animation does not count the same increase again.
                        prevMoonstone = PlayerData.instance.Moonstone;
                        var moonstoneIconRectTrans = moonstoneIcon.GetComponent<RectTransform>();

                        // Worked example: tier 2 spawns 8 icons 0.06667 s apart, about 0.53 s in
                        // all. The counter tween then lasts 8 * 0.06667 * 1.375, about 0.73 s.
                        for (int stepIdx = 0, maxInnerLoop = stepIncCountEffect[tableItemIdx]; stepIdx < maxInnerLoop; stepIdx++)
                        {
                            // new effect go
                            new Func<bool>(() =>
                            {
                                // A C# for loop shares one stepIdx across all iterations, so its
                                // current value is copied here. The completion delegate below then
                                // sees this icon's own index and not the final loop value.
                                int innerIdx = stepIdx;
                                var newGO = obtainEffectPooler.FastSpawn(Vector3.zero, Quaternion.identity, obtainEffectPooler.transform.parent);

                                RectTransform newGORectTrans = newGO.GetComponent<RectTransform>();
                                // Moving the icon to the first sibling draws it behind the other
                                // children of the same parent.
                                newGORectTrans.SetAsFirstSibling();
                                Image newGOImage = newGO.GetComponent<Image>();
                                Color newGOColor = Color.white;
                                // The icon starts fully transparent, and the update callback
                                // raises alpha along OptAlphaCurve.
                                newGOColor.a = 0;
                                newGOImage.color = newGOColor;
                                newGOImage.sprite = moonstoneIconRectTrans.GetComponent<Image>().sprite;
                                newGORectTrans.localScale = Vector3.one * 0.9f;

                                Vector2 localized_touchpoint = Vector2.zero;
                                Vector2 localized_target = Vector2.zero;
                                // The touch point and the counter icon's position are both
                                // converted into the parent's local space, so the flight's start
                                // and end use the same coordinates.
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    lastTouchPoint,
                                    uiCam,
                                    out localized_touchpoint);
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    uiCam.WorldToScreenPoint(moonstoneIconRectTrans.position),
                                    uiCam,
                                    out localized_target);

                                /// play effect
                                onExecObtainDirector(newGO.transform, localized_touchpoint, localized_target, delegate ()
                                {
                                    SoundManager.Instance.PlaySFX("10");
                                    moonstoneIconRectTrans.GetComponent<Animator>().SetTrigger("FlashWhite");
                                    // Only the first icon to land starts the counter tween, from
                                    // the old balance to the new one. Later icons only play the
                                    // sound and flash.
                                    if (innerIdx == 0)
                                        onExecObtainText(playerMoonstone, (PlayerData.instance.Moonstone - increasedMoonstone), PlayerData.instance.Moonstone, stepIncCountEffect[tableItemIdx] * 0.06667f * 1.375f);
                                }, (norm) =>
                                    {
                                        float effItemScale = CommonObtainDirector.Instance.OptScaleCurve.Evaluate(norm);
                                        float effAlpha = CommonObtainDirector.Instance.OptAlphaCurve.Evaluate(norm);
                                        newGOColor.a = effAlpha;
                                        newGOImage.color = newGOColor;
                                        // Scale is a lerp from the tier's start size to its full
                                        // size, plus the extra amount read from OptScaleCurve.
                                        // Tier 4 at norm 0.5, for example, gives 1.0125 plus the
                                        // curve value.
                                        newGORectTrans.localScale = (Vector3.Lerp(Vector3.one * effectFromScale[tableItemIdx],
                                            Vector3.one * effectScale[tableItemIdx], norm)) + (Vector3.one * effItemScale);
                                    });

                                return true;
                            })();

                            // This fixed gap between spawns is the same 0.06667 used in the
                            // counter tween length above.
                            yield return new WaitForSeconds(0.06667f);
                        } // for moonstone
                    }
                    else
                    {
                        // With no increase, including a decrease such as a spend, the counter
                        // jumps straight to the current balance with no effect.
                        playerMoonstone.text = PlayerData.instance.Moonstone.ToString();
                        prevMoonstone = PlayerData.instance.Moonstone;
                    }
                    break;

                case ObtainEffectType.Gold:
                    // Same flow as the moonstone case, using the gold tier from the shop table,
                    // the gold icon and the gold counter.
                    if (prevGold < PlayerData.instance.Gold)
                    {
                        int increasedGold = PlayerData.instance.Gold - prevGold;
                        int tableItemIdx = PlayerData.instance.GetShopItemIndex(ITEM_TYPE.GOLD, increasedGold);
                        prevGold = PlayerData.instance.Gold;
                        var goldIconRectTrans = goldIcon.GetComponent<RectTransform>();

                        for (int stepIdx = 0, maxInnerLoop = stepIncCountEffect[tableItemIdx]; stepIdx < maxInnerLoop; stepIdx++)
                        {
                            // new effect go
                            new Func<bool>(() =>
                            {
                                int innerIdx = stepIdx;
                                var newGO = obtainEffectPooler.FastSpawn(Vector3.zero, Quaternion.identity, obtainEffectPooler.transform.parent);

                                RectTransform newGORectTrans = newGO.GetComponent<RectTransform>();
                                newGORectTrans.SetAsFirstSibling();
                                Image newGOImage = newGO.GetComponent<Image>();
                                Color newGOColor = Color.white;
                                newGOColor.a = 0;
                                newGOImage.color = newGOColor;
                                newGOImage.sprite = goldIconRectTrans.GetComponent<Image>().sprite;
                                newGORectTrans.localScale = Vector3.one * 0.9f;

                                Vector2 localized_touchpoint = Vector2.zero;
                                Vector2 localized_target = Vector2.zero;
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    lastTouchPoint,
                                    uiCam,
                                    out localized_touchpoint);
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    uiCam.WorldToScreenPoint(goldIconRectTrans.position),
                                    uiCam,
                                    out localized_target);

                                /// play effect
                                onExecObtainDirector(newGO.transform, localized_touchpoint, localized_target, delegate ()
                                {
                                    SoundManager.Instance.PlaySFX("10");
                                    goldIconRectTrans.GetComponent<Animator>().SetTrigger("FlashWhite");
                                    if (innerIdx == 0)
                                        onExecObtainText(playerGold, (PlayerData.instance.Gold - increasedGold), PlayerData.instance.Gold, stepIncCountEffect[tableItemIdx] * 0.06667f * 1.375f);
                                }, (norm) =>
                                {
                                    float effItemScale = CommonObtainDirector.Instance.OptScaleCurve.Evaluate(norm);
                                    float effAlpha = CommonObtainDirector.Instance.OptAlphaCurve.Evaluate(norm);

                                    newGOColor.a = effAlpha;
                                    newGOImage.color = newGOColor;

                                    newGORectTrans.localScale = (Vector3.Lerp(Vector3.one * effectFromScale[tableItemIdx],
                                     Vector3.one * effectScale[tableItemIdx],
                                     norm)) + (Vector3.one * effItemScale);
                                });

                                return true;
                            })();

                            yield return new WaitForSeconds(0.06667f);
                        } // for  
                    }
                    else
                    {
                        playerGold.text = PlayerData.instance.Gold.ToString();
                        prevGold = PlayerData.instance.Gold;
                    }
                    break;

                case ObtainEffectType.Post:
                    // Same flow again for stamps, except that the counter is driven through
                    // playerPost.UpdatePost.
                    if (prevPost < PlayerData.instance.Post)
                    {
                        int increasedPost = PlayerData.instance.Post - prevPost;
                        int tableItemIdx = PlayerData.instance.GetShopItemIndex(ITEM_TYPE.STAMP, increasedPost);
						prevPost = PlayerData.instance.Post;
                        var postIconRectTrans = postIcon.GetComponent<RectTransform>();

                        for (int stepIdx = 0, maxInnerLoop = stepIncCountEffect[tableItemIdx]; stepIdx < maxInnerLoop; stepIdx++)
                        {
                            // new effect go
                            new Func<bool>(() =>
                            {
                                int innerIdx = stepIdx;
                                var newGO = obtainEffectPooler.FastSpawn(Vector3.zero, Quaternion.identity, obtainEffectPooler.transform.parent);

                                RectTransform newGORectTrans = newGO.GetComponent<RectTransform>();
                                newGORectTrans.SetAsFirstSibling();
                                Image newGOImage = newGO.GetComponent<Image>();
                                Color newGOColor = Color.white;
                                newGOColor.a = 0;
                                newGOImage.color = newGOColor;
                                newGOImage.sprite = postIconRectTrans.GetComponent<Image>().sprite;
                                newGORectTrans.localScale = Vector3.one * 0.9f;

                                Vector2 localized_touchpoint = Vector2.zero;
                                Vector2 localized_target = Vector2.zero;
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    lastTouchPoint,
                                    uiCam,
                                    out localized_touchpoint);
                                RectTransformUtility.ScreenPointToLocalPointInRectangle(newGORectTrans.parent.GetComponent<RectTransform>(),
                                    uiCam.WorldToScreenPoint(postIconRectTrans.position),
                                    uiCam,
                                    out localized_target);

                                /// play effect
                                onExecObtainDirector(newGO.transform, localized_touchpoint, localized_target, delegate ()
                                {
                                    SoundManager.Instance.PlaySFX("10");
                                    postIconRectTrans.GetComponent<Animator>().SetTrigger("FlashWhite");
                                    if (innerIdx == 0)
                                        onExecObtainPostText(playerPost, (PlayerData.instance.Post - increasedPost), PlayerData.instance.Post, stepIncCountEffect[tableItemIdx] * 0.06667f * 1.375f);
                                }, (norm) =>
                                {
                                    float effItemScale = CommonObtainDirector.Instance.OptScaleCurve.Evaluate(norm);
                                    float effAlpha = CommonObtainDirector.Instance.OptAlphaCurve.Evaluate(norm);

                                    newGOColor.a = effAlpha;
                                    newGOImage.color = newGOColor;

                                    newGORectTrans.localScale = (Vector3.Lerp(Vector3.one * effectFromScale[tableItemIdx],
                                    Vector3.one * effectScale[tableItemIdx],
                                    norm)) + (Vector3.one * effItemScale);
                                });

                                return true;
                            })();

                            yield return new WaitForSeconds(0.06667f);
                        } // for
                    }
                    else
                    {
                        playerPost.UpdatePost(-1);
                        prevPost = PlayerData.instance.Post;
                    }
                    break;
            } // switch(effectType)
        } // for effect types
    }


    /// <summary>
    /// Each call starts a new effect coroutine, then sets every badge image from its PlayerData
    /// flag.
    /// </summary>
    public void UpdatePlayerData()
	{
        StartCoroutine(etorObtainEffectDirector());

        if (PlayerData.isNewAchivement)
			newAchievment.enabled = true;
		else
			newAchievment.enabled = false;

		if (PlayerData.isNewCharacter)
			newCharacter.enabled = true;
		else
			newCharacter.enabled = false;

		if (PlayerData.isNewChapter)
			newHiddenStage.enabled = true;
		else
			newHiddenStage.enabled = false;

        if (PlayerData.isNewGift)
            newGift.enabled = true;
        else
            newGift.enabled = false;

        if (PlayerData.isNewEvent)
            newEvent.enabled = true;
        else
            newEvent.enabled = false;

    }

	public void Intro()
	{
		// The event system is held here and stays off until the navigation fade ends, so no input
		// gets through during the camera move.
		EventSystem _eventSystem = EventSystem.current;
		_eventSystem.enabled = false;

		introPanel.SetActive(false);
		isShowIntro = false;
		SoundManager.Instance.PlaySFX("11");
		SoundManager.Instance.PlayBGM("1");

		// The camera takes 1 s to move to x = 0. The navigation is then hidden and fades from
		// alpha 0 to 1 over 0.5 s before it becomes interactive again.
		LeanTween.moveX(mainCam, 0, 1.0f
			).setOnComplete(delegate()
			{
				navigation.interactable = false;
				navigation.alpha = 0f;
				LeanTween.value(navigation.gameObject, 0f, 1f, 0.5f
					).setOnUpdate((v) => { navigation.alpha = v; }
					).setOnComplete(() => { navigation.interactable = true; navigation.alpha = 1f; _eventSystem.enabled = true; }
					);
			});
	}

	/// <summary>
	/// Only a toggle that turns on has an effect: a toggle named "1" selects data index 0 and one
	/// named "2" selects 1, and any other name leaves the index unchanged.
	/// </summary>
	public void SetWorld(Toggle toggle)
	{
		if (toggle.isOn)
		{
			if (toggle.gameObject.name == "1")
			{
				GameManager.currentDataIdx = 0;
			}
			else if (toggle.gameObject.name == "2")
			{
				GameManager.currentDataIdx = 1;
			}
		}
	}

	public void OpenDialog(int id)
	{
		// id indexes dialogs directly, so it must be a valid index; asking for the dialog already
		// open does nothing.
		if (currentDialogs == dialogs[id])
			return;

		if (id == (int)DialogIndex.SHOP)
		{
			ValuePotionManager.OpenInterstitial("Shop");
		}
		else if (id == (int)DialogIndex.GOLDSHOP)
		{
			ValuePotionManager.OpenInterstitial("Gold Shop");
		}
		else if (id == (int)DialogIndex.POSTSHOP)
		{
			ValuePotionManager.OpenInterstitial("Stamp Shop");
		}
		else if (id == (int)DialogIndex.PICK_BOOTO_SHOP)
		{
			ValuePotionManager.OpenInterstitial("Booto Shop");
			// Opening the character shop clears the new-character badge; the COMPLETE branch below
			// clears the achievement badge the same way.
			if (PlayerData.isNewCharacter)
			{
				PlayerData.isNewCharacter = false;
				instance.UpdatePlayerData();
			}
		}
		else if (id == (int)DialogIndex.COMPLETE)
		{
			if (PlayerData.isNewAchivement)
			{
				PlayerData.isNewAchivement = false;
				instance.UpdatePlayerData();
			}
		}

		// Any open dialog is closed first, which also shows the nav buttons again; the branch
		// below hides them for every dialog after READY. The READY dialog keeps them shown.
		CloseDialog();

		if (id > (int)DialogIndex.READY)
		{
			btnAD.SetActive(false);
			naviRightTOP.SetActive(false);
            couponEtc.SetActive(false);
            naviRightBottom.SetActive(false);
			naviHiddenLeft.SetActive(false);
			naviHiddenRight.SetActive(false);
            btnMultiplay.SetActive(false);
        }
		UISummary.instance.Show(false);
		// A dialog with a UIDialogCloser opens through it; any other dialog is simply activated.
		var _dialogCloser = dialogs[id].GetComponent<UIDialogCloser>();
		if (_dialogCloser)
		{
			_dialogCloser.Open();
		}
		else
		{
			dialogs[id].SetActive(true);
		}
		currentDialogs = dialogs[id];
		SoundManager.Instance.PlaySFX("32");

        popupbg.enabled=true;
        
    }

	/// <summary>
	/// The navigation is always restored. The close sound and the popup background change only when
	/// a dialog was actually open, and currentDialogs is null afterwards.
	/// </summary>
	public void CloseDialog()
	{
		btnAD.SetActive(true);
		naviRightTOP.SetActive(true);
        couponEtc.SetActive(true);
        naviRightBottom.SetActive(true);
		naviHiddenLeft.SetActive(true);
		naviHiddenRight.SetActive(true);
        btnMultiplay.SetActive(true);
        UISummary.instance.Show(true);

        if (currentDialogs)
		{
			var _dialogCloser = currentDialogs.GetComponent<UIDialogCloser>();
			if (_dialogCloser)
			{
				_dialogCloser.Close();
			}
			else
			{
				currentDialogs.SetActive(false);
			}
			currentDialogs = null;
			SoundManager.Instance.PlaySFX("4");

            popupbg.enabled = false;
        }
	}

	/// <summary>
	/// Without a Facebook login, a login is tried first, and the invite popup opens only if the
	/// login succeeds.
	/// </summary>
	public void OpenRequestPopup()
	{
		SoundManager.Instance.PlaySFX("3");
		if (Facebook.Unity.FB.IsLoggedIn == false)
			FacebookManager.LoginAndGetInfo((success) =>
			{
				if (success)
					UIInvitePopup.Open(REQUEST_TYPE.Request);
			});
		else
			UIInvitePopup.Open(REQUEST_TYPE.Request);
	}

	public void GameStart()
	{
		if (isStartGame == false)
		{
			// Runs after a 1 s delay. It shows the loader, clears any running reward effects and
			// loads the in-game scene.
			Action onCompleteFunc = () =>
				{
					SceneLoader.instance.Show();
					CommonObtainDirector.Instance.ClearAll();
					Application.LoadLevel("ingame");
				};

			// A data index of 0 or more starts the run by spending one HiddenKey. An index of -1
			// or below starts it by spending one stamp through ConsumePost.
			if (GameManager.currentDataIdx > -1)
			{
				if (PlayerData.instance.HiddenKey > 0)
				{
					AdManager.Instance.ReadyToStadyFullBanner();
					PlayerData.instance.HiddenKey--;
					// UpdatePlayerData runs after the key is spent and before the save, so the
					// badges and counters match the saved state.
					UpdatePlayerData();
					PlayerData.SaveData();
					isStartGame = true;
					SoundManager.Instance.PlaySFX("11");

					float delay = 1.0f;
					LeanTween.delayedCall( delay, onCompleteFunc);
				}
				else
				{
					string msg = Lean.LeanLocalization.GetTranslationText("l0104");
					UICommonPopup.Open(msg, (ok) =>
					{
						UICommonPopup.Close();
					});
				}
			}
			else
			{
				// ConsumePost returning 0 is taken as success; any other value shows the
				// not-enough-stamps popup, which can open the stamp shop.
				if (PlayerData.ConsumePost(1) == 0)
				{
					AdManager.Instance.ReadyToStadyFullBanner();
					UpdatePlayerData();
					PlayerData.SaveData();
					isStartGame = true;
					SoundManager.Instance.PlaySFX("11");

					float delay = 1.0f;
					LeanTween.delayedCall(delay, onCompleteFunc);
				}
				else
				{
					string msg = string.Format(Lean.LeanLocalization.GetTranslationText("l0037"), Lean.LeanLocalization.GetTranslationText("l0040"));
					UICommonPopup.Open(msg, (ok) =>
					{
						if (ok)
						{
							UIMainControl.instance.OpenDialog((int)DialogIndex.POSTSHOP);
						}
						UICommonPopup.Close();
                    });
				}
			}
		}
	}

	//UI에서 스테이지 스킵시 호출
	public void StageSkip()
	{
		// Nothing happens once openLevelCount equals maxStageData.
		if (PlayerData.instance.openLevelCount == GameManager.maxStageData)
		{
			return;
		}
		//소지하고 있는 보석 개수 비교
		if (PlayerData.instance.Moonstone >= GameManager.STAGE_SKIP)
		{
			// STAGE_SKIP moonstones are deducted. Because this is a decrease, the UpdatePlayerData
			// call below shows the new balance without an effect.
			PlayerData.instance.Moonstone -= GameManager.STAGE_SKIP;
			// The skipped level is recorded in chapter 0 at the current openLevelCount, with clear
			// time 999.99 and only the first of its three missions cleared.
			LevelStatus _lv = new LevelStatus();
			_lv.chapteridx = 0;
			_lv.levelidx = PlayerData.instance.openLevelCount;
			_lv.clearTime = 999.99f;
			_lv.isUnLock = true;
			_lv.mission = new MissionStatus[] {
					new MissionStatus() { isClear=true },
					new MissionStatus() { isClear=false },
					new MissionStatus() { isClear=false }
				};

			PlayerData.instance.levelStatus.Insert(PlayerData.instance.openLevelCount, _lv);
			WorldMapController.instance.worldmap.UpdateActiveLevelIcon();

			PlayerData.instance.openLevelCount = PlayerData.instance.levelStatusCount;
			GameManager.lastUnlockLevelID = PlayerData.instance.openLevelCount;
			// openLevel is capped at maxStageData - 1. For example, with 60 stages and
			// openLevelCount 60 it stores 59.
			PlayerData.localuser.openLevel = Mathf.Min(PlayerData.instance.openLevelCount, GameManager.maxStageData - 1);

			PlayerData.setAchivementLog(ACHIVEMENT_TYPE.STAGE_CLEAR, PlayerData.instance.openLevelCount + 1);
			PlayerData.CheckAchivement(ACHIVEMENT_TYPE.STAGE_CLEAR);
			UpdatePlayerData();
			PlayerData.SaveData();

			// The dialog is closed before the world map plays the unlock animation.
			CloseDialog();
			WorldMapController.instance.worldmap.AnimateUnlock();
		}
		else
		{
			string msg = string.Format(Lean.LeanLocalization.GetTranslationText("l0037"), Lean.LeanLocalization.GetTranslationText("l0039"));
			UICommonPopup.Open(msg, (ok) =>
			{
				if (ok)
				{
					UIMainControl.instance.OpenDialog((int)DialogIndex.SHOP);
				}
				UICommonPopup.Close();
            });
		}
	}

	public void Debug_AllClear()
	{
		UICommonPopup.Open("[DEBUG]All Stage Clear", (success) =>
			{
				if (success)
				{
					PlayerData.instance.levelStatus.Clear();
					int maxStageIdx = 0;
					foreach (StageData currentStageData in GameManager.stageData)
					{
						// Only stages with stageIdx above 0 get an entry, stored with levelidx one
						// lower than stageIdx and with all three missions cleared.
						if (currentStageData.stageIdx > 0)
						{
							LevelStatus _lv = new LevelStatus();
							_lv.chapteridx = currentStageData.chapterIdx;
							_lv.levelidx = currentStageData.stageIdx - 1;
							_lv.clearTime = 12.34f;
							_lv.isUnLock = true;
							_lv.mission = new MissionStatus[]
							{
								new MissionStatus() { isClear=true },
								new MissionStatus() { isClear=true },
								new MissionStatus() { isClear=true }
							};
							PlayerData.instance.levelStatus.Add(_lv);
							maxStageIdx++;
						}
					}

					// The last entry added is removed again, so the final stage is left uncleared.
					PlayerData.instance.levelStatus.RemoveAt(maxStageIdx - 1);
					PlayerData.instance.openLevelCount = PlayerData.instance.levelStatusCount;
					PlayerData.SaveData();

					// This counts the levels whose three missions are all cleared; the count is
					// reported to the perfect-clear achievement below.
					int perfectLevelCount = 0;
					PlayerData.instance.levelStatus.ForEach(ls =>
					{
						if (ls.mission[0].isClear && ls.mission[1].isClear && ls.mission[2].isClear)
							perfectLevelCount++;
					});

					PlayerData.CharactorUnlockCheck();

					UISummary.instance.SummaryUpdate();

					PlayerData.setAchivementLog(ACHIVEMENT_TYPE.STAGE_CLEAR, PlayerData.instance.openLevelCount + 1);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.STAGE_CLEAR);

					PlayerData.setAchivementLog(ACHIVEMENT_TYPE.STAGE_PERFECT_CLEAR, perfectLevelCount);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.STAGE_PERFECT_CLEAR);

					UpdatePlayerData();
				}
				UICommonPopup.Close();
			}
		);
	}
	public void Debug_Reset()
	{
		UICommonPopup.Open("[DEBUG]Reset Game", (success) =>
			{
				if (success)
				{
					PlayerData.instance.Gold = 0;
					PlayerData.instance.Moonstone = 0;
					PlayerData.instance.Post = GameManager.MAXIMUM_STAMP;
					PlayerData.instance.PremiumPostEndTime = 0;
					PlayerData.instance.LastPostUseTime = UnbiasedTime.Instance.Now().Ticks;
					PlayerData.instance.levelStatus.Clear();
					// The achievement log is replaced with 23 zero entries.
					PlayerData.instance.achivementDataLog = new List<int>(new int[23]);
					PlayerData.instance.achivementStatus.ForEach(ac => { ac.isAcceptReward = false; ac.isUnLock = false; });

					PlayerData.instance.currentCharUID = GameManager.DEFAULT_CHARACTER;
					// The default character is set as current and added to the owned list again,
					// and the unlock list is replaced with an empty one.
					PlayerData.instance.HaveCharactor.Add(GameManager.DEFAULT_CHARACTER);
					PlayerData.instance.UnlockCharactor = new List<ObscuredInt>();

					PlayerData.instance.openLevelCount = 0;
					PlayerData.SaveData();

					PlayerData.CharactorUnlockCheck();

					UISummary.instance.SummaryUpdate();

					UpdatePlayerData();
				}
				UICommonPopup.Close();
			}
		);
	}

    public void OnClickMoreGameBtn()
    {
		ValuePotionManager.TrackEvent("Ad", "More Game", "More Game", 0);
        OpenDialog((int)DialogIndex.MORE_GAME);
    }

    //쿠폰
    public void OnClickCouponBtn()
	{
		OpenDialog((int)DialogIndex.COUPON);
    }
    // You Tube
    public void OnClickYoutubeBtn()
    {
        // Opening the channel hides the button for good, because PlayerData.isViewYouTube is then
        // set and Start only shows the button while it is unset.
        Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        YouTubeBtnRoot.SetActive(false);
        PlayerData.isViewYouTube = true;
    }
    // 평가하기
    public void OnClickRatingBtn()
    {
        // iPhone builds open the App Store page and every other platform opens the Google Play
        // page; the button then hides the same way as the channel button.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID");
        else
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        
        RatingBtnRoot.SetActive(false);
        PlayerData.isViewRating = true;
    }
 
    /// <summary>
    /// Static, so it survives scene reloads. It flips between 0 and 1 on every accepted call, which
    /// swaps which ad source is tried first.
    /// </summary>
    public static int openRewardSeq = 0;
    public void OpenRewardADPopup()
    {
        if (isProgress) return;

		ValuePotionManager.TrackEvent("Ad", "offerwall", "offerwall", 0);

        // On 0 the offerwall is tried first and the tnk list second; on 1 the order is reversed.
        // If neither source is ready, nothing opens but the order still flips.
        if (openRewardSeq == 0)
        {
            openRewardSeq = 1;

            if (AdManager.Instance.isTabjoyContentsReady())
            {
                isProgress = true;

                nativePopupbg.SetActive(true);
                AdManager.Instance.ShowTapjoyOfferwall((success) =>
                {
                    isProgress = false;

                    if (success)
                    {
                        // After a successful offerwall close, both sources are checked for rewards
                        // after a 2 s delay; the reversed branch below waits 1 s.
                        LeanTween.delayedCall(2f, () => 
                        {
                            HashSet<string> adTypes = new HashSet<string>();
                            adTypes.Add("tapjoy");
                            adTypes.Add("tnk");
                            RewardSelectableAds(adTypes, needShowPopup: true);
                        });
                    }
                    else
                    {
                        nativePopupbg.SetActive(false);
                    }
                });
            }
            else if (TnkEventHandler.isPublishState)
            {
                nativePopupbg.SetActive(true);
                
                isProgress = true;
                AdManager.Instance.ShowTnkRewardAdList();
                // The tnk list gives no close callback here, so CheckTNKClose polls for the close
                // and then rewards.
                StartCoroutine(CheckTNKClose());
            }
        }
        else
        {
            openRewardSeq = 0;
            if (TnkEventHandler.isPublishState)
            {
                nativePopupbg.SetActive(true);
                isProgress = true;
                AdManager.Instance.ShowTnkRewardAdList();
                StartCoroutine(CheckTNKClose());
            }
            else if (AdManager.Instance.isTabjoyContentsReady())
            {
                isProgress = true;

                nativePopupbg.SetActive(true);
                AdManager.Instance.ShowTapjoyOfferwall((success) =>
                {
                    isProgress = false;

                    if (success)
                    {
                        LeanTween.delayedCall(1.0f, () =>
                        {
                            HashSet<string> adTypes = new HashSet<string>();
                            adTypes.Add("tapjoy");
                            adTypes.Add("tnk");
                            RewardSelectableAds(adTypes, needShowPopup : true);
                        });
                    }
                    else
                    {
                        nativePopupbg.SetActive(false);
                    }
                });
            }
        }
    }

    public IEnumerator CheckTNKClose()
    {
        // Waits 1 s first, then checks each frame until the tnk ad view is no longer visible.
        yield return new WaitForSeconds(1.0f);
        while (TnkAd.Plugin.Instance.isAdViewVisible())
        {
            yield return 0;
        }

        // isProgress is cleared before rewarding, so a new request can open while the reward
        // queries are still running.
        isProgress = false;
        
        HashSet<string> adTypes = new HashSet<string>();
        adTypes.Add("tapjoy");
        adTypes.Add("tnk");
        RewardSelectableAds(adTypes, needShowPopup: true);
    }
    /// <summary>
    /// Hides the popup background, refreshes the tnk state and then claims pending rewards from
    /// each requested source. Every granted amount is added to Moonstone, saved and announced in a
    /// popup whose OK button refreshes the counters.
    /// </summary>
    public void RewardSelectableAds(HashSet<string> adTypes, bool needShowPopup)
    {
        nativePopupbg.SetActive(false);

        // update tnk point balance for ad2appMigration
        AdManager.Instance.QueryTnkState();

        // async tapjoy & tnk amount reward.
        new Func<bool>(() =>
        {
            // The count starts at the number of requested sources, 0 to 2, and each callback takes
            // one off when its source finishes or has nothing to give.
            int handlerCount = (adTypes.Contains("tapjoy") ? 1 : 0) +(adTypes.Contains("tnk") ? 1 : 0);
            int totalQuantity = 0;

            if (adTypes.Contains("tapjoy"))
            {
                // for tapjoy
                AdManager.Instance.GetTapjoyCurrencyBalance((currencySuccess, quantity) =>
                {
                    // Only a successful balance query with a positive amount leads to a spend, and
                    // the whole balance is spent at once.
                    if (currencySuccess && 0 < quantity)
                    {
                        AdManager.Instance.SpendTapjoyCurrency(quantity, (spendSuccess) =>
                        {
                            if (spendSuccess)
                            {
                                handlerCount--;
                                totalQuantity += quantity;
                                // The tapjoy path grants only when its own decrement brings the
                                // shared count to 0 or below. Example: the tnk query reports 0
                                // first (count 2 to 1), then a 30 spend succeeds (1 to 0), so 30
                                // moonstones are granted.
                                if (needShowPopup && 0 >= handlerCount )
                                {
                                    string text = Lean.LeanLocalization.GetTranslationText("l0039");
                                    PlayerData.instance.Moonstone += totalQuantity;

                                    string msg_reward = string.Format(Lean.LeanLocalization.GetTranslationText("l0127")
                                    , text + " " + totalQuantity);

                                    PlayerData.SaveData();
                                    UICommonPopup.Open(msg_reward, (isOk)=> {
                                        UIMainControl.instance.UpdatePlayerData();
                                        UICommonPopup.Close();
                                    });
                                }
                            }
                            else
                            {
                                handlerCount--;
                            }
                        });
                    }
                    else
                    {
                        handlerCount--;
                    }
                });
            }

            if (adTypes.Contains("tnk"))
            {
                // for tnk
                TnkEventHandler.QueryCallBack = (point) => {
                    if (0 < point)
                    {
                        totalQuantity += point;
                        AdManager.Instance.PurchaseTnkItem(point);
                        TnkEventHandler.ReturnPurchaseCallBack = (currcost, seqid) => {
                            handlerCount--;
                            // A seqid of 0 or more grants the current shared total without
                            // checking handlerCount; a negative seqid only takes one off the
                            // count.
                            if (0 <= seqid)
                            {
                                string text = Lean.LeanLocalization.GetTranslationText("l0039");
                                PlayerData.instance.Moonstone += totalQuantity;
                                string msg_reward = string.Format(Lean.LeanLocalization.GetTranslationText("l0127"), text + " " + totalQuantity);
                                PlayerData.SaveData();
                                UICommonPopup.Open(msg_reward, (isOk) => {
                                    UIMainControl.instance.UpdatePlayerData();
                                    UICommonPopup.Close();
                                });
                            }
                        };
                    }
                    else
                    {
                        handlerCount--;
                    }
                };
                AdManager.Instance.QueryTnkPoint();
            }

            return true;
        })();
    }

    /// <summary>
    /// Returns true and starts the daily gift-box effect only when there are no stamps left and
    /// CheckDailyChanceTime allows it; otherwise it returns false.
    /// </summary>
    public bool checkDailyChance()
	{
		if (PlayerData.instance.Post <= 0 && PlayerData.instance.CheckDailyChanceTime)
		{
			giftBoxResultEffect.StartAction(UIGiftBoxType.DailyPostLack);
			return true;
		}
		return false;
	}
    public void MainMenuStart()
    {
        Init();
        ////***** 전면광고 *****/////
        isShowIntro = false;
		ValuePotionManager.OpenInterstitial("Main");
		WorldmapBonusMgr.InitWithDataRaw(Resources.Load<character_table>("table character"));
        //////////// 친구초대 되면 푸쉬해주는 거...
        if (Facebook.Unity.FB.IsLoggedIn && PlayerData.instance.isFirstData == false
            && PlayerData.noappfriends.Count > 0)
        {
            // The invite popup appears at most once every 12 hours, and lastStartInviteDate is
            // updated when it shows.
            if (PlayerData.lastStartInviteDate.AddHours(12) < System.DateTime.Now)
            {
                PlayerData.lastStartInviteDate = System.DateTime.Now;
                UIInvitePopup.Open(REQUEST_TYPE.Invite);
            }
        }
        // isFirstData is cleared only after the check above, so the first session with fresh data
        // never shows the invite.
        PlayerData.instance.isFirstData = false;
    }
}
