// Stand-in for the Soomla Unity store (Soomla.Store): the catalogue from IStoreAssets; every purchase answers unpaid (cancelled) and gives nothing, unless a test's own call sets StoreStandIn.NextPurchaseSucceeds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        protected VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
        public string Name;
        public string Description;
        public string ItemId;
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
            if (purchaseType != null) purchaseType.AssociatedItem = this;
        }
        public PurchaseType PurchaseType;
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
        public int CurrencyAmount;
        public string CurrencyItemId;
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodItemIds) { Name = name; GoodItemIds = goodItemIds; }
        public string Name;
        public List<string> GoodItemIds;
    }

    public abstract class PurchaseType
    {
        public PurchasableVirtualItem AssociatedItem;
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
        public MarketItem MarketItem;
    }

    public class PurchaseWithVirtualItem : PurchaseType
    {
        public PurchaseWithVirtualItem(string targetItemId, int amount) { TargetItemId = targetItemId; Amount = amount; }
        public string TargetItemId;
        public int Amount;
    }

    public class MarketItem
    {
        /// <summary>
        /// The price text and currency code are fixed here to a dollar sign and USD, whereas the
        /// real Soomla MarketItem gets MarketPriceAndCurrency and MarketCurrencyCode from the store
        /// once market items are refreshed.
        /// </summary>
        public MarketItem(string productId, double price) { ProductId = productId; Price = price; MarketPriceAndCurrency = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); }
        public string ProductId;
        public double Price;
        public string MarketPriceAndCurrency;
        public string MarketCurrencyCode = "USD";
        public long MarketPriceMicros { get { return (long)Math.Round(Price * 1000000); } }
    }

    public class VirtualItemNotFoundException : Exception
    {
        public VirtualItemNotFoundException(string lookupBy, string lookupVal) : base("Virtual item was not found when searching with " + lookupBy + "=" + lookupVal) { }
    }

    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<PurchasableVirtualItem> OnItemPurchaseStarted = delegate { };
        public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
        public static Action<int> OnUnexpectedStoreError = delegate { };
    }

    public static class SoomlaStore
    {
        public static bool Initialized { get; private set; }
        public static bool Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            StoreEvents.OnSoomlaStoreInitialized?.Invoke();
            return true;
        }
    }

    public static class StoreInfo
    {
        static readonly List<VirtualItem> items = new List<VirtualItem>();
        internal static void SetStoreAssets(IStoreAssets assets)
        {
            items.Clear();
            items.AddRange(assets.GetCurrencies() ?? new VirtualCurrency[0]);
            items.AddRange(assets.GetGoods() ?? new VirtualGood[0]);
            items.AddRange(assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]);
        }
        public static VirtualItem GetItemByItemId(string itemId)
        {
            return items.FirstOrDefault(i => i.ItemId == itemId) ?? throw new VirtualItemNotFoundException("itemId", itemId);
        }
        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
        {
            return items.OfType<PurchasableVirtualItem>().FirstOrDefault(i => i.PurchaseType is PurchaseWithMarket m && m.MarketItem.ProductId == productId)
                ?? throw new VirtualItemNotFoundException("productId", productId);
        }
    }

    public static class StoreInventory
    {
        public static void BuyItem(string itemId) { BuyItem(itemId, ""); }
        public static void BuyItem(string itemId, string payload)
        {
            var pvi = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
            if (pvi == null) throw new VirtualItemNotFoundException("itemId", itemId);
            bool paid = StoreStandIn.NextPurchaseSucceeds;
            StoreStandIn.NextPurchaseSucceeds = false;
            StoreStandIn.Purchases.Add(new StoreStandIn.Purchase { ItemId = itemId, Payload = payload, Paid = paid });
            var market = pvi.PurchaseType as PurchaseWithMarket;
            if (market != null) StoreEvents.OnMarketPurchaseStarted?.Invoke(pvi);
            else StoreEvents.OnItemPurchaseStarted?.Invoke(pvi);
            // An unpaid purchase fires OnMarketPurchaseCancelled here even for a
            // PurchaseWithVirtualItem good; real Soomla pays such goods from the virtual balance,
            // with no market step, and throws InsufficientFundsException when the balance is too
            // low.
            if (!paid)
            {
                StoreEvents.OnMarketPurchaseCancelled?.Invoke(pvi);
                return;
            }
            if (market != null)
            {
                string orderId = "GPA.standin-" + StoreStandIn.Purchases.Count;
                string token = "standin-token-" + StoreStandIn.Purchases.Count;
                long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                string json = new Newtonsoft.Json.Linq.JObject { ["orderId"] = orderId, ["packageName"] = "standin", ["productId"] = market.MarketItem.ProductId,
                    ["purchaseTime"] = time, ["purchaseState"] = 0, ["developerPayload"] = payload ?? "", ["purchaseToken"] = token }.ToString(Newtonsoft.Json.Formatting.None);
                // The signature is left empty, unlike a Google Play purchase, whose purchase data
                // comes with a signature.
                var extra = new Dictionary<string, string> { { "originalJson", json }, { "signature", "" }, { "token", token }, { "orderId", orderId } };
                StoreEvents.OnMarketPurchase?.Invoke(pvi, payload, extra);
            }
            // This stub keeps no balances, so nothing is given; real Soomla adds the bought good,
            // or the pack's currency amount, to the inventory before OnItemPurchased fires.
            StoreEvents.OnItemPurchased?.Invoke(pvi, payload);
        }
    }

    // Test hooks and records of the stand-in (not part of the SDK). Only a test's own code may set NextPurchaseSucceeds; it applies to one purchase.
    public static class StoreStandIn
    {
        public class Purchase { public string ItemId, Payload; public bool Paid; }
        public static bool NextPurchaseSucceeds;
        public static readonly List<Purchase> Purchases = new List<Purchase>();
        public static void Reset() { NextPurchaseSucceeds = false; Purchases.Clear(); }
    }
}
