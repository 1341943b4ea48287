/*
 * Rows linking an Item_id to a Market_id, a Market_div string and a float Cash amount, kept in
 * market_table. OnEnable replaces a null dataArray with an empty one.
 */
using System;
using UnityEngine;

[System.Serializable]
public class market_tableData
{

	[SerializeField]
	private string _item_id;


	[ExposeProperty]
	public string Item_id
	{
	  get
	  {
			return _item_id;
	  }
		set
		{
			_item_id = value;
		}
	}

	/// <summary>
	/// Nothing here makes Item_id or Market_id unique, so several rows may share either value.
	/// </summary>
	[SerializeField]
	private string _market_id;


	[ExposeProperty]
	public string Market_id
	{
	  get
	  {
			return _market_id;
	  }
		set
		{
			_market_id = value;
		}
	}

	[SerializeField]
	private string _market_div;


	[ExposeProperty]
	public string Market_div
	{
	  get
	  {
			return _market_div;
	  }
		set
		{
			_market_div = value;
		}
	}

	/// <summary>
	/// Cash is a float, so decimal amounts may not be represented exactly and equality comparisons
	/// need care.
	/// </summary>
	[SerializeField]
	private float _cash;


	[ExposeProperty]
	public float Cash
	{
	  get
	  {
			return _cash;
	  }
		set
		{
			_cash = value;
		}
	}

}

[Serializable]
public class market_table : ScriptableObject
{
	public market_tableData[] dataArray;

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
			dataArray = new market_tableData[0];
		}
	}
}
