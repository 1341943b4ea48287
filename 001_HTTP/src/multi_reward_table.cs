/*
 * Integer reward rows keyed by Id, each with a Players count, Gold_01 to Gold_08 plus Gold_r, and
 * Rank_01 to Rank_08 plus Rank_r. They are kept in the multi_reward_table ScriptableObject with
 * sheet and worksheet names. The numbered columns are separate fields rather than arrays, so
 * choosing column n from a number needs an explicit mapping in the caller; for example n = 3 must
 * be mapped to Gold_03 and Rank_03 by hand.
 */
using System;
using UnityEngine;

[System.Serializable]
public class multi_reward_tableData
{

	/// <summary>
	/// Id is a string, and nothing here checks it for duplicates.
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

	/// <summary>
	/// Players is a plain int, and nothing ties it to how many of the 01 to 08 columns hold nonzero
	/// values.
	/// </summary>
	[SerializeField]
	private int _players;


	[ExposeProperty]
	public int Players
	{
	  get
	  {
			return _players;
	  }
		set
		{
			_players = value;
		}
	}

	/// <summary>
	/// Gold_01 through Gold_08 are eight separate fields, so a ninth would need a new field, a new
	/// property and a new serialized column.
	/// </summary>
	[SerializeField]
	private int _gold_01;


	[ExposeProperty]
	public int Gold_01
	{
	  get
	  {
			return _gold_01;
	  }
		set
		{
			_gold_01 = value;
		}
	}

	[SerializeField]
	private int _gold_02;


	[ExposeProperty]
	public int Gold_02
	{
	  get
	  {
			return _gold_02;
	  }
		set
		{
			_gold_02 = value;
		}
	}

	[SerializeField]
	private int _gold_03;


	[ExposeProperty]
	public int Gold_03
	{
	  get
	  {
			return _gold_03;
	  }
		set
		{
			_gold_03 = value;
		}
	}

	[SerializeField]
	private int _gold_04;


	[ExposeProperty]
	public int Gold_04
	{
	  get
	  {
			return _gold_04;
	  }
		set
		{
			_gold_04 = value;
		}
	}

	[SerializeField]
	private int _gold_05;


	[ExposeProperty]
	public int Gold_05
	{
	  get
	  {
			return _gold_05;
	  }
		set
		{
			_gold_05 = value;
		}
	}

	[SerializeField]
	private int _gold_06;


	[ExposeProperty]
	public int Gold_06
	{
	  get
	  {
			return _gold_06;
	  }
		set
		{
			_gold_06 = value;
		}
	}

	[SerializeField]
	private int _gold_07;


	[ExposeProperty]
	public int Gold_07
	{
	  get
	  {
			return _gold_07;
	  }
		set
		{
			_gold_07 = value;
		}
	}

	[SerializeField]
	private int _gold_08;


	[ExposeProperty]
	public int Gold_08
	{
	  get
	  {
			return _gold_08;
	  }
		set
		{
			_gold_08 = value;
		}
	}

	/// <summary>
	/// Gold_r follows Gold_08 but has no number, so counting from 01 to 08 never reaches it.
	/// </summary>
	[SerializeField]
	private int _gold_r;


	[ExposeProperty]
	public int Gold_r
	{
	  get
	  {
			return _gold_r;
	  }
		set
		{
			_gold_r = value;
		}
	}

	/// <summary>
	/// Rank_01 through Rank_08 mirror the Gold columns one to one by suffix, and Rank_r matches
	/// Gold_r.
	/// </summary>
	[SerializeField]
	private int _rank_01;


	[ExposeProperty]
	public int Rank_01
	{
	  get
	  {
			return _rank_01;
	  }
		set
		{
			_rank_01 = value;
		}
	}

	[SerializeField]
	private int _rank_02;


	[ExposeProperty]
	public int Rank_02
	{
	  get
	  {
			return _rank_02;
	  }
		set
		{
			_rank_02 = value;
		}
	}

	[SerializeField]
	private int _rank_03;


	[ExposeProperty]
	public int Rank_03
	{
	  get
	  {
			return _rank_03;
	  }
		set
		{
			_rank_03 = value;
		}
	}

	[SerializeField]
	private int _rank_04;


	[ExposeProperty]
	public int Rank_04
	{
	  get
	  {
			return _rank_04;
	  }
		set
		{
			_rank_04 = value;
		}
	}

	[SerializeField]
	private int _rank_05;


	[ExposeProperty]
	public int Rank_05
	{
	  get
	  {
			return _rank_05;
	  }
		set
		{
			_rank_05 = value;
		}
	}

	[SerializeField]
	private int _rank_06;


	[ExposeProperty]
	public int Rank_06
	{
	  get
	  {
			return _rank_06;
	  }
		set
		{
			_rank_06 = value;
		}
	}

	[SerializeField]
	private int _rank_07;


	[ExposeProperty]
	public int Rank_07
	{
	  get
	  {
			return _rank_07;
	  }
		set
		{
			_rank_07 = value;
		}
	}

	[SerializeField]
	private int _rank_08;


	[ExposeProperty]
	public int Rank_08
	{
	  get
	  {
			return _rank_08;
	  }
		set
		{
			_rank_08 = value;
		}
	}

	[SerializeField]
	private int _rank_r;


	[ExposeProperty]
	public int Rank_r
	{
	  get
	  {
			return _rank_r;
	  }
		set
		{
			_rank_r = value;
		}
	}

}

[Serializable]
public class multi_reward_table : ScriptableObject
{
	/// <summary>
	/// Rows keep asset order, and no lookup by Id or Players is provided here.
	/// </summary>
	public multi_reward_tableData[] dataArray;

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
	/// Unity calls OnEnable when the asset loads. A null dataArray becomes an empty array, so loops
	/// over it run zero times.
	/// </summary>
	private void OnEnable()
	{
		if (this.dataArray == null)
		{
			dataArray = new multi_reward_tableData[0];
		}
	}
}
