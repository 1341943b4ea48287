/*
 * Rows that pair a string Id with an integer Unlock_value. They are stored in the hidden_table
 * ScriptableObject, whose OnEnable swaps a null dataArray for an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class hidden_tableData
{

	[SerializeField]
	private string _id;


	[ExposeProperty]
	public string Id
	{
	  get
	  {
			return _id;
	  }
		set
		{
			_id = value;
		}
	}

	/// <summary>
	/// Plain int with no range check, so negative or zero values are stored as given.
	/// </summary>
	[SerializeField]
	private int _unlock_value;


	[ExposeProperty]
	public int Unlock_value
	{
	  get
	  {
			return _unlock_value;
	  }
		set
		{
			_unlock_value = value;
		}
	}

}

[Serializable]
public class hidden_table : ScriptableObject
{
	/// <summary>
	/// Rows stay in asset order, and nothing here sorts them or indexes them by Id.
	/// </summary>
	public hidden_tableData[] dataArray;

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
			dataArray = new hidden_tableData[0];
		}
	}
}
