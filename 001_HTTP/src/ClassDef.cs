using GameEnums;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MoreGameDataRaw
{
	public string GameNameLoc;
	public Sprite IconSprite;
	public string Link;
	public string Link_IOS;
	/// <summary>
	/// When true the name is fixed to the device language instead of following language changes
	/// later.
	/// </summary>
	public bool DependentSystemLanguage;		// 최초에 로드되는 locale에 따라서 변경되는가
	public bool ActivateLanguageEnable;			// 활성화 할 언어
	/// <summary>
	/// ActivateIcons and ActivateURLs are read at the same index as this list, so all three must
	/// stay in step.
	/// </summary>
	public List<string> ActivateLanguages;		// 활성화 할 언어
	public List<Sprite> ActivateIcons;			// 활성화 할 언어에 따라서 보여줄 아이콘들
	public List<string> ActivateURLs;			// 활성화 할 언어에 따라서 보여줄 URL들
}

public class MPGameData {
	public int opponentCount;      
	public int gametype;
	public bool isGameStart=false;
}
