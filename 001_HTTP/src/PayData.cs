/*
 * Groups a purchasable store item with its purchase token and payload entries.
 */
using System.Collections.Generic;
using Soomla.Store;

public class PayData
{
	public PurchasableVirtualItem pvi;
	public string purchaseToken;
	public Dictionary<string, string> payload;
}
