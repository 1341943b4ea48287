/*
 * Covers the stamp count (PlayerData.Post) and its recharge clock, achievements, the ad and daily
 * gift boxes, and the music and language settings. Each test starts a fresh main menu through
 * MenuClicks. Time is moved with UnbiasedTime.Offset, and each test that moves it sets it back to
 * zero in a finally block, so a failed assertion does not leave the clock shifted. LoadData and
 * Restart checks show which changes reach the save.
 */
using System;
using System.Linq;
using Lean;
using UnityEngine;
using Xunit;

public class RewardsAndSettingsTests
{
	static PlayerData P { get { return PlayerData.instance; } }
	/// <summary>
	/// One recharge period: a single stamp comes back after this long.
	/// </summary>
	static readonly TimeSpan Period = TimeSpan.FromSeconds(GameManager.STAMP_CHARGE_SECOND);

	[Fact]
	public void AStampSpentOnAPlayComesBackAfterOneChargePeriodAndNonePastTheMaximum()
	{
		MenuClicks.Start();
		try
		{
			MenuClicks.Click("Stage1", 0.5f);
			// Starting stage 1 spends one stamp and loads the race (level 3).
			MenuClicks.Click("BtnStart", 2f);
			Assert.Equal(3, Application.loadedLevel);
			MenuClicks.Click("BtnPause");
			MenuClicks.Click("BtnPauseHome");
			Assert.True(Play.MainMenuReady());
			Assert.Equal(GameManager.MAXIMUM_STAMP - 1, P.Post);
			// Moving the clock one period ahead refills the single missing stamp, and the timer
			// then reads MAX.
			UnbiasedTime.Offset = Period;
			GameHost.Wait(1f);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
			Assert.Equal("MAX", MenuClicks.Text("StampTime"));
			// Thirty periods ahead still leaves exactly MAXIMUM_STAMP, so the count never passes
			// the maximum.
			UnbiasedTime.Offset = TimeSpan.FromTicks(Period.Ticks * 30);
			GameHost.Wait(1f);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
		}
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	[Fact]
	public void TheChargeClockStartsWhenAFullCountIsSpentAndKeepsRunningBelowIt()
	{
		MenuClicks.Start();
		try
		{
			// ConsumePost returns 0 when a stamp is taken; at zero stamps it returns 1 and leaves
			// the count at 0, as the end of this test shows.
			Assert.Equal(0, PlayerData.ConsumePost());
			long started = P.LastPostUseTime;
			UnbiasedTime.Offset = TimeSpan.FromTicks(Period.Ticks / 2);
			// A second spend half a period later keeps the clock that the first spend started.
			Assert.Equal(0, PlayerData.ConsumePost());
			Assert.Equal(started, P.LastPostUseTime);
			// Two stamps are missing and half a period has passed, so the time to full is 2 − 0.5
			// = 1.5 periods, allowing up to one second of slack.
			Assert.InRange(PlayerData.GetStampFullLeftTicks(), Period.Ticks * 3 / 2 - TimeSpan.TicksPerSecond, Period.Ticks * 3 / 2);
			UnbiasedTime.Offset = Period;
			Assert.True(PlayerData.UpdatePostTime());
			Assert.Equal(GameManager.MAXIMUM_STAMP - 1, P.Post);
			// One stamp comes back, and the clock moves forward by exactly one period rather than
			// jumping to the current time.
			Assert.Equal(started + Period.Ticks, P.LastPostUseTime);
			P.Post = 0;
			Assert.Equal(1, PlayerData.ConsumePost());
			Assert.Equal(0, P.Post);
		}
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	static void ChangeLanguage(string language)
	{
		MenuClicks.Click("BtnSetting");
		MenuClicks.Click("BtnLanguage");
		MenuClicks.Click("Lang_" + language);
	}

	[Fact]
	public void AnAchievementIsClaimedOnce()
	{
		MenuClicks.Start();
		ChangeLanguage("Korean");
		MenuClicks.Click("BtnSettingClose", 1f);
		// The language change unlocks ach_language, whose toast title now shows in Korean.
		Assert.Equal("다국어", MenuClicks.Text("AchievementToastTitle"));
		MenuClicks.Click("BtnAchievement");
		MenuClicks.Click("BtnAccept_ach_language");
		// The claim adds one moonstone, removes the button and refuses a second claim; after
		// LoadData the balance is still only + 1.
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 1, P.Moonstone);
		Assert.Null(MenuClicks.Find("BtnAccept_ach_language"));
		Assert.False(PlayerData.RewardAchivement(P.achivementStatus.Single(a => a.Id == "ach_language")));
		PlayerData.LoadData();
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 1, P.Moonstone);
	}

