using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Facebook data kept on the device: the friends' ranks per stage, filled from the server by
/// FacebookManager.GetLeaderBoardInfo, and the dates friends were last asked, which throttle new
/// requests. Ranks live in PlayerData.instance.FBlocalLeaderboard (saved with the save file); the
/// request dates in their own file beside it.
/// </summary>
public class FBDataManager
{
	/// <summary>
	/// A friend can be asked again once this many hours have passed since the last request.
	/// </summary>
	public const int REQUEST_INTERVAL_HOURS = 24;

	static FBDataManager _instance;
	public static FBDataManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FBDataManager();
				_instance.LoadData();
			}
			return _instance;
		}
	}

	public List<FriendRequest> friendRequest = new List<FriendRequest>();

	static string FilePath
	{
		get { return Application.persistentDataPath + "/fbdata"; }
	}

	static string GetLeaderBoardID(int stage, bool hidden)
	{
		// "s3" is normal stage 3, "h3" hidden stage 3; both 1-based as the server sends them.
		return (hidden ? "h" : "s") + stage;
	}

	/// <summary>
	/// The board of one stage, made empty the first time it is asked for. The lookup goes through
	/// PlayerData.leaderBoardDict, checked against the list of the current save, since a cloud
	/// restore replaces PlayerData.instance.
	/// </summary>
	public LeaderBoard GetLeaderBoard(int stage, bool hidden)
	{
		if (PlayerData.instance.FBlocalLeaderboard == null)
		{
			// Saves from before the field was added load it as null.
			PlayerData.instance.FBlocalLeaderboard = new List<LeaderBoard>();
		}
		List<LeaderBoard> boards = PlayerData.instance.FBlocalLeaderboard;

		string id = GetLeaderBoardID(stage, hidden);
		LeaderBoard board;
		if (!PlayerData.leaderBoardDict.TryGetValue(id, out board) || !boards.Contains(board))
		{
			board = boards.Find(b => b.id == id);
			if (board == null)
			{
				board = new LeaderBoard();
				board.id = id;
				board.stage = stage;
				board.isHidden = hidden;
				board.rankList = new List<RankData>();
				board.lastUpdateTime = UnbiasedTime.Instance.Now();
				boards.Add(board);
			}
			PlayerData.leaderBoardDict[id] = board;
		}
		if (board.rankList == null)
		{
			board.rankList = new List<RankData>();
		}
		return board;
	}

	/// <summary>
	/// The entry of one player on one stage's board, added empty if the player has none yet; the
	/// caller fills its score.
	/// </summary>
	public RankData GetRank(int stage, string fbid, bool hidden)
	{
		LeaderBoard board = GetLeaderBoard(stage, hidden);
		RankData rank = board.rankList.Find(r => r.fbid == fbid);
		if (rank == null)
		{
			rank = new RankData();
			rank.fbid = fbid;
			rank.rank = board.rankList.Count + 1;
			rank.score = 999.99f;
			board.rankList.Add(rank);
		}
		board.lastUpdateTime = UnbiasedTime.Instance.Now();
		return rank;
	}

	/// <summary>
	/// Puts the local player's own clear times on the boards, then orders every board by clear
	/// time, fastest first, and numbers the ranks from 1.
	/// </summary>
	public void UpdateSortRank()
	{
		if (!string.IsNullOrEmpty(PlayerData.localuser.id))
		{
			foreach (LevelStatus ls in PlayerData.instance.levelStatus)
			{
				// 999.99 marks a stage opened without a clear.
				if (ls.clearTime <= 0f || ls.clearTime >= 999f)
					continue;

				// A hidden stage's chapteridx is already 1-based (see GetHiddenLevelStatus), the
				// board the summary reads for it; a normal stage's board is levelidx + 1.
				RankData mine;
				if (ls.chapteridx > -1)
					mine = GetRank(ls.chapteridx, PlayerData.localuser.id, true);
				else
					mine = GetRank(ls.levelidx + 1, PlayerData.localuser.id, false);

				mine.score = ls.clearTime;
				mine.charid = ls.charUID.ToString();
			}
		}

		if (PlayerData.instance.FBlocalLeaderboard == null)
			return;

		foreach (LeaderBoard board in PlayerData.instance.FBlocalLeaderboard)
		{
			if (board.rankList == null)
				continue;

			// OrderBy keeps the server's order between equal times.
			board.rankList = board.rankList.OrderBy(r => r.score).ToList();
			for (int i = 0; i < board.rankList.Count; i++)
			{
				board.rankList[i].rank = i + 1;
			}
		}
	}

	DateTime GetLastRequestDate(UserProfile profile)
	{
		// UIInvitePopup.RequestFriend stamps a friend without the game under the name (the id
		// changes between fetches), InviteFriend under the id it was sent to; app friends by id.
		DateTime last = DateTime.MinValue;
		foreach (FriendRequest req in friendRequest)
		{
			bool isOfProfile = req.fbid == profile.id || (!profile.isAppFriend && req.fbid == profile.userName);
			if (isOfProfile && req.requestDate > last)
				last = req.requestDate;
		}
		return last;
	}

	/// <summary>
	/// True when the friend has not been asked within the last REQUEST_INTERVAL_HOURS.
	/// </summary>
	public static bool CanRequest(UserProfile profile)
	{
		if (profile == null)
			return false;

		DateTime last = instance.GetLastRequestDate(profile);
		return UnbiasedTime.Instance.Now() - last >= TimeSpan.FromHours(REQUEST_INTERVAL_HOURS);
	}

	/// <summary>
	/// Orders both friend lists so that the friends who can be asked come first, longest unasked
	/// first; friends asked recently go to the end.
	/// </summary>
	public static void SortFriendByReqDate()
	{
		SortByReqDate(PlayerData.friends);
		SortByReqDate(PlayerData.noappfriends);
	}

	static void SortByReqDate(List<UserProfile> list)
	{
		// Sorted into a copy and written back, so every holder of the list sees the new order.
		var sorted = list.OrderBy(p => instance.GetLastRequestDate(p)).ToList();
		list.Clear();
		list.AddRange(sorted);
	}

	/// <summary>
	/// Writes the request dates, dropping those too old to throttle anything. The boards go with
	/// the save's next write: writing it here, while a log-in still waits for its cloud-save answer,
	/// would stamp lastFBUID with the new id before GetBaseInfo compares them.
	/// </summary>
	public static void SaveData()
	{
		DateTime limit = UnbiasedTime.Instance.Now() - TimeSpan.FromHours(REQUEST_INTERVAL_HOURS);
		instance.friendRequest.RemoveAll(req => req.requestDate < limit);

		try
		{
			using (FileStream file = new FileStream(FilePath, FileMode.Create))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, instance.friendRequest);
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	void LoadData()
	{
		try
		{
			if (!File.Exists(FilePath))
				return;

			using (FileStream file = new FileStream(FilePath, FileMode.Open))
			{
				BinaryFormatter bf = new BinaryFormatter();
				var loaded = bf.Deserialize(file) as List<FriendRequest>;
				if (loaded != null)
					friendRequest = loaded;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			friendRequest = new List<FriendRequest>();
		}
	}
}
