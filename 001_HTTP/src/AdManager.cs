using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Advertisements;
using TnkAd;

#pragma warning disable

/// <summary>
/// Singleton owning every ad network integration: AdMob and InMobi interstitials, the AdMob banner,
/// rewarded video across Unity Ads, AdColony and Vungle, and the Tapjoy and Tnk offerwalls. Access
/// it through Instance.
/// </summary>
public class AdManager : MonoBehaviour
{
	private static AdManager _instance;

    private int currentBanner = 0;


    #region full banner AdColony AdMob

    public static Action onDismissCallback;

	//인모비 전면광고 추가 전에는 0 지금은 10
	public static int FullAdShowCount = 10;
    //for InMobi
    private bool InMobi_isLoad;

    //for admob
    private BannerView bannerView;
    private InterstitialAd interstitial;

    #region admob block
    private bool bannerShowing = false;
    private bool shouldShow = false;
    private bool canShow = false;
    private bool adRequesting = false;


    private bool bannerShowing_full = false;
    private bool shouldShow_full = false;
    private bool canShow_full = false;
    private bool adRequesting_full = false;
    #endregion



    #endregion



    #region Tapjoy
    bool isTapjoyReadyContents;
    bool isTapjoyRequesting = false;
    TapjoyUnity.TJPlacement createdPlacement;
    #endregion


    #region unity video AD AdClony Vungle
    private string adMobUnitId = "YOUR_ADMOB_BANNER_UNIT_ID";

    private string adMobUnitIdFull = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";


    /// <summary>
    /// adcolony
    /// </summary>
    private string[] AdColonyZoneIds = { "YOUR_ADCOLONY_ZONE_ID" };

    /// <summary>
    /// Static flag that is true while a rewarded video started by this class is playing.
    /// </summary>
    public static bool isUVAADShow = false; // 광고재생완료 여부 확인 변수


    #endregion

    public static int GetSDKLevel()
    {

        // Reads the Android API level through JNI, so this only works on an Android device.
        using (var version = new AndroidJavaClass("android.os.Build$VERSION"))

        {

            return version.GetStatic<int>("SDK_INT");

        }

    }


    // Property for the singleton instance
    public static AdManager Instance
    {
        get
        {
            // Created on first access and kept across scene loads. Unity then runs Start on the
            // new component, which initializes every SDK.
            if (!_instance)
            {
                // Instantiate a new GameObject with the name of the type
                // of this class if the instance doesn't exist already.

                // Create a new object and attach the type of this class as
                // a component, and then store a reference to that component
                // in the _instance variable.

                GameObject obj = new GameObject(typeof(AdManager).Name);
                DontDestroyOnLoad(obj);
                _instance = obj.AddComponent<AdManager>();

            }


            // Return the instance.
            return _instance;
        }
	}

    public void Init()
    {
    }



    #region full banner AdColony AdMob

    //  return true only when all of full banner is ready
    public bool ReadyToStadyFullBanner()
    {
        // Returns true when at least one of AdMob or InMobi has an interstitial ready. Each
        // network that is not ready gets a new load request as a side effect.
        bool ret = false;

        if (isInMobiFull_Ready())
        {
            ret = true;
        }
        else
        {

            InMobiAndroid.loadInterstitial(1451608028891, "Default Interstitial Placement", null, null);
        }

        // interstitial is created in InitAdmob, so this method and ShowFullBanner require
        // InitAdmob to have run first.
        if (interstitial.IsLoaded())
        {
            ret = true;
        }
        else
        {
            interstitial.LoadAd(createAdRequest_full());
        }

        return ret;
    }



