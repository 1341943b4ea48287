using System;
using UnityEngine;

/// <summary>
/// Achievement row, loaded as "table achivement". Id is also the phrase key of its description
/// (and Id + "_t" of its title); it unlocks when the log of Achivement_type reaches Target, and
/// gives Stamp, Gold and Stone once. Google_game_service_key is its Google Play achievement id.
/// </summary>
[System.Serializable]
public class achivement_tableData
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
	/// Enum saved by numeric value; reordering ACHIVEMENT_TYPE remaps existing rows.
	/// </summary>
	[SerializeField]
	private ACHIVEMENT_TYPE _achivement_type;


	[ExposeProperty]
	public ACHIVEMENT_TYPE Achivement_type
	{
	  get
	  {
			return _achivement_type;
	  }
		set
		{
			_achivement_type = value;
		}
	}

	[SerializeField]
	private int _target;


	[ExposeProperty]
	public int Target
	{
	  get
	  {
			return _target;
	  }
		set
		{
			_target = value;
		}
	}

	[SerializeField]
	private int _stamp;


	[ExposeProperty]
	public int Stamp
	{
	  get
	  {
			return _stamp;
	  }
		set
		{
			_stamp = value;
		}
	}

	[SerializeField]
	private int _gold;


	[ExposeProperty]
	public int Gold
	{
	  get
	  {
			return _gold;
	  }
		set
		{
			_gold = value;
		}
	}

	[SerializeField]
	private int _stone;


	[ExposeProperty]
	public int Stone
	{
	  get
	  {
			return _stone;
	  }
		set
		{
			_stone = value;
		}
	}

	[SerializeField]
	private string _google_game_service_key;


	[ExposeProperty]
	public string Google_game_service_key
	{
	  get
	  {
			return _google_game_service_key;
	  }
		set
		{
			_google_game_service_key = value;
		}
	}

}

/// <summary>
/// Achievement rows in sheet order; PlayerData.achivementStatus follows the same order.
/// </summary>
[Serializable]
public class achivement_table : ScriptableObject
{
	public achivement_tableData[] dataArray;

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

	/// <summary>
	/// Ensures dataArray is never null once the asset is enabled.
	/// </summary>
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			dataArray = new achivement_tableData[0];
		}
	}
}
