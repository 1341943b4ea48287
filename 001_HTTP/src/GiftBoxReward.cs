/*
 * Plain serializable data holder for one reward entry, editable in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class GiftBoxReward {
	public int id;
	public Sprite icon;
	public ITEM_TYPE type;
	public int cost;

	public float probability;
}