    //
    public void ShowFullBanner(Action onDismiss = null)
    {

        // In the editor no ad SDK is available, so the callback runs at once without being stored.
        if (Application.platform == RuntimePlatform.OSXEditor||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            onDismiss?.Invoke();
            return;
        }
        // Stored statically, so only one pending callback is kept. A second call before dismissal
        // replaces the first.
        AdManager.onDismissCallback = onDismiss;
        // currentBanner alternates which interstitial network is preferred: 0 tries AdMob first, 1
        // tries InMobi first. It flips after every call, even when the fallback network or neither
        // network was used.
        if (currentBanner == 0)
        {
            if (interstitial.IsLoaded())
            {
                interstitial.Show();

            }
            else if (isInMobiFull_Ready())
            {
                InMobiAndroid.showInterstitial("Default Interstitial Placement");
            }
            else
            {
                // With nothing loaded, the dismiss path runs straight away so the caller's
                // callback still fires.
                OnDismissFullBanner();
            }

            currentBanner = 1;
        }
        else if (currentBanner == 1)
        {
            if (isInMobiFull_Ready())
            {
                InMobiAndroid.showInterstitial("Default Interstitial Placement");

            }
            else if (interstitial.IsLoaded())
            {
                interstitial.Show();
            }
            else
            {
                OnDismissFullBanner();
            }

            currentBanner = 0;

        }


    }



    /// <summary>
    /// delegate of full ad
    /// </summary>
    public void OnDismissFullBanner()
    {
        // Without a pending callback nothing happens here, and no reload is started either.
        if (onDismissCallback != null)
        {
            // The callback is queued on LateUpdaterArg1 instead of running inside the network's
            // close event. Ads are reloaded before the callback runs. The callback is taken and
            // cleared here, so later dismiss events from either network do not run it again and
            // a callback stored meanwhile by another ShowFullBanner is kept for its own dismiss.
            Action dismissCallback = onDismissCallback;
            onDismissCallback = null;
            LateUpdaterArg1.Instance.AddAction( (s) =>
            {
                this.ReadyToStadyFullBanner();
                dismissCallback();
            } , null);
           
           
        }
    }
    #endregion



    #region InMobi
    /// <summary>
    /// InMobi
    /// </summary>
    public void initInMobi()
    {
        InMobiAndroidManager.onDismissInterstitialScreenEvent += OnDismissFullBanner;


        InMobiAndroidManager.Instance.Init();

        Dictionary<string, string> consentDictionary = new Dictionary<string, string>();
        InMobiAndroid.init("YOUR_INMOBI_ACCOUNT_ID", consentDictionary);


        InMobiAndroidManager.onInterstitialLoadedEvent += () =>
        {
            InMobi_isLoad = true;
        };
        InMobiAndroidManager.onInterstitialFailedEvent += (error) =>
        {
            InMobi_isLoad = false;
        };

        // A dismissed InMobi screen clears the flag and starts loading the next interstitial.
        InMobiAndroidManager.onDismissBannerScreenEvent += () =>
        {
            InMobi_isLoad = false;

            InMobiAndroid.loadInterstitial(1451608028891, "Default Interstitial Placement", null, null);
        };



    }

    public void InMobiFull_Show()
    {
        InMobiAndroid.showInterstitial("Default Interstitial Placement");
    }

    public bool isInMobiFull_Ready()
    {
        // The SDK state is only queried after the loaded event has set the flag. Before that, or
        // after a failure, this returns false.
        if (InMobi_isLoad)
        {
            return InMobiAndroid.getInterstitialState("Default Interstitial Placement");
        }
        else
        {
            return InMobi_isLoad;
        }

    }
    #endregion

    #region AdMob
    /// <summary>
    /// True once InitAdmob has created the banner view.
    /// </summary>
    public bool IsAdmobInit { get { return bannerView != null; } }

    private void Awake()
    {
    }

