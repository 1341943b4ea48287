/*
 * Rows mapping a string Id to a Resource_path string, stored in the sound_table ScriptableObject.
 * Its OnEnable swaps a null dataArray for an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class sound_tableData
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
	/// Plain string with no check that it points at an existing resource.
	/// </summary>
	[SerializeField]
	private string _resource_path;


	[ExposeProperty]
	public string Resource_path
	{
	  get
	  {
			return _resource_path;
	  }
		set
		{
			_resource_path = value;
		}
	}

}

[Serializable]
public class sound_table : ScriptableObject
{
	/// <summary>
	/// Finding a row by Id takes a scan or a map built by the caller.
	/// </summary>
	public sound_tableData[] dataArray;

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
			dataArray = new sound_tableData[0];
		}
	}
}
