// Stand-in for the Tapjoy SDK (TapjoyUnity): connecting, content requests, the offerwall (shown, then dismissed) and the "MoonStone" balance answer on the next engine frame, as the device's callbacks do; the balance is TapjoyStandIn.Balance (0 unless a test sets it); calls are recorded and what the player would see is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public delegate void OnConnectFailureHandler();
        public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
        public delegate void OnGetCurrencyBalanceResponseFailureHandler(string error);
        public delegate void OnSpendCurrencyResponseHandler(string currencyName, int balance);
        public delegate void OnSpendCurrencyResponseFailureHandler(string error);

        public static event OnConnectSuccessHandler OnConnectSuccess;
        public static event OnConnectFailureHandler OnConnectFailure;
        public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
        public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
        public static event OnSpendCurrencyResponseHandler OnSpendCurrencyResponse;
        public static event OnSpendCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;

        public static bool IsConnected { get; internal set; }

        public static void Connect(string sdkKey)
        {
            TapjoyStandIn.Calls.Add("Connect");
            // The SDK key is ignored, and success depends only on TapjoyStandIn.ConnectSucceeds,
            // where the SDK connects with that key.
            TapjoyStandIn.Post(() =>
            {
                if (TapjoyStandIn.ConnectSucceeds) { IsConnected = true; OnConnectSuccess?.Invoke(); }
                else OnConnectFailure?.Invoke();
            });
        }

        public static void GetCurrencyBalance()
        {
            TapjoyStandIn.Calls.Add("GetCurrencyBalance");
            TapjoyStandIn.Post(() =>
            {
                if (IsConnected) OnGetCurrencyBalanceResponse?.Invoke(TapjoyStandIn.CurrencyName, TapjoyStandIn.Balance);
                else OnGetCurrencyBalanceResponseFailure?.Invoke("Not connected");
            });
        }

        public static void SpendCurrency(int amount)
        {
            TapjoyStandIn.Calls.Add("SpendCurrency " + amount);
            TapjoyStandIn.Post(() =>
            {
                if (!IsConnected) OnSpendCurrencyResponseFailure?.Invoke("Not connected");
                else if (amount < 0 || amount > TapjoyStandIn.Balance) OnSpendCurrencyResponseFailure?.Invoke("Balance too low");
                else { TapjoyStandIn.Balance -= amount; Debug.Log("[Tapjoy] spent " + amount + " " + TapjoyStandIn.CurrencyName); OnSpendCurrencyResponse?.Invoke(TapjoyStandIn.CurrencyName, TapjoyStandIn.Balance); }
            });
        }

        internal static void Reset()
        {
            IsConnected = false;
            OnConnectSuccess = null; OnConnectFailure = null;
            OnGetCurrencyBalanceResponse = null; OnGetCurrencyBalanceResponseFailure = null;
            OnSpendCurrencyResponse = null; OnSpendCurrencyResponseFailure = null;
        }
    }

    public class TJPlacement
    {
        public delegate void OnRequestSuccessHandler(TJPlacement placement);
        public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
        public delegate void OnContentShowHandler(TJPlacement placement);
        public delegate void OnContentDismissHandler(TJPlacement placement);

        public static event OnRequestSuccessHandler OnRequestSuccess;
        public static event OnRequestFailureHandler OnRequestFailure;
        public static event OnContentShowHandler OnContentShow;
        public static event OnContentDismissHandler OnContentDismiss;

        readonly string name;
        bool contentReady;
        TJPlacement(string name) { this.name = name; }

        public static TJPlacement CreatePlacement(string placementName)
        {
            TapjoyStandIn.Calls.Add("CreatePlacement " + placementName);
            return new TJPlacement(placementName);
        }

        public string GetName() { return name; }
        public bool IsContentReady() { return contentReady; }

        public void RequestContent()
        {
            TapjoyStandIn.Calls.Add("RequestContent " + name);
            TapjoyStandIn.Post(() =>
            {
                // Content counts as ready for any placement name as soon as the stub is connected,
                // with no server request as in the SDK.
                if (Tapjoy.IsConnected) { contentReady = true; OnRequestSuccess?.Invoke(this); }
                else OnRequestFailure?.Invoke(this, "Not connected");
            });
        }

        public void ShowContent()
        {
            TapjoyStandIn.Calls.Add("ShowContent " + name);
            if (!contentReady) return;
            contentReady = false;
            TapjoyStandIn.Post(() =>
            {
                Debug.Log("[Tapjoy] offerwall " + name + " shown and dismissed");
                OnContentShow?.Invoke(this);
                // Dismiss follows show in the same frame with no player action, where the SDK
                // raises it only when the player closes the content.
                OnContentDismiss?.Invoke(this);
            });
        }

        internal static void Reset() { OnRequestSuccess = null; OnRequestFailure = null; OnContentShow = null; OnContentDismiss = null; }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class TapjoyStandIn
    {
        public const string CurrencyName = "MoonStone";
        public static int Balance;
        public static bool ConnectSucceeds = true;
        public static readonly List<string> Calls = new List<string>();
        static readonly Queue<Action> pending = new Queue<Action>();
        static bool hooked;

        // Runs what is due now (the host and tests otherwise get it on the next Engine.Frame()).
        public static void RunPending()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
        }

        internal static void Post(Action a)
        {
            if (!hooked) { hooked = true; Engine.FramePump += RunPending; }
            pending.Enqueue(a);
        }

        public static void Reset()
        {
            Balance = 0; ConnectSucceeds = true; Calls.Clear(); pending.Clear();
            Tapjoy.Reset(); TJPlacement.Reset();
        }
    }
}
