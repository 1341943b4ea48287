/*
 * Serializable progress records: per-level score, times and mission results, achievement unlock
 * and reward flags, and one-time moon stone pickups keyed by object and stage.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelStatus
{
	public int chapteridx;
	public int levelidx;
	public long score;
	public float clearTime;
	public float lastTime;
	public bool isUnLock;
	public MissionStatus[] mission;
	public bool needUpdate;

	public int charUID;

	/// <summary>
	/// Starts as three false entries; nothing here ties its length to mission.
	/// </summary>
	public bool[] lastMissionClear = new bool[3];
}

[Serializable]
public class AchivementStatus
{
	public string Id;
	public bool isUnLock;
	public bool isAcceptReward;


	/// <summary>
	/// Table row and icon are left out of serialization, so they must be set again after loading.
	/// </summary>
	[NonSerialized]
	public achivement_tableData raw_data;

	[NonSerialized]
	public Sprite icon;
}

[Serializable]
public class MissionStatus
{
	public MISSION_TYPE missionType;
	public bool isClear;
	public object value;
}

[Serializable]
public class OneTimeMoonStone
{
	public int objID;
	public int stageID;
	public bool isHidden;
}
