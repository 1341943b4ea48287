using System;
using System.Linq;
using Lean;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static PlayerData P { get { return PlayerData.instance; } }
	static readonly TimeSpan Period = TimeSpan.FromSeconds(GameManager.STAMP_CHARGE_SECOND);

	[Fact]
	public void AStampSpentOnAPlayComesBackAfterOneChargePeriodAndNonePastTheMaximum()
	{
		Menu.Start();
		try
		{
			Menu.Click("Stage1", 0.5f);
			Menu.Click("BtnStart", 2f);
			Assert.Equal(3, Application.loadedLevel);
			Menu.Click("BtnPause");
			Menu.Click("BtnPauseHome");
			Assert.True(Play.Until(() => UIMainControl.instance != null && UIMainControl.instance.isReadyMainMenuControl));
			Assert.Equal(GameManager.MAXIMUM_STAMP - 1, P.Post);
			UnbiasedTime.Offset = Period;
			GameHost.Wait(1f);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
			Assert.Equal("MAX", Menu.Text("StampTime"));
			UnbiasedTime.Offset = TimeSpan.FromTicks(Period.Ticks * 30);
			GameHost.Wait(1f);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
		}
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	[Fact]
	public void TheChargeClockStartsWhenAFullCountIsSpentAndKeepsRunningBelowIt()
	{
		Menu.Start();
		try
		{
			Assert.Equal(0, PlayerData.ConsumePost());
			long started = P.LastPostUseTime;
			UnbiasedTime.Offset = TimeSpan.FromTicks(Period.Ticks / 2);
			Assert.Equal(0, PlayerData.ConsumePost());
			Assert.Equal(started, P.LastPostUseTime);
			Assert.InRange(PlayerData.GetStampFullLeftTicks(), Period.Ticks * 3 / 2 - TimeSpan.TicksPerSecond, Period.Ticks * 3 / 2);
			UnbiasedTime.Offset = Period;
			Assert.True(PlayerData.UpdatePostTime());
			Assert.Equal(GameManager.MAXIMUM_STAMP - 1, P.Post);
			Assert.Equal(started + Period.Ticks, P.LastPostUseTime);
			P.Post = 0;
			Assert.Equal(1, PlayerData.ConsumePost());
			Assert.Equal(0, P.Post);
		}
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	static void ChangeLanguage(string language)
	{
		Menu.Click("BtnSetting");
		Menu.Click("BtnLanguage");
		Menu.Click("Lang_" + language);
	}

	[Fact]
	public void AnAchievementIsClaimedOnce()
	{
		Menu.Start();
		ChangeLanguage("Korean");
		Menu.Click("BtnSettingClose", 1f);
		Assert.Equal("Polyglot", Menu.Text("AchievementToastTitle"));
		Menu.Click("BtnAchievement");
		Menu.Click("BtnAccept_ach_language");
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 1, P.Moonstone);
		Assert.Null(Menu.Find("BtnAccept_ach_language"));
		Assert.False(PlayerData.RewardAchivement(P.achivementStatus.Single(a => a.Id == "ach_language")));
		PlayerData.LoadData();
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 1, P.Moonstone);
	}

	[Fact]
	public void AStampRewardPastTheCapAsksFirstAndALockedOneCannotBeClaimed()
	{
		Menu.Start();
		PlayerData.setAchivementLog(ACHIVEMENT_TYPE.ACC_INVITE_COUNT, 2);
		PlayerData.CheckAchivement(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		var invite = P.achivementStatus.Single(a => a.Id == "ach_invite");
		Assert.False(invite.isUnLock);
		Assert.False(PlayerData.RewardAchivement(invite));
		PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		PlayerData.CheckAchivement(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		Assert.True(invite.isUnLock);
		Menu.Click("BtnAchievement");
		Menu.Click("BtnAccept_ach_invite");
		Menu.Click("BtnClose");
		Assert.False(invite.isAcceptReward);
		Menu.Click("BtnAccept_ach_invite");
		Menu.Click("BtnOK");
		Assert.True(invite.isAcceptReward);
		Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
	}

	[Fact]
	public void TheAdGiftBoxAddsThePickedRewardThenWaitsItsCoolDown()
	{
		Menu.Start();
		P.Post = 5;
		GameHost.Wait(3f);
		int gold = P.Gold, stone = P.Moonstone, post = P.Post;
		Menu.Click("BtnAD", 12f);
		string got = Menu.Text("GiftItemName");
		Menu.Click("BtnGiftGet");
		var row = Resources.Load<bonusbox_table>("table bonusbox").dataArray.Where(r => r.Type == "general")
			.Single(r => P.Gold - gold == (r.Rewardtype == "gold" ? r.Value : 0) && P.Moonstone - stone == (r.Rewardtype == "moonstone" ? r.Value : 0)
				&& P.Post - post == (r.Rewardtype == "stamp" ? r.Value : 0));
		Assert.EndsWith(row.Value + "!", got);
		Assert.Null(Menu.Find("GiftBox"));

		Assert.Matches("^0[45]:[0-5][0-9]$", Menu.Text("AdGiftText"));
		Menu.Click("BtnAD", 1f);
		Assert.Null(Menu.Find("GiftBox"));
		PlayerData.lastAdViewTime = DateTime.Now.AddSeconds(-1);
		GameHost.Wait(1f);
		Menu.Click("BtnAD", 1f);
		Assert.NotNull(Menu.Find("GiftBox"));
	}

	[Fact]
	public void NoStampsOpenTheDailyStampBoxOnceADay()
	{
		Menu.Start();
		P.Post = 0;
		Menu.Reload();
		Assert.True(Play.Until(() => Menu.Find("TouchText") != null));
		Menu.Click("TouchText", 12f);
		Menu.Click("BtnGiftGet");
		var rows = Resources.Load<bonusbox_table>("table bonusbox").dataArray.Where(r => r.Type == "dailypostlack");
		Assert.Contains(rows, r => r.Rewardtype == "stamp" ? P.Post == r.Value : P.Moonstone == GameManager.DEFAULT_MOONSTONE + r.Value);
		P.Post = 0;
		Menu.Reload();
		Assert.Null(Menu.Find("TouchText"));
	}

	[Fact]
	public void TurningMusicOffStopsItAndItStaysOffAfterARestart()
	{
		Menu.Start();
		var music = SoundManager.Instance.AudioSourceInst;
		Assert.True(music.isPlaying);
		Menu.Click("BtnSetting");
		Menu.Click("ToggleMusic");
		Assert.False(music.isPlaying);
		Assert.Equal("Off", Menu.Text("MusicState"));
		Menu.Click("BtnSettingClose");
		Menu.Restart();
		Assert.False(P.isMusicSoundON);
		Assert.False(SoundManager.Instance.AudioSourceInst.isPlaying);
		Menu.Click("BtnSetting");
		Assert.Equal("Off", Menu.Text("MusicState"));
		Menu.Click("ToggleMusic");
		Assert.True(SoundManager.Instance.AudioSourceInst.isPlaying);
	}

	[Fact]
	public void ALanguageChangeChangesAShownTextAndIsKept()
	{
		Menu.Start();
		ChangeLanguage("Korean");
		Assert.Equal("한국어", Menu.Text("CurrentLanguage"));
		Assert.Equal(1, P.achivementDataLog[(int)ACHIVEMENT_TYPE.LANGUAGE_CHANGE]);
		Menu.Click("BtnSettingClose");
		Menu.Restart();
		Assert.Equal("Korean", LeanLocalization.CurrentLanguage);
		Menu.Click("BtnSetting");
		Assert.Equal("한국어", Menu.Text("CurrentLanguage"));
	}
}
