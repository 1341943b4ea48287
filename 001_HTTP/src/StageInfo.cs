using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Holds a stage's spawn point and the collectible items that Reset shows again.
/// </summary>
public class StageInfo : MonoBehaviour
{
	public int id;
	public int MaxCoin;
	public Transform SpawnTransform;
	public List<GameObject> items = new List<GameObject>();
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	/// <summary>
	/// Reactivates every listed item, so collected ones reappear when the stage restarts.
	/// </summary>
	public void Reset()
	{
		foreach(var item in items)
			item.SetActive(true);
	}
}
