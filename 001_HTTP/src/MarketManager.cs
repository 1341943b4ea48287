using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// Cash purchases through the Soomla store. The catalogue is StoreAsset, built from the market
/// table ("table market"); a product id is the Item_id of a market row, which is the Id of the shop
/// or character entry. One purchase runs at a time, and its callback gets a PayData when the store
/// has been paid and null when it was cancelled, failed or unknown, so the caller gives nothing.
/// </summary>
public class MarketManager
{
	static bool isInitialized = false;
	static bool isStoreOpen = false;

	static string currentProductId;
	static Action<PayData> currentCallback;

	public static void Init()
	{
		if (isInitialized)
			return;
		isInitialized = true;

		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		StoreEvents.OnUnexpectedStoreError += OnUnexpectedStoreError;

		// Without the market table the store stays closed, and every purchase answers as unpaid.
		market_table marketTable = Resources.Load<market_table>("table market");
		if (marketTable != null)
		{
			SoomlaStore.Initialize(new StoreAsset(marketTable));
			isStoreOpen = true;
		}
	}

	public static void BuyProduct(string productId, Action<PayData> callback)
	{
		Init();

		// A second purchase while the store's own popup is still open is refused.
		if (currentCallback != null)
		{
			if (callback != null)
				callback(null);
			return;
		}

		currentProductId = productId;
		currentCallback = callback;

		if (!isStoreOpen)
		{
			Finish(null);
			return;
		}

		try
		{
			StoreInventory.BuyItem(productId);
		}
		catch (Exception e)
		{
			// An id missing from the catalogue, or a store that is not ready, answers as unpaid.
			Debug.LogException(e);
			Finish(null);
		}
	}

	static void Finish(PayData payData)
	{
		Action<PayData> callback = currentCallback;
		currentCallback = null;
		currentProductId = null;

		if (callback != null)
			callback(payData);
	}

	static void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
	{
		if (currentCallback == null || pvi == null || pvi.ItemId != currentProductId)
			return;

		PayData payData = new PayData();
		payData.pvi = pvi;
		payData.payload = extra ?? new Dictionary<string, string>();
		string token;
		if (payData.payload.TryGetValue("token", out token) || payData.payload.TryGetValue("purchaseToken", out token))
			payData.purchaseToken = token;
		Finish(payData);
	}

	static void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		if (currentCallback == null)
			return;
		Finish(null);
	}

	static void OnUnexpectedStoreError(int errorCode)
	{
		if (currentCallback == null)
			return;
		Debug.LogWarning("MarketManager: store error " + errorCode);
		Finish(null);
	}
}
