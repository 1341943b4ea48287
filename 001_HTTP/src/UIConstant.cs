/// <summary>
/// Names shared by the UI screens.
/// </summary>
public class UIConstant
{
	/// <summary>
	/// Fired by PlayerData.LoadData under its own constant, so both must be the same string.
	/// </summary>
	public const string kEVENT_LOADPLAYERDATA = PlayerData.kEVENT_LOADPLAYERDATA;
}
