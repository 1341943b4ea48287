using System;
using UnityEngine;

/// <summary>
/// Character row, loaded as "table character". Uid is the character id kept in the save; Prefab
/// is the skin name of the character's skeleton; Image is the Resources path of its shop picture.
/// Cost is a float priced in Cost_type; Unlock_value is the stage (openLevelCount + 1) that unlocks
/// a STAGE character; Sale_item 1 to 4 picks the item sold at 50% (slow, dash, shield, jump).
/// </summary>
[System.Serializable]
public class character_tableData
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
	private int _uid;


	[ExposeProperty]
	public int Uid
	{
	  get
	  {
			return _uid;
	  }
		set
		{
			_uid = value;
		}
	}

	[SerializeField]
	private int _order;


	[ExposeProperty]
	public int Order
	{
	  get
	  {
			return _order;
	  }
		set
		{
			_order = value;
		}
	}

	[SerializeField]
	private string _prefab;


	[ExposeProperty]
	public string Prefab
	{
	  get
	  {
			return _prefab;
	  }
		set
		{
			_prefab = value;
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

	/// <summary>
	/// The two enum columns are saved by numeric value, so reordering COST_TYPE or
	/// UNLOCK_TYPE changes existing rows.
	/// </summary>
	[SerializeField]
	private COST_TYPE _cost_type;


	[ExposeProperty]
	public COST_TYPE Cost_type
	{
	  get
	  {
			return _cost_type;
	  }
		set
		{
			_cost_type = value;
		}
	}

	[SerializeField]
	private float _cost;


	[ExposeProperty]
	public float Cost
	{
	  get
	  {
			return _cost;
	  }
		set
		{
			_cost = value;
		}
	}

	[SerializeField]
	private UNLOCK_TYPE _unlock_type;


	[ExposeProperty]
	public UNLOCK_TYPE Unlock_type
	{
	  get
	  {
			return _unlock_type;
	  }
		set
		{
			_unlock_type = value;
		}
	}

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

	[SerializeField]
	private int _health;


	[ExposeProperty]
	public int Health
	{
	  get
	  {
			return _health;
	  }
		set
		{
			_health = value;
		}
	}

	[SerializeField]
	private int _sale_item;


	[ExposeProperty]
	public int Sale_item
	{
	  get
	  {
			return _sale_item;
	  }
		set
		{
			_sale_item = value;
		}
	}

}

/// <summary>
/// Character rows in sheet order.
/// </summary>
[Serializable]
public class character_table : ScriptableObject
{
	public character_tableData[] dataArray;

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
			dataArray = new character_tableData[0];
		}
	}
}
