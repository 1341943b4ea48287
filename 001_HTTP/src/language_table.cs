/*
 * String table in which each language_tableData holds a Key plus one string column for each of
 * eighteen codes (Ko, En, Zh_s, Zh, Ja, Th, De, Fr, It, Es, Ru, Pt, Id, Hi, Vn, My, Nl, Tr).
 * language_table stores the rows in dataArray together with sheetName and worksheetName, and
 * OnEnable guarantees an empty array in place of null. Getting a text means finding the row by Key
 * and reading the wanted column. Nothing in this file performs that lookup, so callers supply it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class language_tableData
{

	/// <summary>
	/// No uniqueness is enforced on Key, so duplicate keys simply produce several rows.
	/// </summary>
	[SerializeField]
	private string _key;


	[ExposeProperty]
	public string Key
	{
	  get
	  {
			return _key;
	  }
		set
		{
			_key = value;
		}
	}

	[SerializeField]
	private string _ko;


	[ExposeProperty]
	public string Ko
	{
	  get
	  {
			return _ko;
	  }
		set
		{
			_ko = value;
		}
	}

	[SerializeField]
	private string _en;


	[ExposeProperty]
	public string En
	{
	  get
	  {
			return _en;
	  }
		set
		{
			_en = value;
		}
	}

	/// <summary>
	/// Zh_s and Zh are separate fields, so one row can carry two different texts under these two
	/// codes.
	/// </summary>
	[SerializeField]
	private string _zh_s;


	[ExposeProperty]
	public string Zh_s
	{
	  get
	  {
			return _zh_s;
	  }
		set
		{
			_zh_s = value;
		}
	}

	[SerializeField]
	private string _zh;


	[ExposeProperty]
	public string Zh
	{
	  get
	  {
			return _zh;
	  }
		set
		{
			_zh = value;
		}
	}

	[SerializeField]
	private string _ja;


	[ExposeProperty]
	public string Ja
	{
	  get
	  {
			return _ja;
	  }
		set
		{
			_ja = value;
		}
	}

	[SerializeField]
	private string _th;


	[ExposeProperty]
	public string Th
	{
	  get
	  {
			return _th;
	  }
		set
		{
			_th = value;
		}
	}

	[SerializeField]
	private string _de;


	[ExposeProperty]
	public string De
	{
	  get
	  {
			return _de;
	  }
		set
		{
			_de = value;
		}
	}

	[SerializeField]
	private string _fr;


	[ExposeProperty]
	public string Fr
	{
	  get
	  {
			return _fr;
	  }
		set
		{
			_fr = value;
		}
	}

	[SerializeField]
	private string _it;


	[ExposeProperty]
	public string It
	{
	  get
	  {
			return _it;
	  }
		set
		{
			_it = value;
		}
	}

	[SerializeField]
	private string _es;


	[ExposeProperty]
	public string Es
	{
	  get
	  {
			return _es;
	  }
		set
		{
			_es = value;
		}
	}

	[SerializeField]
	private string _ru;


	[ExposeProperty]
	public string Ru
	{
	  get
	  {
			return _ru;
	  }
		set
		{
			_ru = value;
		}
	}

	[SerializeField]
	private string _pt;


	[ExposeProperty]
	public string Pt
	{
	  get
	  {
			return _pt;
	  }
		set
		{
			_pt = value;
		}
	}

	/// <summary>
	/// This _id is declared in the run of per-code string columns between Pt and Hi, like its
	/// neighbours.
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
	private string _hi;


	[ExposeProperty]
	public string Hi
	{
	  get
	  {
			return _hi;
	  }
		set
		{
			_hi = value;
		}
	}

	[SerializeField]
	private string _vn;


	[ExposeProperty]
	public string Vn
	{
	  get
	  {
			return _vn;
	  }
		set
		{
			_vn = value;
		}
	}

	[SerializeField]
	private string _my;


	[ExposeProperty]
	public string My
	{
	  get
	  {
			return _my;
	  }
		set
		{
			_my = value;
		}
	}

	[SerializeField]
	private string _nl;


	[ExposeProperty]
	public string Nl
	{
	  get
	  {
			return _nl;
	  }
		set
		{
			_nl = value;
		}
	}

	[SerializeField]
	private string _tr;


	[ExposeProperty]
	public string Tr
	{
	  get
	  {
			return _tr;
	  }
		set
		{
			_tr = value;
		}
	}

}

[Serializable]
public class language_table : ScriptableObject
{
	/// <summary>
	/// Nothing here falls back to another column when one column of a row is blank.
	/// </summary>
	public language_tableData[] dataArray;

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
	/// Unity calls OnEnable when the asset loads, and a null array becomes an empty one so row
	/// loops run zero times.
	/// </summary>
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			dataArray = new language_tableData[0];
		}
	}
}
