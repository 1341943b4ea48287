/*
 * Turns rows of a market table into a store description for Soomla. Only rows whose market
 * division is "googleplay" become single-use goods, each bought through the platform market at the
 * row's cash price. The interface's other lists are empty and the version is 0.
 */
using UnityEngine;
using System.Collections.Generic;

using Soomla.Store;
using Object = UnityEngine.Object;

public class StoreAsset : IStoreAssets {

	public const string CASH_PACK01_ID = "Cash_pack_01";

	public VirtualGood[] goods;

	public StoreAsset(market_table marketTable)
	{
		string targetDiv = "googleplay";

		List<VirtualGood> goodsTemp = new List<VirtualGood> ();

		// Rows of any other division are dropped, and an empty table yields an empty goods array.
		foreach (market_tableData data in marketTable.dataArray) {
			if (data.Market_div == targetDiv) {
				goodsTemp.Add (new SingleUseVG (data.Market_id, string.Empty, data.Item_id, new PurchaseWithMarket (data.Market_id, data.Cash)));
			}
		}
		goods = goodsTemp.ToArray ();
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[] {};
	}

	public VirtualGood[] GetGoods() {
		return goods;
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[] {};
	}

	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[] {};
	}

	public int GetVersion()
	{
		return 0;
	}
}
