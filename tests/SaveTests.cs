/*
 * Round-trips PlayerData through SaveData and LoadData on a fresh data folder, which replaces
 * PlayerData.instance with a new object holding the saved values. The file also checks that an
 * older AppDataVer save is moved to the current map order, and that the cloud string from
 * ConvertSaveData restores an overwritten save.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
	[Fact]
	public void TheSaveLoadsIntoAFreshInstanceWithTheSameValues()
	{
		Play.Start();
		PlayerData.LoadData();
		Assert.Equal(GameManager.DEFAULT_GOLD, PlayerData.instance.Gold);
		PlayerData.instance.Gold = 1234;
		PlayerData.instance.Moonstone = 56;
		PlayerData.instance.Post = 3;
		// chapteridx -1 with levelidx 0 is read back through GetLevelStatus(0).
		PlayerData.instance.levelStatus.Add(new LevelStatus { chapteridx = -1, levelidx = 0, clearTime = 12.5f, mission = new MissionStatus[3] });
		PlayerData.SaveData();
		var saved = PlayerData.instance;
		PlayerData.instance.Gold = 1;
		PlayerData.LoadData();
		Assert.NotSame(saved, PlayerData.instance);
		Assert.Equal(1234, PlayerData.instance.Gold);
		Assert.Equal(56, PlayerData.instance.Moonstone);
		Assert.Equal(3, PlayerData.instance.Post);
		Assert.Equal(12.5f, PlayerData.instance.GetLevelStatus(0).clearTime);
	}

	[Fact]
	public void AnOlderSaveIsUpgradedToTheNewMapOrder()
	{
		Play.Start();
		PlayerData.LoadData();
		// Saving with DATAVER − 1 makes the next LoadData upgrade: the clear time stored at
		// levelidx 1 moves to index 3, stages 0 to 2 unlock, and lastPlayedLevel becomes 3.
		PlayerData.instance.AppDataVer = GameManager.DATAVER - 1;
		PlayerData.instance.levelStatus.Add(new LevelStatus { chapteridx = -1, levelidx = 1, clearTime = 20f, mission = new MissionStatus[3] });
		PlayerData.SaveData();
		PlayerData.LoadData();
		Assert.Equal(GameManager.DATAVER, PlayerData.instance.AppDataVer);
		Assert.Equal(20f, PlayerData.instance.GetLevelStatus(3).clearTime);
		Assert.All(Enumerable.Range(0, 3), i => Assert.True(PlayerData.instance.GetLevelStatus(i).isUnLock));
		Assert.Equal(3, PlayerData.instance.lastPlayedLevel);
	}

	[Fact]
	public void ACloudCopyRoundTrips()
	{
		Play.Start();
		PlayerData.LoadData();
		PlayerData.instance.Gold = 777;
		PlayerData.SaveData();
		// The cloud string captures gold 777; the local save is then overwritten with 1, and
		// SaveFromCloud writes the copy back for LoadData to read.
		string cloud = PlayerData.ConvertSaveData();
		PlayerData.instance.Gold = 1;
		PlayerData.SaveData();
		PlayerData.SaveFromCloud(cloud);
		PlayerData.LoadData();
		Assert.Equal(777, PlayerData.instance.Gold);
	}
}
