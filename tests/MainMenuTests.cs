/*
 * Drives the main menu and the world map through Play.Start and GameHost command lines ("click",
 * "call", "wait", "key") and checks PlayerData, the open dialog, scene indexes and the text lines
 * Play.Shown() reports. ToMainMenu starts the game up to a ready menu; tests change PlayerData
 * directly, often through NoStamps or Cleared, and then call ReloadMainMenu so the menu's start-up
 * logic reads the new state. Some tests also reload saved data with PlayerData.LoadData to show a
 * change was stored, and some load the stage scene (index 3) from the ready dialog.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The main menu and the world map from the start: one test a job, then the rules they rest on.
public class MainMenuTests
{
	static void ToMainMenu()
	{
		Play.Start();
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		// Level index 2 is the main menu scene; MainMenuReady is then polled before any test acts
		// on it.
		Assert.True(Play.MainMenuReady());
	}

	// Loads the main menu again, as coming back from a stage does.
	static void ReloadMainMenu()
	{
		// The menu's start-up logic runs again after this load, so PlayerData changed before the
		// call shows up only after it.
		Application.LoadLevel("MainMenu");
		GameHost.Frame();
		Assert.True(Play.MainMenuReady());
	}

	/// <summary>
	/// Runs each command line in order through GameHost.
	/// </summary>
	static void Do(params string[] lines) { foreach (var line in lines) GameHost.Execute(line); }


	static void NoStamps()
	{
		// No stamps left and the last use set to now, so no time has passed since stamps were last
		// spent.
		PlayerData.instance.Post = 0;
		PlayerData.instance.LastPostUseTime = UnbiasedTime.Instance.Now().Ticks;
	}

	/// <summary>
	/// Both shortcuts read the static instance on each access, so they pick up the new objects
	/// after a reload.
	/// </summary>
	static UIMainControl Main { get { return UIMainControl.instance; } }
	static WorldMap Map { get { return WorldMapController.instance.worldmap; } }

	// --- job 2: main menu

	[Fact]
	public void WithNoStampsTheMainMenuOpensTheDailyStampBoxAndPlaysItsMusic()
	{
		// Cleared under a lock on the list itself, before start-up plays the menu music into it.
		lock (AudioSource.played) AudioSource.played.Clear();
		ToMainMenu();
		Assert.Contains("BGM: bgm1", AudioSource.played);
		Assert.Contains("SoundManager/BGM: playing bgm1", Play.Shown());
		// With the start-up stamps the daily box stays closed; only after NoStamps and a reload
		// does it open.
		Assert.False(Main.giftBoxResultEffect.dailyRoot.activeSelf);
		NoStamps();
		ReloadMainMenu();
		GameHost.Wait(1f);
		Assert.True(Main.giftBoxResultEffect.dailyRoot.activeSelf);
		Assert.Contains("TouchText: Touch the box!", Play.Shown());
	}

	[Fact]
	public void AGainAnimatesItsCounterAndTheBadgesFollowTheFlags()
	{
		ToMainMenu();
		PlayerData.instance.Gold += 7;
		PlayerData.isNewAchivement = true;
		Main.UpdatePlayerData();
		GameHost.Frame();
		// Right after the gain the label still shows the old amount: the counter climbs over time
		// and shows the new total only after the 3-second wait.
		Assert.Equal(GameManager.DEFAULT_GOLD.ToString(), Main.playerGold.text);
		Assert.True(Main.newAchievment.enabled);
		// A gain also spawns an ObtainEffect image under the pooler's parent.
		Assert.Contains(Main.obtainEffectPooler.transform.parent.GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.name.StartsWith("ObtainEffect"));
		GameHost.Wait(3f);
		Assert.Equal((GameManager.DEFAULT_GOLD + 7).ToString(), Main.playerGold.text);
		Do("click BtnAchievement");
		// Opening achievements clears both the flag and the badge.
		Assert.False(PlayerData.isNewAchivement);
		Assert.False(Main.newAchievment.enabled);
	}

	[Fact]
	public void TheIntroTakesNoInputUntilTheNavigationHasFadedIn()
	{
		ToMainMenu();
		var input = UnityEngine.Object.FindObjectOfType<EventSystem>();
		Do("call UIMainControl.Intro", "click Stage1");
		// Straight after the intro starts, the EventSystem is off, so the click on Stage1 opens no
		// dialog.
		Assert.False(input.enabled);
		Assert.Null(Main.currentDialogs);
		// After 1.6 seconds the navigation has faded in fully and input is back.
		Do("wait 1.6");
		Assert.True(input.enabled);
		Assert.Equal(1f, Main.navigation.alpha);
		Assert.True(Main.navigation.interactable);
	}

	[Fact]
	public void TheHiddenKeyStageIsPickedOnceAChapterIsOpenAndKeptForThreeVisits()
	{
		ToMainMenu();
		// -1 means no hidden key stage has been picked yet.
		Assert.Equal(-1, PlayerData.instance.CurrentHiddenKeyLevel);
		Do("call UIMainControl.Debug_AllClear", "click BtnOK");
		ReloadMainMenu();
		// The pick happens on the reload after every chapter is cleared, and must be a stage that
		// exists.
		int level = PlayerData.instance.CurrentHiddenKeyLevel;
		Assert.InRange(level, 0, PlayerData.instance.levelStatusCount - 1);
		// The map draws its icons before the pick, so the key shows from the next visit on.
		for (int visit = 2; visit >= 0; visit--)
		{
			ReloadMainMenu();
			Assert.Equal(level, PlayerData.instance.CurrentHiddenKeyLevel);
			Assert.Equal(visit, PlayerData.instance.HiddenKeyShowCount);
			Assert.True(Map.GetActiveLevelIcon(level).hiddenKeyGO.activeSelf);
		}
		ReloadMainMenu();
		Assert.Equal(3, PlayerData.instance.HiddenKeyShowCount);
	}

	// --- job 3: world map

	[Fact]
	public void ClickingAnOpenStageOpensItsReadyDialogAndALockedOneDoesNot()
	{
		ToMainMenu();
		// Set to 3 first so the test can tell whether a click changed it.
		GameManager.currentLevelIdx = 3;
		Do("click Stage2");
		// Stage2 is locked on a fresh start, so neither a dialog opens nor the index changes.
		Assert.Null(Main.currentDialogs);
		Assert.Equal(3, GameManager.currentLevelIdx);
		Do("click Stage1");
		Assert.Same(Main.dialogs[0], Main.currentDialogs);
		Assert.Equal(0, GameManager.currentLevelIdx);
		// -1 for a regular stage, against 0 when the first hidden stage is opened from the
		// summary.
		Assert.Equal(-1, GameManager.currentDataIdx);
		Assert.Contains("ReadyStage: Stage 1", Play.Shown());
	}

	[Fact]
	public void DraggingScrollsTheMapAndStopsAtItsEnds()
	{
		ToMainMenu();
		Assert.Equal(0f, Map.offset);
		Do("call MapDrag.Drag -400", "wait 3");
		// A 400-unit drag left ends clamped at maxOffset, and the map camera follows the offset.
		Assert.Equal(Map.maxOffset, Map.offset, 3);
		Assert.Equal(Map.offset, Map.WorldmapCharCamera.transform.position.x, 3);
		Assert.Contains("Stage 1: open, 0/3 stars, you are here (off screen)", Play.Shown());
		Do("call MapDrag.Drag 400", "wait 3");
		// Dragging back ends clamped at 0.
		Assert.Equal(0f, Map.offset, 3);
	}

	[Fact]
	public void SkippingAStageSpendsMoonstonesAndPlaysTheNextStagesUnlock()
	{
		ToMainMenu();
		var input = UnityEngine.Object.FindObjectOfType<EventSystem>();
		Do("click Stage1", "call UIMainControl.StageSkip");
		// The skip costs STAGE_SKIP moonstones and opens one level.
		Assert.Equal(GameManager.DEFAULT_MOONSTONE - GameManager.STAGE_SKIP, PlayerData.instance.Moonstone);
		Assert.Equal(1, PlayerData.instance.openLevelCount);
		Assert.Null(Main.currentDialogs);
		var next = Map.GetActiveLevelIcon(1);
		Assert.True(next.isLock);
		// While the next stage's unlock plays, the icon is still locked and input is off; 5
		// seconds later it is unlocked, the "action" trigger has fired and input is on again.
		Assert.False(input.enabled);
		GameHost.Wait(5f);
		Assert.False(next.isLock);
		Assert.Contains("action", next.unlock.triggerLog);
		// -1 marks that no unlock is waiting to be played.
		Assert.Equal(-1, GameManager.lastUnlockLevelID);
		Assert.True(input.enabled);
		PlayerData.LoadData();
		Assert.Equal(1, PlayerData.instance.openLevelCount);
		// A skipped stage is saved with 999.99 as its clear time, which the ready dialog shows as
		// its record.
		Assert.Equal(999.99f, PlayerData.instance.GetLevelStatus(0).clearTime);
	}

	// --- job 4: ready dialog and start

	[Fact]
	public void StartingWithOneStampSpendsItAndLoadsTheStage()
	{
		ToMainMenu();
		PlayerData.instance.Post = 1;
		// BtnStart is tapped twice; the second tap must neither spend a stamp nor bring up the
		// popup.
		Do("click Stage1", "click BtnStart", "click BtnStart");
		Assert.Equal(0, PlayerData.instance.Post);
		Assert.False(UICommonPopup.instance.isOpen);
		Assert.True(Play.Until(() => Application.loadedLevel == 3));
		// The loading tip shows from the start until the stage is up.
		Assert.Contains("sceneLoaderCanvas(Clone)/Tip: ", Play.Shown());
		Assert.True(Play.Until(() => GameManager.instance != null && GameManager.instance.isGameStarted));
		// The loader is hidden once the stage has started.
		Assert.False(SceneLoader.instance.gameObject.activeSelf);
		PlayerData.LoadData();
		Assert.Equal(0, PlayerData.instance.Post);
	}

	[Fact]
	public void StartingWithNoStampOffersTheStampShop()
	{
		ToMainMenu();
		NoStamps();
		// The first tap of the day opens the daily stamp box instead.
		Do("click Stage1", "wait 1");
		Assert.Null(Main.currentDialogs);
		Assert.True(Main.giftBoxResultEffect.dailyRoot.activeSelf);
		// With this flag set, the next tap on Stage1 goes to the ready dialog instead of the daily
		// box.
		PlayerData.instance.CheckDailyChanceTime = true;
		Do("click Stage1", "click BtnStart", "wait 2");
		// Without stamps the start is refused and the game stays on the main menu.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Contains("Not enough Stamp. Go to the shop?", Play.Shown());
		Do("click BtnOK");
		Assert.Same(Main.dialogs[(int)DialogIndex.POSTSHOP], Main.currentDialogs);
	}

	[Fact]
	public void SkippingWithTooFewMoonstonesChangesNothingAndOffersTheMoonstoneShop()
	{
		ToMainMenu();
		PlayerData.instance.Moonstone = GameManager.STAGE_SKIP - 1;
		Do("click Stage1", "call UIMainControl.StageSkip");
		Assert.Equal(GameManager.STAGE_SKIP - 1, PlayerData.instance.Moonstone);
		// The failed skip leaves the open count and the level records as they were.
		Assert.Equal(0, PlayerData.instance.openLevelCount);
		Assert.Equal(0, PlayerData.instance.levelStatusCount);
		Assert.Contains("Not enough Moonstone. Go to the shop?", Play.Shown());
		Do("click BtnOK");
		Assert.Same(Main.dialogs[(int)DialogIndex.SHOP], Main.currentDialogs);
		// With every stage open there is nothing to skip.
		Do("click BtnMoonstoneShopClose", "wait 1");
		// Opens every stage and gives exactly enough moonstones to skip, so only the lack of a
		// stage to skip can stop it.
		Cleared(GameManager.maxStageData, 1);
		PlayerData.instance.Moonstone = GameManager.STAGE_SKIP;
		Do("call UIMainControl.StageSkip");
		Assert.Equal(GameManager.STAGE_SKIP, PlayerData.instance.Moonstone);
		Assert.Equal(GameManager.maxStageData, PlayerData.instance.levelStatusCount);
		Assert.False(UICommonPopup.instance.isOpen);
	}

	// --- job 14: missions (and the ready dialog's record)

	[Fact]
	public void TheReadyDialogShowsTheBestTimeAndTheStarsOfTheClearedMissions()
	{
		ToMainMenu();
		var table = Resources.Load<mission_table>(GameManager.MISSION_TABLE_PATH).dataArray;
		// Three mission rows per stage; for example stage 1's third mission is row 1 * 3 + 2 = 5.
		Assert.Equal(table.Length / 3, GameManager.stageData.Count);
		Assert.Equal(table[5].Mission_type, GameManager.GetStageData(1).missions[2].type);
		Do("click Stage1", "call UIMainControl.StageSkip", "wait 5", "click Stage1");
		var ready = Main.dialogs[0].GetComponent<UIGameReady>();
		Assert.Equal("999.99 sec", ready.clearTimeText.text);
		// After a skip only the first mission counts as cleared, so stage 1 shows one star.
		Assert.Equal("star1", ready.animStars.triggerLog.Last());
		Assert.Equal(new[] { true, false, false }, ready.mission.Select(m => m.star.enabled));
		// Stage2 was opened by the skip and has no record yet, so it shows no time and no stars.
		Do("click BtnReadyClose", "click Stage2");
		Assert.Equal("No record", ready.clearTimeText.text);
		Assert.Equal("star0", ready.animStars.triggerLog.Last());
		Assert.All(ready.mission, m => Assert.False(m.star.enabled));
	}

	// --- job 17: hidden stages

	static void Cleared(int stages, int stars)
	{
		// Replaces every level record with the given number of cleared stages at 20 seconds, each
		// with the first stars of its three missions cleared; Cleared(3, 1) gives stages 0 to 2,
		// unlocked, with one star each.
		PlayerData.instance.levelStatus.Clear();
		for (int i = 0; i < stages; i++)
			PlayerData.instance.levelStatus.Add(new LevelStatus
			{
				levelidx = i, clearTime = 20f, isUnLock = true,
				mission = Enumerable.Range(0, 3).Select(m => new MissionStatus { isClear = m < stars }).ToArray(),
			});
		// Kept equal to the number of records so the menu sees every listed stage as open.
		PlayerData.instance.openLevelCount = stages;
	}

	[Fact]
	public void PlayingAHiddenStageFromTheSummarySpendsTheHiddenKey()
	{
		ToMainMenu();
		Do("call UIMainControl.Debug_AllClear", "click BtnOK");
		// Clearing every stage marks a new hidden stage on the badge; opening the summary clears
		// it.
		Assert.True(Main.newHiddenStage.enabled);
		PlayerData.instance.HiddenKey = 1;
		int stamps = PlayerData.instance.Post;
		Do("click SummaryHandle", "wait 1");
		Assert.False(Main.newHiddenStage.enabled);
		Do("click BtnHiddenPlay1");
		Assert.Same(Main.dialogs[0], Main.currentDialogs);
		Assert.Equal(0, GameManager.currentDataIdx);
		Assert.Contains("ReadyStage: Hidden stage 1", Play.Shown());
		Do("click BtnStart");
		// The hidden stage spends the key instead of a stamp.
		Assert.Equal(0, PlayerData.instance.HiddenKey);
		Assert.Equal(stamps, PlayerData.instance.Post);
		Assert.True(Play.Until(() => Application.loadedLevel == 3));
	}

	[Fact]
	public void AHiddenChapterOpensAtItsStarsIsMarkedNewOnceAndNeedsAKey()
	{
		ToMainMenu();
		var summary = UISummary.instance;
		// The number of stars the first hidden chapter needs to open.
		int need = summary.hiddenDataRaw.dataArray[0].Unlock_value;
		// One stage short with one star each gives need - 1 stars, so the chapter stays shut.
		Cleared(need - 1, 1);
		summary.SummaryUpdate();
		Assert.Equal(-1, PlayerData.lastOpenChapter);
		Assert.False(PlayerData.isNewChapter);
		Do("click SummaryHandle", "wait 1");
		Assert.Contains("ChapterStars: " + (need - 1) + "/" + need, Play.Shown());
		Assert.Contains("ChapterLockedText: locked", Play.Shown());
		// The second click on the handle closes the summary again.
		Do("click SummaryHandle", "wait 1");

		Cleared(need, 1);
		summary.SummaryUpdate();
		Assert.Equal(0, PlayerData.lastOpenChapter);
		Assert.True(PlayerData.isNewChapter);
		PlayerData.isNewChapter = false;
		summary.SummaryUpdate();
		// The chapter is marked new only once: a further update does not set the flag again.
		Assert.False(PlayerData.isNewChapter);

		// Without a hidden key the start only says so.
		PlayerData.instance.HiddenKey = 0;
		int stamps = PlayerData.instance.Post;
		Do("click SummaryHandle", "wait 1", "click BtnHiddenPlay1", "click BtnStart", "wait 2");
		Assert.Contains("You need a hidden key.", Play.Shown());
		// The refused start spends no stamp and leaves the game on the main menu.
		Assert.Equal(stamps, PlayerData.instance.Post);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void TheFinderArrowLeadsBackToTheHiddenKeyStage()
	{
		ToMainMenu();
		PlayerData.instance.CurrentHiddenKeyLevel = 0;
		var left = Main.naviHiddenLeft.GetComponentInChildren<UIHiddenKeyFinder>();
		Assert.False(left.isShowing);
		// Scrolled away from stage 0, the left finder shows and its click scrolls back to offset 0
		// and hides it.
		Do("call MapDrag.Drag -400", "wait 3");
		Assert.True(left.isShowing);
		Assert.Contains("HiddenKeyFinderLeftText: < hidden key", Play.Shown());
		Do("click HiddenKeyFinderLeft", "wait 1");
		Assert.Equal(0f, Map.offset, 3);
		Assert.False(left.isShowing);
	}

	// --- job 18: world-map bonus characters

	static bool Running(string skin) { return Engine.AllObjects().Any(g => g.name == "Bonus_" + skin && g.activeInHierarchy); }

	[Fact]
	public void TappingABonusCharacterGivesGoldOncePerCoolDown()
	{
		ToMainMenu();
		Assert.True(Play.Until(() => Running("booto1")));
		Assert.Contains("Bonus booto1: tap for gold", Play.Shown());
		Do("click Bonus_booto1", "wait 0.5");
		int gold = PlayerData.instance.Gold;
		// One tap gives 5 to 9 gold.
		Assert.InRange(gold, GameManager.DEFAULT_GOLD + 5, GameManager.DEFAULT_GOLD + 9);
		// The tap time is stored under character 1; it must lie within the last minute by
		// UnbiasedTime.
		Assert.InRange((UnbiasedTime.Instance.Now() - PlayerData.DataWorldmapCharBounus[1]).TotalSeconds, 0, 60);
		// Another owned one, priced in moonstones, still runs and gives more; then neither comes back in the cool-down.
		PlayerData.instance.HaveCharactor.Add(4);
		// Once character 4 is owned it runs instead of booto1 and its tap pays 10 to 19 gold.
		Assert.True(Play.Until(() => Running("booto4")));
		Assert.False(Running("booto1"));
		Do("click Bonus_booto4", "wait 0.5");
		Assert.InRange(PlayerData.instance.Gold, gold + 10, gold + 19);
		gold = PlayerData.instance.Gold;
		// For 25 seconds afterwards neither character runs again.
		for (int i = 0; i < 25; i++) { GameHost.Wait(1f); Assert.False(Running("booto1") || Running("booto4")); }
		PlayerData.LoadData();
		Assert.Equal(gold, PlayerData.instance.Gold);
	}

	// --- job 25: more games, help, coupon, links

	[Fact]
	public void MoreGamesListsTheGamesOfTheLanguageAndOpensTheirLinks()
	{
		ToMainMenu();
		Do("click BtnMoreGame");
		var moreGame = Main.dialogs[(int)DialogIndex.MORE_GAME].GetComponent<UIMoreGame>();
		Assert.Same(moreGame.gameObject, Main.currentDialogs);
		// Only one game is listed, and its select button opens that game's link.
		Assert.Equal(1, moreGame.CellRoot.childCount);
		Do("click SelectBtn");
		Assert.Equal(moreGame.Datas[0].Link, Application.openedUrls.Last());
		Do("click BtnMoreGameClose", "click BtnCoupon");
		Assert.Same(Main.dialogs[(int)DialogIndex.COUPON], Main.currentDialogs);
		// The ad button is hidden while the coupon dialog is open.
		Assert.False(Main.btnAD.activeSelf);
	}

	[Fact]
	public void TheHelpIsAcceptedOnlyAfterThreeSeconds()
	{
		ToMainMenu();
		Do("click BtnHelp", "click BtnHelpAccept");
		// An accept before 3 seconds have passed leaves the help open.
		Assert.True(Main.MainHelpManualInst.gameObject.activeSelf);
		Do("wait 3", "click BtnHelpAccept", "wait 0.1");
		// Compared with == rather than Assert.Null because a destroyed Unity object equals null
		// only through Unity's own equality.
		Assert.True(Main.MainHelpManualInst == null);
	}

	[Fact]
	public void TheYouTubeAndRatingButtonsShowPastTheirStagesUntilUsed()
	{
		ToMainMenu();
		Assert.False(Main.YouTubeBtnRoot.activeSelf);
		// Ten stages with three stars each bring up both buttons on the next reload.
		Cleared(10, 3);
		ReloadMainMenu();
		Assert.True(Main.YouTubeBtnRoot.activeSelf);
		Assert.True(Main.RatingBtnRoot.activeSelf);
		int opened = Application.openedUrls.Count;
		Do("click BtnYouTube", "click BtnRating");
		// Each button opens one URL and then hides, and they stay hidden after a reload.
		Assert.Equal(2, Application.openedUrls.Count - opened);
		Assert.False(Main.YouTubeBtnRoot.activeSelf);
		Assert.False(Main.RatingBtnRoot.activeSelf);
		ReloadMainMenu();
		Assert.False(Main.YouTubeBtnRoot.activeSelf);
		Assert.False(Main.RatingBtnRoot.activeSelf);
	}

	// --- job 26: back button

	[Fact]
	public void EscapeClosesTheOpenDialogThenAsksBeforeQuitting()
	{
		ToMainMenu();
		Do("click Stage1", "key Escape");
		// The first Escape closes the ready dialog; the next asks before quitting.
		Assert.Null(Main.currentDialogs);
		Do("key Escape");
		Assert.Contains("PopupMessage: Quit the game?", Play.Shown());
		Do("click BtnClose", "wait 1");
		// Closing the question does not quit.
		Assert.False(Application.quitRequested);
		Assert.False(UICommonPopup.instance.isOpen);
		Do("key Escape", "click BtnOK");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void EscapePausesARunningStageAndClosesItsShopFirst()
	{
		ToMainMenu();
		Do("click Stage1", "click BtnStart");
		Assert.True(Play.Until(() => GameManager.instance != null && GameManager.instance.isGameStarted));
		var game = GameManager.instance;
		Do("key Escape");
		// Escape in a running stage pauses it and stops time.
		Assert.True(game.isGamePause);
		Assert.Equal(0f, Time.timeScale);
		Do("key Escape", "click BtnShop");
		Assert.False(game.isGamePause);
		// From the pause, the shop opens as dialog 3 with the game running; Escape then closes the
		// shop without pausing.
		Assert.True(game.dialogs[3].activeSelf);
		Do("key Escape");
		Assert.False(game.dialogs[3].activeSelf);
		Assert.False(game.isGamePause);
	}

	[Fact]
	public void EscapeClosesTheTopmostFirst()
	{
		ToMainMenu();
		// The summary panel, then a popup over the ready dialog, check that Escape closes only the
		// topmost one each time.
		Do("click SummaryHandle", "wait 1");
		Assert.True(UISummary.isPanelOpen);
		Do("key Escape", "wait 1");
		Assert.False(UISummary.isPanelOpen);
		Assert.False(UICommonPopup.instance.isOpen);
		PlayerData.instance.Moonstone = 0;
		Do("click Stage1", "call UIMainControl.StageSkip");
		Assert.True(UICommonPopup.instance.isOpen);
		Do("key Escape", "wait 1");
		Assert.False(UICommonPopup.instance.isOpen);
		// After the popup closes, the ready dialog is still open and the next Escape closes it.
		Assert.Same(Main.dialogs[0], Main.currentDialogs);
		Do("key Escape");
		Assert.Null(Main.currentDialogs);
	}

	// --- job 27: loading tips and sound

	[Fact]
	public void ALoadingTipIsAnEnabledRowWithItsIcon()
	{
		ToMainMenu();
		var rows = Resources.Load<loading_table>("table loading").dataArray;
		var loader = SceneLoader.instance;
		// Thirty shows give room for the random pick to hit several rows; each tip text must match
		// exactly one row, enabled, with its icon.
		for (int i = 0; i < 30; i++)
		{
			loader.Show();
			var row = rows.Single(r => Lean.LeanLocalization.GetTranslationText(r.Language_id) == loader.descText.text);
			Assert.True(row.Enable);
			Assert.Equal(row.Image, loader.iconImage.sprite.name);
		}
		loader.Hide();
		// Hiding clears the icon.
		Assert.Null(loader.iconImage.sprite);
	}

	[Fact]
	public void SoundPlaysOnlyWhileItsPlayerDataFlagIsOn()
	{
		ToMainMenu();
		var sound = SoundManager.Instance;
		// Stopped before clearing so the music already playing does not stand in the way of the
		// next play.
		sound.StopBGM();
		lock (AudioSource.played) AudioSource.played.Clear();
		PlayerData.instance.isMusicSoundON = false;
		PlayerData.instance.isEffectSoundON = false;
		sound.PlayBGM("2");
		sound.PlaySFX("3");
		// With both flags off, neither music nor effect plays.
		Assert.Empty(AudioSource.played);
		PlayerData.instance.isMusicSoundON = true;
		PlayerData.instance.isEffectSoundON = true;
		sound.PlayBGM("2");
		sound.PlaySFX("3");
		sound.PlaySFX("3");
		// The second effect call, inside the hold, is dropped, so only one effect entry is
		// recorded.
		Assert.Equal(new[] { "BGM: bgm2", "FX: sfx3" }, AudioSource.played);
		// The same effect plays again once its 0.1 s hold is over.
		GameHost.Wait(0.2f);
		sound.PlaySFX("3");
		Assert.Equal(2, AudioSource.played.Count(p => p == "FX: sfx3"));
	}
}
