using System.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	static void StartStage(int level)
	{
		Play.Start();
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		GameManager.currentDataIdx = -1;
		GameManager.currentLevelIdx = level;
		Application.LoadLevel("ingame");
		GameHost.Wait(1f);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void ClearingStageOneStoresItsStatusAndRewardsAndOpensStageTwo()
	{
		StartStage(0);
		int gold = PlayerData.instance.Gold;
		GameHost.Execute("hold Right 2");
		GameHost.Wait(5f);
		var status = PlayerData.instance.GetLevelStatus(0);
		Assert.NotNull(status);
		Assert.True(status.clearTime > 0 && status.clearTime < 10);
		Assert.True(PlayerData.instance.openLevelCount >= 1);
		Assert.Equal(gold + GameManager.lastRewardGold, PlayerData.instance.Gold);
	}
}
