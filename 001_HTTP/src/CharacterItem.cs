/*
 * Character entry in the item data, adding order, prefab string, unlock rule, sale index and
 * health.
 */
using UnityEngine;

public class CharacterItem : Item
{
	public int	order;
	public string prefab;
	public bool isStartChar = false;

	public UNLOCK_TYPE unlockType;
	public int unlockValue = 0;

	public int itemSaleIdx = 0;

	public int health = 0;
}
