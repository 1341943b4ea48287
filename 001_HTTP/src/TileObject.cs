/*
 * Serializable object entry with a name, a tile id, a rectangle and property strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Extention;
[System.Serializable]
public class TileObject 
{
	public string name;
	public int tileID;
	public Rect tileRect;
	public List<string> properties;

	public TileObject()
	{

	}
}
