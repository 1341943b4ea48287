/*
 * Rows that place a mission by Chapter and Stage and give it a MISSION_TYPE, a float Value and
 * three integer reward amounts (Gold, Stone, Stamp). The rows are kept in the hiddenmission_table
 * ScriptableObject with sheet and worksheet names. The row layout matches mission_tableData field
 * for field. OnEnable fills a null dataArray with an empty array.
 */
using System;
using UnityEngine;

[System.Serializable]
public class hiddenmission_tableData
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

	[SerializeField]
	private int _chapter;


	[ExposeProperty]
	public int Chapter
	{
	  get
	  {
			return _chapter;
	  }
		set
		{
			_chapter = value;
		}
	}

	[SerializeField]
	private int _stage;


	[ExposeProperty]
	public int Stage
	{
	  get
	  {
			return _stage;
	  }
		set
		{
			_stage = value;
		}
	}

	/// <summary>
	/// The enum is serialized by its underlying integer, so changing the numeric values of
	/// MISSION_TYPE members changes what stored rows mean.
	/// </summary>
	[SerializeField]
	private MISSION_TYPE _mission_type;


	[ExposeProperty]
	public MISSION_TYPE Mission_type
	{
	  get
	  {
			return _mission_type;
	  }
		set
		{
			_mission_type = value;
		}
	}

	[SerializeField]
	private float _value;


	[ExposeProperty]
	public float Value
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

	/// <summary>
	/// Reward amounts are ints with no bounds check, so zero or negative values are kept unchanged.
	/// </summary>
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

}

[Serializable]
public class hiddenmission_table : ScriptableObject
{
	public hiddenmission_tableData[] dataArray;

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
			dataArray = new hiddenmission_tableData[0];
		}
	}
}
