using System;
using UnityEngine;

/// <summary>
/// Gift box row. Type is "general" or "dailypostlack"; Rewardtype is "moonstone", "gold" or
/// "stamp", given Value times; Probability is an int weight within the rows of one Type; Image is
/// the name of the icon sprite that UIGiftBoxResult matches into IconSprite.
/// </summary>
[System.Serializable]
public class bonusbox_tableData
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
	private string _type;


	[ExposeProperty]
	public string Type
	{
	  get
	  {
			return _type;
	  }
		set
		{
			_type = value;
		}
	}

	[SerializeField]
	private string _rewardtype;


	[ExposeProperty]
	public string Rewardtype
	{
	  get
	  {
			return _rewardtype;
	  }
		set
		{
			_rewardtype = value;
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

	[SerializeField]
	private int _value;


	[ExposeProperty]
	public int Value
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
	private int _probability;


	[ExposeProperty]
	public int Probability
	{
	  get
	  {
			return _probability;
	  }
		set
		{
			_probability = value;
		}
	}

	/// <summary>
	/// Not a sheet column: set at run time from the icon matched by Image.
	/// </summary>
	[NonSerialized]
	private Sprite _iconsprite;

	public Sprite IconSprite
	{
	  get
	  {
			return _iconsprite;
	  }
		set
		{
			_iconsprite = value;
		}
	}

}

/// <summary>
/// Gift box rows in sheet order.
/// </summary>
[Serializable]
public class bonusbox_table : ScriptableObject
{
	public bonusbox_tableData[] dataArray;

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
			dataArray = new bonusbox_tableData[0];
		}
	}
}
