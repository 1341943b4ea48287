/*
 * Serializable layer made of a name, an int array and property strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Extention;
[System.Serializable]
public class TileLayer 
{
	public string name;
	public int[] data;
	
	public List<string> properties;

}
