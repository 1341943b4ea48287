/*
 * Profile record for a user or friend: id, picture URL and hash, name, UI frame, selection flag
 * and open level.
 */
using UnityEngine;

public class UserProfile
{
	public string id;
	public string imageURL;
	public int imageURLhash;
	public string userName;
	public GameObject userPicFrame;
	public bool selected = false;
	public int openLevel = -1;
	public bool isAppFriend = true;
}
