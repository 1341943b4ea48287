using UnityEngine;

/// <summary>
/// Rank wording shared by the result screens.
/// </summary>
public class UIRankBeatFriendDirector : MonoBehaviour
{
	/// <summary>
	/// English ordinal of a rank: 1st, 2nd, 3rd, 4th, … 11th, 12th, 13th, … 21st, 22nd, 23rd, ….
	/// Zero and negative numbers are returned as they are.
	/// </summary>
	public static string AddOrdinal(int num)
	{
		if (num <= 0)
			return num.ToString();

		switch (num % 100)
		{
			case 11:
			case 12:
			case 13:
				return num + "th";
		}

		switch (num % 10)
		{
			case 1:
				return num + "st";
			case 2:
				return num + "nd";
			case 3:
				return num + "rd";
			default:
				return num + "th";
		}
	}
}
