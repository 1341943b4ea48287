/*
 * Base record for shop items, holding ids, icon, text, quantity, remaining time, type and prices
 * in several currencies.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item
{
	public string id;
	public int uid;
	public int iconID;
	public Sprite itemImage;
	public string name;
	public string desc;
	public int qty;
	public int leftTime;
	public ItemType type;
	public float priceGold;
	public float pricePost;
	public float priceMoonstone;
	public float priceCash;
	public string priceCashText;
	public float priceBonus;

	/// <summary>
	/// One list shared by the whole process; nothing here fills or clears it.
	/// </summary>
	public static List<Item> ItemDataBase = new List<Item> ();

	public static string GetMarketString(int uid)
	{
		// Appends uid to a fixed prefix, e.g. uid 12 gives "market12".
		return "market" + uid;
	}
}
