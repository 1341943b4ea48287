/*
 * Serializable row type and ScriptableObject container for checkpoint data. Each
 * checkpoint_tableData holds an Id, a Chapter number and five numbered Type/Price slots.
 * checkpoint_table keeps the rows in dataArray next to sheetName and worksheetName strings. Every
 * property reads and writes a Unity-serialized private field directly, so values set through them
 * are stored with the asset.
 */
using System;
using UnityEngine;

[System.Serializable]
public class checkpoint_tableData
{

	/// <summary>
	/// SerializeField makes Unity store this private field in the asset, while code reaches it
	/// through the property.
	/// </summary>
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
	private string _type_1;


	[ExposeProperty]
	public string Type_1
	{
	  get
	  {
			return _type_1;
	  }
		set
		{
			_type_1 = value;
		}
	}

	/// <summary>
	/// Each Price_n pairs by number with Type_n, from 1 to 5, and no setter checks what it
	/// receives.
	/// </summary>
	[SerializeField]
	private float _price_1;


	[ExposeProperty]
	public float Price_1
	{
	  get
	  {
			return _price_1;
	  }
		set
		{
			_price_1 = value;
		}
	}

	[SerializeField]
	private string _type_2;


	[ExposeProperty]
	public string Type_2
	{
	  get
	  {
			return _type_2;
	  }
		set
		{
			_type_2 = value;
		}
	}

	[SerializeField]
	private float _price_2;


	[ExposeProperty]
	public float Price_2
	{
	  get
	  {
			return _price_2;
	  }
		set
		{
			_price_2 = value;
		}
	}

	[SerializeField]
	private string _type_3;


	[ExposeProperty]
	public string Type_3
	{
	  get
	  {
			return _type_3;
	  }
		set
		{
			_type_3 = value;
		}
	}

	[SerializeField]
	private float _price_3;


	[ExposeProperty]
	public float Price_3
	{
	  get
	  {
			return _price_3;
	  }
		set
		{
			_price_3 = value;
		}
	}

	[SerializeField]
	private string _type_4;


	[ExposeProperty]
	public string Type_4
	{
	  get
	  {
			return _type_4;
	  }
		set
		{
			_type_4 = value;
		}
	}

	[SerializeField]
	private float _price_4;


	[ExposeProperty]
	public float Price_4
	{
	  get
	  {
			return _price_4;
	  }
		set
		{
			_price_4 = value;
		}
	}

	[SerializeField]
	private string _type_5;


	[ExposeProperty]
	public string Type_5
	{
	  get
	  {
			return _type_5;
	  }
		set
		{
			_type_5 = value;
		}
	}

	[SerializeField]
	private float _price_5;


	[ExposeProperty]
	public float Price_5
	{
	  get
	  {
			return _price_5;
	  }
		set
		{
			_price_5 = value;
		}
	}

}

[Serializable]
public class checkpoint_table : ScriptableObject
{
	/// <summary>
	/// OnEnable replaces a null value with an empty array, so callers can loop over the rows
	/// without a null check.
	/// </summary>
	public checkpoint_tableData[] dataArray;

	/// <summary>
	/// Hidden from the default Inspector but still serialized, so the value is kept with the asset.
	/// </summary>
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
	/// Unity calls OnEnable when the asset is created or loaded, and a missing array is filled in
	/// at that point.
	/// </summary>
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			dataArray = new checkpoint_tableData[0];
		}
	}
}
