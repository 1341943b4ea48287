/*
 * Mission rows keyed by Id and placed by Chapter and Stage, each with a MISSION_TYPE, a float
 * Value and Gold, Stone and Stamp reward counts. They are stored in the mission_table
 * ScriptableObject along with sheet and worksheet names. hiddenmission_tableData declares the same
 * fields in the same order as a separate class, so an edit to one is not picked up by the other.
 */
using System;
using UnityEngine;

[System.Serializable]
public class mission_tableData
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

	/// <summary>
	/// Chapter and Stage are independent ints, and nothing checks that a pair is unique or within a
	/// range.
	/// </summary>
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
	/// Stored as the enum's integer value, so the MISSION_TYPE numbering has to stay stable for
	/// existing assets.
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
public class mission_table : ScriptableObject
{
	public mission_tableData[] dataArray;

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
			dataArray = new mission_tableData[0];
		}
	}
}
