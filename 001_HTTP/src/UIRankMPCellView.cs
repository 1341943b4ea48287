using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// One row of the multiplay result: place, player name and finish time, with the local player's
/// row in its own colour.
/// </summary>
public class UIRankMPCellView : MonoBehaviour
{
	public TextMeshProUGUI txtRank;
	public TextMeshProUGUI txtName;
	public TextMeshProUGUI txtTime;
	public Image background;
	public Color myColor = Color.yellow;
	public Color otherColor = Color.white;

	/// <summary>
	/// A negative time (still racing) or 999999 (left the room) shows no place and "--".
	/// </summary>
	public void SetData(Participant participant, float time, int rank, bool isMe)
	{
		bool isFinished = time >= 0f && time != 999999f;

		txtRank.text = isFinished ? UIRankBeatFriendDirector.AddOrdinal(rank) : "-";
		txtName.text = participant.DisplayName;
		txtTime.text = isFinished ? string.Format("{0:F2} sec", time) : "--";
		background.color = isMe ? myColor : otherColor;
	}
}
