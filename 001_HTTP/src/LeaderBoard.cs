/*
 * Serializable data shapes for rankings: a LeaderBoard holds RankData entries for one stage,
 * FriendProgress records a friend's open level, and LorvoroLeaderBoard is declared as a partial
 * ISocialPlatform class.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;

[Serializable]
public class RankData
{
    public string fbid;
    public int rank;
    public float score;
    public string charid;
}

[Serializable]
public class LeaderBoard
{
    public string id;
    public int stage;
    public bool isHidden;
    public List<RankData> rankList;
    public DateTime lastUpdateTime;
}

[Serializable]
public class FriendProgress
{
	public string fuid;
	public int openlevel;
}

[Serializable]
public partial class LorvoroLeaderBoard : ISocialPlatform
{
}
