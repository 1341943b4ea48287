/*
 * Serializable named array of TileObject entries, plus property strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Extention;
[System.Serializable]
public class TileObjectLayer 
{
	public string name;
	public TileObject[] objects;
	public List<string> properties;
}
