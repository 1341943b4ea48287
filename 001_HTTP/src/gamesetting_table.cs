/*
 * String key/value rows held in a ScriptableObject asset. gamesetting_table keeps the rows plus
 * sheet and worksheet names, and OnEnable turns a null dataArray into an empty array.
 */
using System;
using UnityEngine;

[System.Serializable]
public class gamesetting_tableData
{

	[SerializeField]
	private string _key;


	[ExposeProperty]
	public string KEY
	{
	  get
	  {
			return _key;
	  }
		set
		{
			_key = value;
		}
	}

	/// <summary>
	/// KEY and VALUE are both strings, so a numeric or flag setting has to be parsed by whoever
	/// reads it.
	/// </summary>
	[SerializeField]
	private string _value;


	[ExposeProperty]
	public string VALUE
	{
	  get
	  {
			return _value;
	  }
		set
		{
			_value = value;
		}
	}

}

[Serializable]
public class gamesetting_table : ScriptableObject
{
	public gamesetting_tableData[] dataArray;

	[SerializeField]
	[HideInInspector]
	public string sheetName = string.Empty;

	[SerializeField]
	[HideInInspector]
	public string worksheetName = string.Empty;

	[ExposeProperty]
	public string SheetName
	{
		get { return sheetName; }
		set { sheetName = value; }
	}

	[ExposeProperty]
	public string WorksheetName
	{
		get { return worksheetName; }
		set { worksheetName = value; }
	}

	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			dataArray = new gamesetting_tableData[0];
		}
	}
}
