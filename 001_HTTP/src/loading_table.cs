/*
 * Rows of loading_tableData, each pairing a Language_id string with an Enable flag and two image
 * strings. The rows are kept in loading_table with sheet and worksheet names, and OnEnable turns a
 * null dataArray into an empty array.
 */
using System;
using UnityEngine;

[System.Serializable]
public class loading_tableData
{

	[SerializeField]
	private string _language_id;


	[ExposeProperty]
	public string Language_id
	{
	  get
	  {
			return _language_id;
	  }
		set
		{
			_language_id = value;
		}
	}

	/// <summary>
	/// Enable is only a stored flag. Rows with it set to false stay in dataArray, so filtering them
	/// out is up to readers.
	/// </summary>
	[SerializeField]
	private bool _enable;


	[ExposeProperty]
	public bool Enable
	{
	  get
	  {
			return _enable;
	  }
		set
		{
			_enable = value;
		}
	}

	/// <summary>
	/// Imagetype and Image are free strings with no validation.
	/// </summary>
	[SerializeField]
	private string _imagetype;


	[ExposeProperty]
	public string Imagetype
	{
	  get
	  {
			return _imagetype;
	  }
		set
		{
			_imagetype = value;
		}
	}

	[SerializeField]
	private string _image;


	[ExposeProperty]
	public string Image
	{
	  get
	  {
			return _image;
	  }
		set
		{
			_image = value;
		}
	}

}

[Serializable]
public class loading_table : ScriptableObject
{
	public loading_tableData[] dataArray;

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
			dataArray = new loading_tableData[0];
		}
	}
}
