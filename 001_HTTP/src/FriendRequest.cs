using System;

/// <summary>
/// When a friend was last asked for stamps or invited. fbid holds the friend's id, or the name of a
/// friend without the game (whose id changes between fetches).
/// </summary>
[Serializable]
public class FriendRequest
{
	public string fbid;
	public DateTime requestDate;
}