	[Fact]
	public void AStampRewardPastTheCapAsksFirstAndALockedOneCannotBeClaimed()
	{
		MenuClicks.Start();
		// A count of 2 leaves the invite achievement locked, and a locked reward cannot be
		// claimed; the third invite unlocks it.
		PlayerData.setAchivementLog(ACHIVEMENT_TYPE.ACC_INVITE_COUNT, 2);
		PlayerData.CheckAchivement(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		var invite = P.achivementStatus.Single(a => a.Id == "ach_invite");
		Assert.False(invite.isUnLock);
		Assert.False(PlayerData.RewardAchivement(invite));
		PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		PlayerData.CheckAchivement(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
		Assert.True(invite.isUnLock);
		MenuClicks.Click("BtnAchievement");
		// Stamps are full at the start, so claiming first asks; BtnClose declines and nothing is
		// taken.
		MenuClicks.Click("BtnAccept_ach_invite");
		MenuClicks.Click("BtnClose");
		Assert.False(invite.isAcceptReward);
		MenuClicks.Click("BtnAccept_ach_invite");
		// Accepting claims the reward, and the stamp count reads exactly MAXIMUM_STAMP.
		MenuClicks.Click("BtnOK");
		Assert.True(invite.isAcceptReward);
		Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
	}

	[Fact]
	public void TheAdGiftBoxAddsThePickedRewardThenWaitsItsCoolDown()
	{
		MenuClicks.Start();
		P.Post = 5;
		GameHost.Wait(3f);
		int gold = P.Gold, stone = P.Moonstone, post = P.Post;
		// Waits twelve seconds for the ad to finish before the gift box is read.
		MenuClicks.Click("BtnAD", 12f);
		string got = MenuClicks.Text("GiftItemName");
		MenuClicks.Click("BtnGiftGet");
		// Exactly one general row must match all three balance changes; only its reward type may
		// move, and only by its value.
		var row = Resources.Load<bonusbox_table>("table bonusbox").dataArray.Where(r => r.Type == "general")
			.Single(r => P.Gold - gold == (r.Rewardtype == "gold" ? r.Value : 0) && P.Moonstone - stone == (r.Rewardtype == "moonstone" ? r.Value : 0)
				&& P.Post - post == (r.Rewardtype == "stamp" ? r.Value : 0));
		Assert.EndsWith(row.Value + "!", got);
		Assert.Null(MenuClicks.Find("GiftBox"));

		// The cool-down shows as mm:ss between 04:00 and 05:59, and a press during it opens no
		// box.
		Assert.Matches("^0[45]:[0-5][0-9]$", MenuClicks.Text("AdGiftText"));
		MenuClicks.Click("BtnAD", 1f);
		Assert.Null(MenuClicks.Find("GiftBox"));
		// Setting lastAdViewTime one second into the past lets the next press open the box again.
		PlayerData.lastAdViewTime = DateTime.Now.AddSeconds(-1);
		GameHost.Wait(1f);
		MenuClicks.Click("BtnAD", 1f);
		Assert.NotNull(MenuClicks.Find("GiftBox"));
	}

	[Fact]
	public void NoStampsOpenTheDailyStampBoxOnceADay()
	{
		MenuClicks.Start();
		P.Post = 0;
		// Reloading the menu with no stamps offers the daily box through TouchText.
		MenuClicks.Reload();
		Assert.True(Play.Until(() => MenuClicks.Find("TouchText") != null));
		MenuClicks.Click("TouchText", 12f);
		MenuClicks.Click("BtnGiftGet");
		var rows = Resources.Load<bonusbox_table>("table bonusbox").dataArray.Where(r => r.Type == "dailypostlack");
		// The box gives either stamps, which show up in Post, or moonstones on top of the default.
		Assert.Contains(rows, r => r.Rewardtype == "stamp" ? P.Post == r.Value : P.Moonstone == GameManager.DEFAULT_MOONSTONE + r.Value);
		P.Post = 0;
		// A second reload on the same day with no stamps offers no box.
		MenuClicks.Reload();
		Assert.Null(MenuClicks.Find("TouchText"));
	}

	[Fact]
	public void TurningMusicOffStopsItAndItStaysOffAfterARestart()
	{
		MenuClicks.Start();
		var music = SoundManager.Instance.AudioSourceInst;
		Assert.True(music.isPlaying);
		MenuClicks.Click("BtnSetting");
		MenuClicks.Click("ToggleMusic");
		Assert.False(music.isPlaying);
		Assert.Equal("Off", MenuClicks.Text("MusicState"));
		MenuClicks.Click("BtnSettingClose");
		// Restart boots again on the same data folder, so music being off must come from the save.
		MenuClicks.Restart();
		Assert.False(P.isMusicSoundON);
		Assert.False(SoundManager.Instance.AudioSourceInst.isPlaying);
		MenuClicks.Click("BtnSetting");
		Assert.Equal("Off", MenuClicks.Text("MusicState"));
		MenuClicks.Click("ToggleMusic");
		Assert.True(SoundManager.Instance.AudioSourceInst.isPlaying);
	}

	[Fact]
	public void ALanguageChangeChangesAShownTextAndIsKept()
	{
		MenuClicks.Start();
		ChangeLanguage("Korean");
		Assert.Equal("한국어", MenuClicks.Text("CurrentLanguage"));
		Assert.Equal("켜짐", MenuClicks.Text("MusicState"));
		// The language change is counted once in the achievement log.
		Assert.Equal(1, P.achivementDataLog[(int)ACHIVEMENT_TYPE.LANGUAGE_CHANGE]);
		MenuClicks.Click("BtnSettingClose");
		MenuClicks.Restart();
		Assert.Equal("Korean", LeanLocalization.CurrentLanguage);
		MenuClicks.Click("BtnSetting");
		Assert.Equal("한국어", MenuClicks.Text("CurrentLanguage"));
		Assert.Equal("켜짐", MenuClicks.Text("MusicState"));
		MenuClicks.Click("BtnLanguage");
		MenuClicks.Click("Lang_English");
		// Switching back to English turns the music state text back to On.
		Assert.Equal("On", MenuClicks.Text("MusicState"));
	}
}
