/*
 * Drives the running game through GameHost commands and checks the ad, offerwall and notification
 * flows against the call lists and balances kept by the *StandIn classes. Every test starts
 * through StartToMainMenu or StartStageOne, and both call ResetAds first, because those records
 * are static and would otherwise carry over from the previous test. A test then clicks named
 * buttons, lets game time pass, and compares the recorded SDK calls with the player's hearts,
 * currencies, time scale and saved data.
 */
using System.Linq;
using GoogleMobileAds.Api;
using TapjoyUnity;
using TnkAd;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class AdTests
{
	// The start on fresh stand-ins (their records and balances are static), up to the main menu with the ad SDKs set up.
	static void StartToMainMenu()
	{
		// Cleared before Play.Start so the calls the game makes while it sets up the ad SDKs land
		// in empty records.
		ResetAds();
		Play.Start();
		// Level index 2 is the main menu scene; the ready flag is polled as well, because the
		// scene index alone is set before the menu has finished its own setup.
		Assert.True(Play.Until(() => Application.loadedLevel == 2 && UIMainControl.instance != null && UIMainControl.instance.isReadyMainMenuControl));
		GameHost.Wait(4f);
	}

	static void ResetAds()
	{
		AdvertisementStandIn.Reset(); AdColonyStandIn.Reset(); VungleStandIn.Reset();
		GoogleMobileAdsStandIn.Reset(); InMobiStandIn.Reset(); TapjoyStandIn.Reset(); TnkStandIn.Reset();
	}

	static void StartStageOne()
	{
		ResetAds();
		StageTests.StartStageOne();
		GameHost.Wait(1f);
	}

	/// <summary>
	/// Uses activeInHierarchy, so a button whose parent is hidden counts as not shown even if it is
	/// active itself.
	/// </summary>
	static bool Active(string name) { return Engine.AllObjects().Any(g => g.name == name && g.activeInHierarchy); }

	// Dies on the thorns left of the spawn; with no gold left the revive offer is the ad.
	static void DieWithoutGold()
	{
		PlayerData.instance.Gold = 0;
		GameHost.Execute("hold Left 2");
		// Gives the death and the game-over panel up to 3 seconds to bring up the ad button.
		Assert.True(Play.Until(() => Active("BtnAdHeart"), 3f));
	}

	[Fact]
	public void AReviveByAdRestoresThePlayerWithTimeRunning()
	{
		StartStageOne();
		var gm = GameManager.instance;
		var start = gm.player.transform.position;
		DieWithoutGold();
		Assert.Equal(0, gm.ingameHeart);
		GameHost.Execute("click BtnAdHeart");
		GameHost.Wait(1f);

		// Exactly one Show call on the Advertisement records: the first revive video goes to that
		// network and is played only once.
		Assert.Single(AdvertisementStandIn.Calls, c => c.StartsWith("Show"));
		Assert.Equal(1, gm.ingameHeart);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(gm.isGameStarted);
		Assert.False(Active("GameOver"));
		float time = gm.playTime;
		GameHost.Wait(0.5f);
		// Half a second of waiting must add about half a second of play time, which shows the
		// clock runs at normal speed again after the revive.
		Assert.InRange(gm.playTime - time, 0.45f, 0.55f);
		// The revived player must be within one unit of the spawn on x, so the revive puts them
		// back rather than leaving them at the thorns.
		Assert.True(Mathf.Abs(gm.player.transform.position.x - start.x) < 1f);
	}

	[Fact]
	public void ASkippedVideoGivesNoHeartAndResumesAndTheNextVideoComesFromTheNextNetwork()
	{
		StartStageOne();
		var gm = GameManager.instance;
		// A skipped result stands for a video the player did not finish; the heart count then
		// stays at 1.
		AdvertisementStandIn.Result = ShowResult.Skipped;
		GameHost.Execute("click BtnFreeHeart");
		Assert.Equal(1, gm.ingameHeart);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Active("BtnFreeHeart"));

		DieWithoutGold();
		GameHost.Execute("click BtnAdHeart");
		GameHost.Wait(1f);
		// The second video is shown by AdColony, not Advertisement again: each video moves on to
		// the next network.
		Assert.Single(AdColonyStandIn.Calls, c => c.StartsWith("ShowVideoAd"));
		Assert.Equal(1, gm.ingameHeart);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AnInterstitialShownFromAnotherOnesDismissRunsItsOwnCallback()
	{
		StartToMainMenu();
		var dismissed = new System.Collections.Generic.List<string>();
		// The second ShowFullBanner is called from inside the first one's dismiss callback; both
		// callbacks must run, in that order, so the nested call does not lose its own callback.
		AdManager.Instance.ShowFullBanner(() =>
		{
			dismissed.Add("first");
			AdManager.Instance.ShowFullBanner(() => dismissed.Add("second"));
		});
		GameHost.Wait(0.5f);
		Assert.Equal(new[] { "first", "second" }, dismissed);
	}

	[Fact]
	public void TheGiftBoxAdGivesItsRewardOnceAndKeepsItsCoolDown()
	{
		StartToMainMenu();
		var p = PlayerData.instance;
		int[] before = { p.Moonstone, p.Gold, p.Post };
		GameHost.Execute("click BtnAD");
		// Waits up to 15 seconds for the video to end and the gift button to appear.
		Assert.True(Play.Until(() => Active("BtnGiftGet"), 15f));
		GameHost.Execute("click BtnGiftGet");
		GameHost.Execute("click BtnAD");
		// The second tap must do nothing: after 12 more seconds no new gift button shows and,
		// further down, Show is still recorded only once.
		GameHost.Wait(12f);
		Assert.False(Active("BtnGiftGet"));

		int[] gained = { p.Moonstone - before[0], p.Gold - before[1], p.Post - before[2] };
		var rows = Resources.Load<bonusbox_table>("table bonusbox").dataArray.Where(r => r.Type == "general");
		// The reward is a single currency, and its amount equals the Value of some row of type
		// "general" in the bonusbox table.
		Assert.Single(gained, g => g != 0);
		Assert.Contains(gained.Sum(), rows.Select(r => r.Value));
		Assert.Single(AdvertisementStandIn.Calls, c => c.StartsWith("Show"));
		// lastAdViewTime lies 3 to 5 minutes ahead of now, which the countdown on the menu reads
		// from after the reload.
		Assert.InRange((PlayerData.lastAdViewTime - System.DateTime.Now).TotalMinutes, 3, 5);

		// Back on the main menu, the box still counts down and a tap shows no ad.
		Application.LoadLevel("MainMenu");
		Assert.True(Play.MainMenuReady());
		GameHost.Wait(4f);
		Assert.StartsWith("04:", Engine.AllObjects().First(g => g.name == "AdGiftText").GetComponent<TMPro.TextMeshProUGUI>().text);
		GameHost.Execute("click BtnAD");
		Assert.Single(AdvertisementStandIn.Calls, c => c.StartsWith("Show"));
	}

	[Fact]
	public void OfferwallPointsBecomeMoonstonesOnceAndTheOfferwallsTakeTurns()
	{
		// Static sequence reset so the first tap of this test opens Tapjoy.
		UIMainControl.openRewardSeq = 0;
		StartToMainMenu();
		int moonstone = PlayerData.instance.Moonstone;
		TapjoyStandIn.Balance = 10;
		GameHost.Execute("click BtnFreeMoonstone");
		GameHost.Wait(4f);
		Assert.Equal(moonstone + 10, PlayerData.instance.Moonstone);
		// The whole balance of 10 is spent and turned into 10 moonstones.
		Assert.Equal(0, TapjoyStandIn.Balance);
		Assert.True(Active("BtnOK"));
		GameHost.Execute("click BtnOK");

		TnkStandIn.Points = 10;
		GameHost.Execute("click BtnFreeMoonstone");
		GameHost.Wait(4f);
		GameHost.Execute("click BtnFreeMoonstone");
		GameHost.Wait(4f);
		Assert.Equal(moonstone + 20, PlayerData.instance.Moonstone);
		Assert.Equal(0, TnkStandIn.Points);
		// Across three taps Tapjoy opens twice and Tnk once, but each balance is spent only once;
		// Tapjoy's second opening finds a balance of 0 and spends nothing.
		Assert.Single(TapjoyStandIn.Calls, c => c.StartsWith("SpendCurrency"));
		Assert.Single(TnkStandIn.Calls, c => c.StartsWith("purchaseItem"));
		Assert.Equal(2, TapjoyStandIn.Calls.Count(c => c.StartsWith("ShowContent")));
		Assert.Single(TnkStandIn.Calls, c => c.StartsWith("popupAdList"));
		// Reloading the saved data must give the same total, so the converted moonstones were
		// stored.
		PlayerData.LoadData();
		Assert.Equal(moonstone + 20, PlayerData.instance.Moonstone);
	}

	[Fact]
	public void LeavingTheAppSetsTheThreeRemindersAndComingBackCancelsThem()
	{
		// These two records are not covered by ResetAds and are cleared here.
		LocalNotificationStandIn.Reset(); EveryplayStandIn.Reset();
		StartToMainMenu();
		Assert.Equal(new[] { "SetDisableSingleCoreDevices True", "IsSupported" }, EveryplayStandIn.Calls);
		Engine.ApplicationPause(true);
		// Three reminders, with the second and third delays twice and three times the first.
		Assert.Equal(new long[] { 259200, 518400, 777600 }, LocalNotificationStandIn.Scheduled.Values.Select(n => n.Delay).OrderBy(d => d));
		Engine.ApplicationPause(false);
		Assert.Empty(LocalNotificationStandIn.Scheduled);
		Engine.ApplicationQuit();
		// Quitting schedules the three reminders again after the resume cleared them.
		Assert.Equal(3, LocalNotificationStandIn.Scheduled.Count);
	}
}
