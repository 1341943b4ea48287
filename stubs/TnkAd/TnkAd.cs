// Stand-in for the Tnk offerwall plugin (TnkAd): the ad list opens and closes at once; points, purchases and the publish state answer the named handler object's TnkAd.EventHandler on the next engine frame, as the device's messages do; points are TnkStandIn.Points (0 unless a test sets them); calls are recorded and what the player would see is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TnkAd
{
    public class EventHandler : MonoBehaviour
    {
        public string handlerName;
        public virtual void onClose(int type) { }
        public virtual void onReturnQueryPoint(int point) { }
        public virtual void onReturnPurchaseItem(long curPoint, long seqId) { }
        public virtual void onReturnQueryPublishState(int state) { }
    }

    public class Plugin
    {
        static Plugin instance;
        public static Plugin Instance { get { return instance ?? (instance = new Plugin()); } }
        bool adViewVisible;

        public void initInstance() { TnkStandIn.Calls.Add("initInstance"); }
        public void setUserName(string userName) { TnkStandIn.Calls.Add("setUserName " + userName); }

        public void queryPublishState(string handlerName)
        {
            TnkStandIn.Calls.Add("queryPublishState");
            TnkStandIn.Post(handlerName, h => h.onReturnQueryPublishState(TnkStandIn.PublishState));
        }

        public void queryPoint(string handlerName)
        {
            TnkStandIn.Calls.Add("queryPoint");
            TnkStandIn.Post(handlerName, h => h.onReturnQueryPoint(TnkStandIn.Points));
        }

        public void purchaseItem(int cost, string itemName, string handlerName)
        {
            TnkStandIn.Calls.Add("purchaseItem " + cost + " " + itemName);
            TnkStandIn.Post(handlerName, h =>
            {
                if (cost < 0 || cost > TnkStandIn.Points) { h.onReturnPurchaseItem(TnkStandIn.Points, -1); return; }
                TnkStandIn.Points -= cost;
                Debug.Log("[Tnk] bought " + itemName + " for " + cost + " points");
                h.onReturnPurchaseItem(TnkStandIn.Points, ++TnkStandIn.LastSeqId);
            });
        }

        public void popupAdList(string title, string handlerName)
        {
            TnkStandIn.Calls.Add("popupAdList " + title);
            adViewVisible = true;
            Debug.Log("[Tnk] ad list \"" + title + "\" shown and closed");
            TnkStandIn.Post(handlerName, h => { adViewVisible = false; h.onClose(0); }, () => adViewVisible = false);
        }

        public bool isAdViewVisible() { return adViewVisible; }

        internal void Reset() { adViewVisible = false; }
    }

    // Test hooks and records of the stand-in (not part of the SDK).
    public static class TnkStandIn
    {
        public static int Points;
        public static int PublishState = 1;
        public static long LastSeqId;
        public static readonly List<string> Calls = new List<string>();
        static readonly Queue<Action> pending = new Queue<Action>();
        static bool hooked;

        // Runs what is due now (the host and tests otherwise get it on the next Engine.Frame()).
        public static void RunPending()
        {
            for (int n = pending.Count; n > 0 && pending.Count > 0; n--) pending.Dequeue()();
        }

        // A message to the handler object by name, dropped (after `always`) when no such object is there, as on the device.
        internal static void Post(string handlerName, Action<EventHandler> message, Action always = null)
        {
            if (!hooked) { hooked = true; Engine.FramePump += RunPending; }
            pending.Enqueue(() =>
            {
                always?.Invoke();
                var go = GameObject.Find(handlerName);
                var handler = go != null ? go.GetComponent<EventHandler>() : null;
                if (handler != null) message(handler);
                else Debug.LogWarning("TnkAd: no handler object named " + handlerName);
            });
        }

        public static void Reset() { Points = 0; PublishState = 1; LastSeqId = 0; Calls.Clear(); pending.Clear(); Plugin.Instance.Reset(); }
    }
}
