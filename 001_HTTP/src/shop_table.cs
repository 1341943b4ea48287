/*
 * Shop rows keyed by a string Id with an int Uid. Each row gives an ITEM_TYPE, a cost as COST_TYPE
 * plus float Cost, and a reward as REWARD_TYPE plus int Reward with a float Bonus. The rows are
 * held in the shop_table ScriptableObject with sheet and worksheet names, and OnEnable replaces a
 * null dataArray with an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class shop_tableData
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
	/// Uid is a second, integer identifier beside the string Id, and nothing here keeps the two
	/// consistent or unique.
	/// </summary>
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

	/// <summary>
	/// All three enum columns are serialized as integers, so changing the numeric values of
	/// ITEM_TYPE, COST_TYPE or REWARD_TYPE members shifts the meaning of stored rows.
	/// </summary>
	[SerializeField]
	private ITEM_TYPE _item_type;


	[ExposeProperty]
	public ITEM_TYPE Item_type
	{
	  get
	  {
			return _item_type;
	  }
		set
		{
			_item_type = value;
		}
	}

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
	private REWARD_TYPE _reward_type;


	[ExposeProperty]
	public REWARD_TYPE Reward_type
	{
	  get
	  {
			return _reward_type;
	  }
		set
		{
			_reward_type = value;
		}
	}

	[SerializeField]
	private int _reward;


	[ExposeProperty]
	public int Reward
	{
	  get
	  {
			return _reward;
	  }
		set
		{
			_reward = value;
		}
	}

	/// <summary>
	/// Bonus is a float next to the int Reward, and any way of combining the two is left to
	/// callers.
	/// </summary>
	[SerializeField]
	private float _bonus;


	[ExposeProperty]
	public float Bonus
	{
	  get
	  {
			return _bonus;
	  }
		set
		{
			_bonus = value;
		}
	}

}

[Serializable]
public class shop_table : ScriptableObject
{
	public shop_tableData[] dataArray;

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
			dataArray = new shop_tableData[0];
		}
	}
}
