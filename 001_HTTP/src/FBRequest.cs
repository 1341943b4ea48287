/*
 * Plain holder for one request: its id, sender profile, data string and creation time.
 */
using UnityEngine;
using System;

public class FBRequest
{
	public string			req_id;
	public UserProfile		from;
	public string			data;
	public DateTime			createTime;
}