    public void InitAdmob()
    {
        bannerView = new BannerView(adMobUnitId, AdSize.Banner, AdPosition.Top);
        bannerView.OnAdLoaded += (object sender, EventArgs args) =>
        {
            canShow = true;
            adRequesting = false;
        };

        bannerView.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            canShow = false;
            adRequesting = false;
        };
        // The banner stays hidden until AdMob_Banner_Show(true) is called after a successful load.
        bannerView.Hide();
        admob_newInterstital();
    }


    private void admob_newInterstital()
    {
        // create an interstitial
        interstitial = new InterstitialAd(adMobUnitIdFull);

        // register for full screen events
        interstitial.OnAdClosed += (object sender, System.EventArgs args) =>
        {
            OnDismissFullBanner();
        };
    }
    #endregion



    #region banner

    public void AdMob_Banner_Show(bool show)
    {
        shouldShow = show;

        if (show)
        {
            // The banner appears only once a load has succeeded. Before that, the call leaves it
            // hidden and only records the request.
            if (canShow)
            {
                ValuePotionManager.TrackEvent("Ad", "Top", "Top");
                bannerView.Show();
                bannerShowing = true;
            }
        }
        else
        {
            bannerView.Hide();
            bannerShowing = false;
        }
	}

    public void AdMob_Banner_Full_Show(bool show)
    {
        shouldShow_full = show;
    }


    #endregion



    #region Unity Video ADS

    private bool initUnityAD()
    {
        // Unity Ads is initialized only from API level 17 upward. The return value tells whether
        // it was.
        if (GetSDKLevel() < 17) {
        } else
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
            return true;
        }

        return false;
	}

    #endregion


    #region AdColony

    private void initAdColony()
    {
        AdColony.Configure("2.0.0", "YOUR_ADCOLONY_APP_ID", AdColonyZoneIds);

        

    }

    #endregion



    #region Vungle


    private void initVungle()
    {
        Vungle.setLogEnable(true);

        if (vungleLogHandler == null)
        {
            vungleLogHandler = (obj) =>
            {
            };
        }
        Vungle.onLogEvent += vungleLogHandler;

        Vungle.init("YOUR_VUNGLE_ANDROID_APP_ID", "YOUR_VUNGLE_IOS_APP_ID", string.Empty);

        // 광고 화면 표시 방향 설정 후 시작.
        VungleAndroid.setAdOrientation(VungleAdOrientation.Portrait);

    }
    #endregion



    #region Tapjoy

    void requestTapjoyContents(Action<bool> resultHandler = null)
    {
        TapjoyUnity.TJPlacement.OnRequestSuccessHandler requestSuccessHandler = null;
        TapjoyUnity.TJPlacement.OnRequestFailureHandler requestFailureHandler = null;

        // The handlers are one-shot: whichever of success or failure fires first removes both. The
        // events are static, so a response for any placement completes this request.
        requestSuccessHandler = (p) =>
       {
           // 이벤트 리스너 삭제
           TapjoyUnity.TJPlacement.OnRequestSuccess -= requestSuccessHandler;
           TapjoyUnity.TJPlacement.OnRequestFailure -= requestFailureHandler;

           if (resultHandler != null)
               resultHandler(true);
           isTapjoyRequesting = false;
       };

        // Placement의 RequestContent를 성공했을 때 이벤트 리스너 등록
        TapjoyUnity.TJPlacement.OnRequestSuccess += requestSuccessHandler;

        requestFailureHandler = (p, s) =>
       {
           // 이벤트 리스너 삭제
           TapjoyUnity.TJPlacement.OnRequestSuccess -= requestSuccessHandler;
           TapjoyUnity.TJPlacement.OnRequestFailure -= requestFailureHandler;

           if (resultHandler != null)
               resultHandler(false);
           isTapjoyRequesting = false;
       };

        // Placement의 RequestContent를 실패했을 때 이벤트 리스너 등록
        TapjoyUnity.TJPlacement.OnRequestFailure += requestFailureHandler;

        // placement가 없으면 라이브러리가 미리 함수를 호출하지 못하도록 예외처리
        if (createdPlacement == null)
            createdPlacement = TapjoyUnity.TJPlacement.CreatePlacement("MainMenu");

        // placement를 통한 컨텐츠 request
        createdPlacement.RequestContent();

        // Stays true until one of the handlers above runs. ShowTapjoyOfferwall reports false while
        // it is set.
        isTapjoyRequesting = true;
    }

    void initTapjoy(Action<bool> resultHandler = null)
    {
        // 연결이 되어 있으면 바로 request 진행
        if (TapjoyUnity.Tapjoy.IsConnected)
        {
            requestTapjoyContents((isRequestSuccess) =>
            {
                // request 성공하면 Offerwall 컨텐츠 준비 상태 유지
                if (isRequestSuccess)
                {
                    isTapjoyReadyContents = true;
                    if (resultHandler != null)
                        resultHandler(true);
                }
                // request 실패하면 Offerwall 컨텐츠 준비 상태 아님
                else
                {
                    isTapjoyReadyContents = false;
                    if (resultHandler != null)
                        resultHandler(false);
                }
            });
        }

        // 미연결 상태면 연결 시도 후 request
        else
        {
            TapjoyUnity.Tapjoy.OnConnectFailureHandler connectFailureHandler = null;
            TapjoyUnity.Tapjoy.OnConnectSuccessHandler connectSuccessHandler = null;

            connectSuccessHandler = () =>
           {
               // 이벤트 리스너 삭제
               TapjoyUnity.Tapjoy.OnConnectSuccess -= connectSuccessHandler;
               TapjoyUnity.Tapjoy.OnConnectFailure -= connectFailureHandler;

               requestTapjoyContents((isRequestSuccess) =>
               {
                   // request 성공하면 Offerwall 컨텐츠 준비 상태 유지
                   if (isRequestSuccess)
                   {
                       isTapjoyReadyContents = true;
                       if (resultHandler != null)
                           resultHandler(true);
                   }
                   // request 실패하면 Offerwall 컨텐츠 준비 상태 아님
                   else
                   {
                       isTapjoyReadyContents = false;
                       if (resultHandler != null)
                           resultHandler(false);
                   }
               });
           };
            // connect를 성공했을 시 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnConnectSuccess += connectSuccessHandler;

            connectFailureHandler = () =>
           {
               // 이벤트 리스너 삭제
               TapjoyUnity.Tapjoy.OnConnectSuccess -= connectSuccessHandler;
               TapjoyUnity.Tapjoy.OnConnectFailure -= connectFailureHandler;

               // connect 실패하면 request는 진행되지 않으므로 Offerwall 컨텐츠 준비 상태 아님
               isTapjoyReadyContents = false;

               if (resultHandler != null)
                   resultHandler(false);
           };
            // connect를 실패했을 시 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnConnectFailure += connectFailureHandler;

            TapjoyUnity.Tapjoy.Connect("YOUR_TAPJOY_SDK_KEY");
        }
    }

    public bool isTabjoyContentsReady()
    {
        return (createdPlacement != null && createdPlacement.IsContentReady());

    }

    public void ShowTapjoyOfferwall(Action<bool> resultHandler)
    {
        // resultHandler is called without a null check, so it must not be null.
        Func<bool> showContentClosure = () =>
       {
           TapjoyUnity.TJPlacement.OnContentDismissHandler contentDismissHandler = null;

           contentDismissHandler = (p) =>
          {
              // 이벤트 리스너 삭제
              TapjoyUnity.TJPlacement.OnContentDismiss -= contentDismissHandler;

              // 이전 컨텐츠는 재사용 불가이므로 다시 request
              isTapjoyReadyContents = false;
              requestTapjoyContents();

              // Success is reported on dismissal, not when the offerwall opens.
              resultHandler(true);
          };

            // offerwall을 콘텐츠가 종료됐을 때 이벤트 리스너 등록
            TapjoyUnity.TJPlacement.OnContentDismiss += contentDismissHandler;
            // TJPlacement_OnContentShow removes this on the first show, so repeated calls do not
            // pile up subscriptions.
            TapjoyUnity.TJPlacement.OnContentShow += TJPlacement_OnContentShow;
            // 준비된 offerwall 컨텐츠 출력
            createdPlacement.ShowContent();
           return true;
       };

        // 컨텐츠가 준비되지 않았고 connection도 안되어 있으면 initFunc 함수 호출, 실패하면 Offerwall 컨텐츠 준비 상태 아님
        // tapjoy 라이브러리 초기화를 하지 않으면 함수 호출시 오류가 발생할 수 있음.
        if (isTapjoyRequesting)
        {
            // A request already in flight makes the call fail at once instead of starting a second
            // one.
            resultHandler(false);
        }
        else if (isTapjoyReadyContents == false)
        {
            // Without ready content, this connects if needed, requests content, and shows it only
            // when that succeeds.
            initTapjoy((isSuccess) => {
                if (isSuccess)
                {

                    showContentClosure();
                }
                else
                {
                    resultHandler(false);
                }

            });
        }
        else
        {
            showContentClosure();
        }


    }

    void TJPlacement_OnContentShow(TapjoyUnity.TJPlacement placement)
    {
        // 컨텐츠가 보일 때 이벤트 리스너 삭제
        TapjoyUnity.TJPlacement.OnContentShow -= TJPlacement_OnContentShow;
    }


    public void GetTapjoyCurrencyBalance(Action<bool, int> resultHandler)
    {
        // resultHandler is called without a null check in every path.
        Func<bool> getCurrencyBalanceClosure = () =>
       {
           TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseHandler getCurrencyBalanceResponseHandler = null;
           TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailureHandler getCurrencyBalanceResponseFailureHandler = null;

           getCurrencyBalanceResponseHandler = (currencyName, balance) =>
          {
              // 이벤트 리스터 삭제
              TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= getCurrencyBalanceResponseHandler;
              TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= getCurrencyBalanceResponseFailureHandler;

              // Tapjoy의 currency는 복수개 등록할 수 있는데 각각의 currency는 name이 다름.
              // 각 어플리케이션 별 Tapjoy 컨퍼런스 UI를 확인해서 currency name을 체크해서 반환
              if (currencyName.Equals("MoonStone"))
              {
                  // Only the MoonStone currency yields a balance. Any other name, like a failure,
                  // reports false with -1.
                  resultHandler(true, balance);
              }
              else
              {
                  resultHandler(false, -1);
              }
          };
            // getCurrencyBalance 함수를 성공했을 때 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse += getCurrencyBalanceResponseHandler;

            getCurrencyBalanceResponseFailureHandler = error =>
           {
               // 이벤트 리스터 해제
               TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponse -= getCurrencyBalanceResponseHandler;
               TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure -= getCurrencyBalanceResponseFailureHandler;

               resultHandler(false, -1);
           };
            // getCurrencyBalance 함수를 실패했을 때 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnGetCurrencyBalanceResponseFailure += getCurrencyBalanceResponseFailureHandler;

            TapjoyUnity.Tapjoy.GetCurrencyBalance();
            return true;
       };

        // connection이 되어 있지 않으면 initFunc 함수 호출, 실패하면 false, -1 반환。
        // tapjoy 라이브러리 초기화를 하지 않으면 함수 호출시 오류가 발생할 수 있음.
        if (TapjoyUnity.Tapjoy.IsConnected == false)
        {
            initTapjoy((isSuccess) => {
                if (isSuccess)
                {
                    getCurrencyBalanceClosure();
                }
                else
                {
                    resultHandler(false, -1);
                }
            });
        }
        else
        {
            getCurrencyBalanceClosure();
        }
    }

    /// tapjoy에서 설정한 currency의 양을 quantity만큼 감소
    public void SpendTapjoyCurrency(int quantity, Action<bool> resultHandler)
    {
        Func<bool> spendCurrencyClosure = () =>
       {
           TapjoyUnity.Tapjoy.OnSpendCurrencyResponseHandler spendCurrencyResponseHandler = null;
           TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailureHandler spendCurrencyResponseFailureHandler = null;

           spendCurrencyResponseHandler = (currencyName, balance) =>
          {
              // 이벤트 리스너 삭제
              TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= spendCurrencyResponseHandler;
              TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= spendCurrencyResponseFailureHandler;

              // Tapjoy의 currency는 복수개 등록할 수 있는데 각각의 currency는 name이 다름.
              // 각 어플리케이션 별 Tapjoy 컨퍼런스 UI를 확인해서 currency name을 체크해서 반환
              if (currencyName.Equals("MoonStone"))
              {
                  // Success means the response named MoonStone. The returned balance is not passed
                  // on.
                  resultHandler(true);
              }
              else
              {
                  resultHandler(false);
              }
          };
            // spendCurrency 함수를 성공했을 때 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnSpendCurrencyResponse += spendCurrencyResponseHandler;

            spendCurrencyResponseFailureHandler = error =>
           {
               // 이벤트 리스너 삭제
               TapjoyUnity.Tapjoy.OnSpendCurrencyResponse -= spendCurrencyResponseHandler;
               TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure -= spendCurrencyResponseFailureHandler;

               resultHandler(false);
           };

            // spendCurrency 함수를 실패했을 때 이벤트 리스너 등록
            TapjoyUnity.Tapjoy.OnSpendCurrencyResponseFailure += spendCurrencyResponseFailureHandler;

            // quantity goes to Tapjoy as given; no range check is made here.
            TapjoyUnity.Tapjoy.SpendCurrency(quantity);
            return true;
       };

        // connection이 되어 있지 않으면 initFunc 함수 호출, 실패하면 false 반환。
        // tapjoy 라이브러리 초기화를 하지 않으면 함수 호출시 오류가 발생할 수 있음.
        if (TapjoyUnity.Tapjoy.IsConnected == false)
        {
            initTapjoy((isSuccess) => {

                if (isSuccess)
                {
                    spendCurrencyClosure();
                }
                else
                {
                    resultHandler(false);
                }
            });
        }
        else
        {
            spendCurrencyClosure();
        }
    }



    #endregion





    #region TnkOffer
    public void initTnk()
    {
        // 앱 내에 있는 AndroidManifest.xml 파일의 Application의 항목에
        // android:name="com.tnkfactory.ad.TnkApplication" 를 추가했으면 이 메소드 호출은 없어도 됨. (Unity Iphone 은 해당 없음)
        TnkAd.Plugin.Instance.initInstance();

        // UserName을 deviceuniqueldenfier로 설정함.
        TnkAd.Plugin.Instance.setUserName(SystemInfo.deviceUniqueIdentifier);

        // 참여 완료 가능한 캠페인 정보 조회
        TnkAd.Plugin.Instance.queryPublishState("tnkhandler");
    }

    // Tnk ad 출력
    public void ShowTnkRewardAdList(string title = null)
    {
        TnkAd.Plugin.Instance.popupAdList(title ?? "Free MoonStone", "tnkhandler");
    }


    // PID 에 연결된 포인트 조회
    public void QueryTnkPoint()
    {
        TnkAd.Plugin.Instance.queryPoint("tnkhandler");
    }

    // 참가 완료 가능한 캠페인 정보 조회
    public void QueryTnkState()
    {
        TnkEventHandler.isPublishState = false;
        TnkAd.Plugin.Instance.queryPublishState("tnkhandler");
    }


    // 게임 내 아이템가 상품에 등록된 경우 구매 요청한 경우).
    public void PurchaseTnkItem(int cost)
    {
        TnkAd.Plugin.Instance.purchaseItem(cost, "moonstone", "tnkhandler");
    }

    #endregion





    IEnumerator Start()
    {
        // Each SDK is initialized on its own frame, in the order AdMob, InMobi, AdColony, Vungle,
        // Tapjoy, Tnk, Unity Ads.
        InitAdmob();
        yield return null;
        initInMobi();
        yield return null;
        initAdColony();

        yield return null;
        initVungle();
        yield return null;

        initTapjoy();
        yield return null;

        initTnk();
        yield return null;

        initUnityAD();
        yield return null;

        while (Application.isPlaying)
        {

            // Polls about every three seconds. A banner request is sent only while none is loaded
            // and none is outstanding. adRequesting is set by createAdRequest and cleared by the
            // load or failure event.
            if (IsAdmobInit==true && canShow == false && adRequesting == false)
            {
                bannerView.LoadAd(createAdRequest());
            }

            // Real time is used so the wait keeps running when Time.timeScale is zero.
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup < start + 3f)
            {
                yield return null;
            }


            yield return null;
        }
    }


    #region AdMob 함수들
    private AdRequest createAdRequest()
    {
        // Marks a banner request as outstanding. The Start loop sends no new request until the
        // load or failure event clears this flag.
        adRequesting = true;
        AdRequest.Builder builder = new AdRequest.Builder();
        return builder.Build();
    }
    AdRequest createAdRequest_full()
    {
        adRequesting_full = true;
        AdRequest.Builder builder = new AdRequest.Builder();
        return builder.Build();
    }
    #endregion




    #region 유니티 UAD 에드콜로니 및 벙글
    /// <summary>
    /// 비디오 광고 보상형 여부 확인 함수
    /// </summary>
    /// <param name="unityVideoID"></param>
    /// <returns></returns>
    public UVAReadyCode UVAIsReady(string unityVideoID = null)
    {
        // Always checks in the fixed order Unity Ads, AdColony, Vungle. The network it reports can
        // therefore differ from the one UVAShow plays when the rotation starts elsewhere. Fail
        // means none of the three is ready.
        if (unityVideoID == null)
        {
            unityVideoID = "rewardedVideoZone";
        }

        if (Advertisement.isInitialized && Advertisement.IsReady(unityVideoID))
        {
            return UVAReadyCode.UnityAds;
        }
        else if (AdColony.IsVideoAvailable(AdColonyZoneIds[0]))
        {
            return UVAReadyCode.AdColony;
        }
        else if (Vungle.isAdvertAvailable())
        {
            return UVAReadyCode.Vungle;
        }
        else
        {
            return UVAReadyCode.Fail;
        }
    }

    public enum UVAReadyCode
    {
        UnityAds = 0,
        AdColony = 1,
        Vungle = 2,
        Fail = 3
    }


    /// <summary>
    /// 비디오 광고 출력 시 재생할 광고 순서
    /// </summary>
    public int currentUVAOrder = 0;
    /// <summary>
    /// 비디오 광고 출력 함수
    /// </summary>
    /// <param name="cbResult"></param>
    /// <param name="unityVideoID"></param>
    public void UVAShow(Action<UVAResultCode> cbResult, string unityVideoID = null)
    {
        if (unityVideoID == null)
        {
            unityVideoID = "rewardedVideoZone";
        }

        // Rotation picks which network is tried first: order 0 starts with Unity Ads, 1 with
        // AdColony, 2 with Vungle, each falling back to the other two. Three calls in a row
        // therefore lead with Unity Ads, AdColony, Vungle, then Unity Ads again.
        switch (currentUVAOrder)
        {
            case 0:
                if (Advertisement.isInitialized && Advertisement.IsReady(unityVideoID))
                { ShowUnityAD(cbResult, unityVideoID); }
                else if (AdColony.IsVideoAvailable(AdColonyZoneIds[0]))
                { ShowAdColony(cbResult); }
                else if (Vungle.isAdvertAvailable())
                { ShowVungle(cbResult); }
                break;
            case 1:
                if (AdColony.IsVideoAvailable(AdColonyZoneIds[0]))
                { ShowAdColony(cbResult); }
                else if (Vungle.isAdvertAvailable())
                { ShowVungle(cbResult); }
                else if (Advertisement.isInitialized && Advertisement.IsReady(unityVideoID))
                { ShowUnityAD(cbResult, unityVideoID); }
                break;
            case 2:
                if (Vungle.isAdvertAvailable())
                { ShowVungle(cbResult); }
                else if (Advertisement.isInitialized && Advertisement.IsReady(unityVideoID))
                { ShowUnityAD(cbResult, unityVideoID); }
                else if (AdColony.IsVideoAvailable(AdColonyZoneIds[0]))
                { ShowAdColony(cbResult); }
                break;
            default:
                break;
        }
        // The order advances even when no network was ready. In that case nothing plays and
        // cbResult receives no result, so callers should check UVAIsReady first.
        currentUVAOrder++;
        if (currentUVAOrder >= 3)
            currentUVAOrder = 0;
    }
    #endregion



    #region 광고별 오퍼 월 출력 함수
    private static Action<string> vungleLogHandler;
    /// <summary>
    /// Vungle 트리거
    /// </summary>
    /// <param name="cbResult"></param>
    private static void ShowVungle(Action<UVAResultCode> cbResult)
    {
        // isUVAADShow stays true from the start of playback until the network reports the end.
        isUVAADShow = true;
        Action<AdFinishedEventArgs> onCallBack = null;
        onCallBack = (adFinishedEvtArgs) =>
       {
           isUVAADShow = false;
           // A full view or a tapped call to action both count as earned. The handler removes
           // itself, so each show gets exactly one result.
           cbResult(adFinishedEvtArgs.IsCompletedView || adFinishedEvtArgs.WasCallToActionClicked ? UVAResultCode.Success : UVAResultCode.Fail);
           Vungle.onAdFinishedEvent -= onCallBack;
       };
        Vungle.onAdFinishedEvent += onCallBack;

        // 벙글의 경우 showAd는 deprecated되므로 AdConfig 세팅 (Playback Orientation은 playAdWithOptions에서 적용 안됨.) 후 playAdWithOptions 함수로 광고 재생.
        var config = new Dictionary<string, object>();
        config.Add("orientation", VungleAdOrientation.Portrait);

        Vungle.playAdWithOptions(config);





    }

    /// <summary>
    /// AdClony 트리거
    /// </summary>
    /// <param name="cbResult"></param>
    /// <returns></returns>
    void ShowAdColony(Action<UVAResultCode> cbResult)
    {
        isUVAADShow = true;
        AdColony.VideoFinishedDelegate onCallBack = null;
        onCallBack = (isAdShown) =>
        {
            isUVAADShow = false;
            // The handler removes itself after the first finished event, so each show reports
            // once.
            cbResult(isAdShown ? UVAResultCode.Success : UVAResultCode.Fail);
            AdColony.OnVideoFinished -= onCallBack;
        };
        AdColony.OnVideoFinished += onCallBack;

        AdColony.ShowVideoAd(AdColonyZoneIds[0]);


    }

    /// <summary>
    /// 유니티 광고 트리거
    /// </summary>
    /// <param name="cbResult"></param>
    /// <param name="unityVideoID"></param>
    private static void ShowUnityAD(Action<UVAResultCode> cbResult, string unityVideoID)
    {
        isUVAADShow = true;
        Action<ShowResult> handleShowResult = (result) =>
        {
            isUVAADShow = false;
            // Only ShowResult.Finished counts as success; skipped and failed both report Fail. The
            // callback travels with ShowOptions, so no global event needs removing.
            cbResult(result == ShowResult.Finished ? UVAResultCode.Success : UVAResultCode.Fail);
        };
        ShowOptions so = new ShowOptions
        {
            resultCallback = handleShowResult
        };

        Advertisement.Show(unityVideoID, so);
    }
    #endregion


    /// <summary>
    /// Success means the player earned the reward.
    /// </summary>
    public enum UVAResultCode
    {
        Success = 0,
        Fail = 1,
        Finished = Success,
        Failed = Fail,
        Skipped = 2
    }
}
