/*
 * Defines serializable game data: a Unity asset holding three tile map arrays, and stage records
 * that list typed missions.
 */
using UnityEngine;

public class GameData: ScriptableObject{
	public TileMapData[] mapData;
	public TileMapData[] hiddenMapData;
	public TileMapData[] multiMapData;
}

/// <summary>
/// Serializable lets Unity store these plain classes inside assets and show them in the Inspector.
/// </summary>
[System.Serializable]
public class StageData
{
	public int chapterIdx;
	public int stageIdx;
	public MissionData[] missions;
}

[System.Serializable]
public class MissionData
{
	public MISSION_TYPE type;
	public float value;
	public int gold;
	public int stone;
	public int stamp;
}
