/*
 * Builds a Soomla store description from shop table rows: four fixed virtual currencies plus one
 * currency pack per row. Each row's item type picks the currency the pack grants. Its cost type
 * picks whether the pack is paid through the platform market or with one of the virtual
 * currencies. The getters return array copies of the lists filled in the constructor; goods,
 * categories and the non-consumable list are not filled here.
 */
using UnityEngine;
using System.Collections.Generic;

using Soomla.Store;

public class TestStoreAsset : IStoreAssets {

	public static VirtualCurrency STAMP_CURRENCY = new VirtualCurrency("Stamp","",CURRENCY_STAMP_ITEM_ID);
	public const string CURRENCY_STAMP_ITEM_ID = "currency_stamp";

	public static VirtualCurrency STAMP_PREMIUM_CURRENCY = new VirtualCurrency("Stamp","",CURRENCY_STAMP_PREMIUM_ITEM_ID);
	public const string CURRENCY_STAMP_PREMIUM_ITEM_ID = "currency_stamp_premium";

	public static VirtualCurrency GOLD_CURRENCY = new VirtualCurrency("Gold","",CURRENCY_GOLD_ITEM_ID);
	public const string CURRENCY_GOLD_ITEM_ID = "currency_gold";
	
	public static VirtualCurrency MOONSTONE_CURRENCY = new VirtualCurrency("Moonstone","",CURRENCY_MOONSTONE_ITEM_ID);
	public const string CURRENCY_MOONSTONE_ITEM_ID = "currency_moonstone";
	
	public List<VirtualCurrency> currencies = new List<VirtualCurrency> ();
	public List<VirtualGood> goods = new List<VirtualGood> ();
	public List<VirtualCurrencyPack> currencyPacks = new List<VirtualCurrencyPack> ();
	public List<VirtualCategory> categories = new List<VirtualCategory>();
	public List<LifetimeVG> nonConsumables = new List<LifetimeVG>();

	public TestStoreAsset(shop_tableData[] data) {
		currencies.AddRange (new VirtualCurrency[] {STAMP_CURRENCY, STAMP_PREMIUM_CURRENCY, GOLD_CURRENCY, MOONSTONE_CURRENCY});

		foreach (shop_tableData d in data) {
			PurchaseType purchaseType = null;
			string reward_type = null;

			if (d.Item_type == ITEM_TYPE.GOLD) {
				reward_type = CURRENCY_GOLD_ITEM_ID;
			} else if (d.Item_type == ITEM_TYPE.STAMP) {
				if (d.Reward_type == REWARD_TYPE.NORMAL) {
					reward_type = CURRENCY_STAMP_ITEM_ID;
				} else {
					reward_type = CURRENCY_STAMP_PREMIUM_ITEM_ID;
					d.Reward = d.Reward * 86400;
				}
			} else if (d.Item_type == ITEM_TYPE.STONE) {
				reward_type = CURRENCY_MOONSTONE_ITEM_ID;
			}

			// An item or cost type that matches no branch leaves reward_type or purchaseType null,
			// and the pack is still built with that null.
			if (d.Cost_type == COST_TYPE.CASH) {
				purchaseType = new PurchaseWithMarket (Item.GetMarketString(d.Uid), d.Cost);
			} else if (d.Cost_type == COST_TYPE.GOLD) {
				purchaseType = new PurchaseWithVirtualItem (CURRENCY_GOLD_ITEM_ID, (int)d.Cost);
			} else if (d.Cost_type == COST_TYPE.STONE) {
				purchaseType = new PurchaseWithVirtualItem (CURRENCY_MOONSTONE_ITEM_ID, (int)d.Cost);
			} else if (d.Cost_type == COST_TYPE.STAMP) {
				purchaseType = new PurchaseWithVirtualItem (CURRENCY_STAMP_ITEM_ID, (int)d.Cost);
			}

			// The row's Id becomes the pack name and its Uid, as text, the item id.
			currencyPacks.Add( new VirtualCurrencyPack (d.Id, string.Empty, d.Uid.ToString(), d.Reward, reward_type, purchaseType));
		}
	}

	public int GetVersion() {
		return 0;
	}

	public VirtualCurrency[] GetCurrencies() {
		return currencies.ToArray ();
	}

	public VirtualGood[] GetGoods() {
		return goods.ToArray ();
	}

	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return currencyPacks.ToArray ();
	}

	public VirtualCategory[] GetCategories()
	{
		return categories.ToArray ();
	}

	public LifetimeVG[] GetNonConsumableItems()
	{
		return nonConsumables.ToArray ();
	}
}
