/*
 * Lights a mission's star only when the stage is unlocked (its index is below openLevelCount) and
 * that mission's saved status is marked cleared; otherwise the star stays off.
 */
using GameEnums;
using UnityEngine;
using Lean;
using UnityEngine.UI;

public class UIMission : MonoBehaviour 
{
	public Image star;	//미션 성공/실패 여부
	public Image typeIcon;
	public Image rewardIcon;
	public Image infinity;

	public Text typeValue;
	public Text rewardValue;

	public void SetMissionInfo(int stageIdx,int missionIdx)
	{
		MissionData data=GameManager.stageData[stageIdx].missions[missionIdx];
		star.enabled=false;

		if(PlayerData.instance.openLevelCount > stageIdx && PlayerData.instance.levelStatus[stageIdx].mission[missionIdx].isClear == true)
		{
			star.enabled=true;
		}
	}
}
