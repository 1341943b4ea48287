/*
 * Drives the game through typed GameHost commands and Play waits to a running stage 1. It then
 * checks clear rewards, saved progress, the result screen, death and revive, and tile behaviours
 * on small test maps. StartStageOne is the shared entry point and is also called from
 * ReviveAndShopTests. PlayMap wraps it with a temporary map swap. DieAndBuyHeart brings a dead run
 * back by paying gold. Every assertion reads live scene objects and the shared GameManager and
 * PlayerData instances, so each check depends on what the scene holds at that moment.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Playing a stage from the start: the world map's stage 1, the ready dialog's start, the in-game scene.
public class StageTests
{
	/// <summary>
	/// Reads GameManager.instance on every access instead of caching it, so after a retry or reload
	/// it gives the current manager; it can be null before the in-game scene exists, which is why
	/// the start waits test GM != null first.
	/// </summary>
	internal static GameManager GM { get { return GameManager.instance; } }

	// From the start to a running stage 1, as the typed commands do.
	internal static void StartStageOne()
	{
		Play.Start();
		// Both conditions are needed: the scene index can already be 2 while no level button
		// exists yet, and clicking then would find no Stage1.
		Assert.True(Play.Until(() => Application.loadedLevel == 2 && UnityEngine.Object.FindObjectsOfType<UILevelButtonGO>().Length > 0));
		GameHost.Wait(1f);
		GameHost.Execute("click Stage1");
		GameHost.Execute("click BtnStart");
		// If Play.Until gives up, Assert.True fails here, so later steps never run against a stage
		// that did not start.
		Assert.True(Play.Until(() => GM != null && GM.isGameStarted));
	}

	// Stage 1 played on one of the tiny stages in tests/maps; the shipped map comes back afterwards.
	static void PlayMap(string name, Action body)
	{
		// The swap only takes effect if the game reads this same loaded GameData when it builds
		// stage 1; the map path climbs two folders up from Resources.Folder to reach
		// tests/maps/<name>.tmx.
		var data = Resources.Load<GameData>(GameManager.GAMEDATA_PATH);
		var shipped = data.mapData[0];
		data.mapData[0] = TileMapData.ImportMap(Path.Combine(Resources.Folder, "..", "..", "tests", "maps", name + ".tmx"));
		// The finally puts the shipped map back even when StartStageOne or an assertion in body
		// throws, so later tests that load stage 1 get the real map.
		try
		{
			StartStageOne();
			body();
		}
		finally { data.mapData[0] = shipped; }
	}

	/// <summary>
	/// Single throws when no tile, or more than one tile, at (x, y) carries a T, so the test maps
	/// must hold exactly one such tile there; the inner GetComponent uses Unity's object-to-bool
	/// test for presence.
	/// </summary>
	static T Tile<T>(int x, int y) where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<TileBase>().Single(t => t.x == x && t.y == y && t.GetComponent<T>()).GetComponent<T>();
	}

	/// <summary>
	/// The implicit Vector3-to-Vector2 conversion drops z, so only the map-plane position is
	/// compared.
	/// </summary>
	static Vector2 PlayerPos { get { return GM.player.transform.position; } }

	// Waits for the revive offer after a death and takes its heart for gold.
	internal static void DieAndBuyHeart()
	{
		// The offer must start within 5 s of the death, and dead is read only from the player's
		// CharControl.
		Assert.True(Play.Until(() => GM.bonusHeart.isProgress, 5f));
		GameHost.Execute("call BonusHeart.OnClickBuy");
		Assert.True(Play.Until(() => !GM.player.GetComponent<CharControl>().isDead, 3f));
		// The reset lets go of the steering buttons, which a press in the very next frame would meet.
		GameHost.Wait(0.2f);
	}

	[Fact]
	public void ClearingStageOneStoresItsStatusAndRewardsAndOpensStageTwo()
	{
		StartStageOne();
		// The balances are taken after the start, so the comparisons below count only what the
		// clear pays.
		int gold = PlayerData.instance.Gold, stone = PlayerData.instance.Moonstone;
		GameHost.Execute("hold Right 2");
		GameHost.Wait(5f);
		var status = PlayerData.instance.GetLevelStatus(0);
		Assert.NotNull(status);
		// A clear time outside 1 to 10 s points to a clear that did not come from this two-second
		// run.
		Assert.InRange(status.clearTime, 1f, 10f);
		Assert.Equal(new[] { true, true, true }, status.lastMissionClear);
		Assert.True(status.mission.All(m => m.isClear));
		// 3 coins, and the missions' 50 + 30 gold and 1 moonstone.
		Assert.Equal(83, GameManager.lastRewardGold);
		// The 83 must appear both in lastRewardGold and in the balance, so the reward is reported
		// and paid.
		Assert.Equal(gold + 83, PlayerData.instance.Gold);
		Assert.Equal(stone + 1, PlayerData.instance.Moonstone);
		Assert.Equal(1, PlayerData.instance.openLevelCount);

		GameHost.Execute("click BtnHome");
		Assert.True(Play.Until(() => Application.loadedLevel == 2 && UnityEngine.Object.FindObjectsOfType<UILevelButtonGO>().Length > 0));
		// The lock flags are read only once lastUnlockLevelID is back to -1.
		Assert.True(Play.Until(() => GameManager.lastUnlockLevelID == -1));
		var buttons = UnityEngine.Object.FindObjectsOfType<UILevelButtonGO>();
		var one = buttons.Single(b => b.levelID == 0);
		Assert.False(buttons.Single(b => b.levelID == 1).isLock);
		Assert.True(buttons.Single(b => b.levelID == 2).isLock);
		// Every star on stage 1's button must show the second sprite, spr_star[1].
		Assert.All(one.stars, s => Assert.Same(one.spr_star[1], s.sprite));

		// The clear was saved.
		PlayerData.LoadData();
		// LoadData reloads the saved data, while status still holds the earlier object, so equal
		// values show that the save reached storage.
		Assert.Equal(status.clearTime, PlayerData.instance.GetLevelStatus(0).clearTime);
		Assert.Equal(gold + 83, PlayerData.instance.Gold);
	}

	[Fact]
	public void TheResultShowsTheRunsTimeAndStarsAndALaterSlowerClearPaysOnlyItsCoins()
	{
		StartStageOne();
		GameHost.Execute("hold Right 2");
		GameHost.Wait(7f);
		var result = GM.gameResult;
		var status = PlayerData.instance.GetLevelStatus(0);
		Assert.True(result.rootContents.activeInHierarchy);
		// F2 rounds to two decimals, so a lastTime of 12.3456 is shown as "12.35 sec".
		Assert.Equal(string.Format("{0:F2} sec", status.lastTime), result.clearTimeText.text);
		Assert.Contains("star3", result.animStars.triggerLog);
		Assert.All(result.mission, m => Assert.True(m.star.enabled));
		// The first reward text holds the 83 gold and the second holds the 1 moonstone.
		Assert.Equal("83", result.rewardText[0].text);
		Assert.Equal("1", result.rewardText[1].text);

		// Again, past the 30 s time mission: its star stays won, this run shows two, the best time stays.
		float best = status.clearTime;
		int gold = PlayerData.instance.Gold, stone = PlayerData.instance.Moonstone;
		GameHost.Execute("click BtnRetry");
		Assert.True(Play.Until(() => GM != null && GM.isGameStarted));
		// Standing still for 31 s before moving pushes the clear time past the 30 s mission.
		GameHost.Wait(31f);
		GameHost.Execute("hold Right 2");
		GameHost.Wait(7f);
		result = GM.gameResult;
		// lastMissionClear records only this run, while mission[2].isClear keeps the earlier win.
		Assert.Equal(new[] { true, true, false }, status.lastMissionClear);
		Assert.True(status.mission[2].isClear);
		Assert.Equal(best, status.clearTime);
		Assert.True(status.lastTime > 31f);
		Assert.Equal(string.Format("{0:F2} sec", status.lastTime), result.clearTimeText.text);
		Assert.Contains("star2", result.animStars.triggerLog);
		// A repeat clear pays only the 3 coins, and no moonstone.
		Assert.Equal("3", result.rewardText[0].text);
		Assert.Equal(gold + 3, PlayerData.instance.Gold);
		Assert.Equal(stone, PlayerData.instance.Moonstone);
		Assert.Equal(1, PlayerData.instance.openLevelCount);

		// Closed while the game stands paused, the result still hides its contents.
		Time.timeScale = 0f;
		result.close();
		GameHost.Wait(1f);
		// Time is restored before the assertion, so a failure does not leave the game frozen for
		// later code.
		Time.timeScale = 1f;
		Assert.False(result.rootContents.activeSelf);
	}

	[Fact]
	public void TouchingAThornKillsAndTheReviveRestoresTheStage()
	{
		StartStageOne();
		var start = PlayerPos;
		// The nearest coin is taken by the lowest x, which is the first one a run to the right
		// reaches.
		var coin = UnityEngine.Object.FindObjectsOfType<TileBase>().Where(t => t.gid == GameManager.GID_COIN).OrderBy(t => t.x).First();
		// 0.7 s of running right must be enough to pick that coin up.
		GameHost.Execute("hold Right 0.7");
		Assert.False(coin.gameObject.activeSelf);
		Assert.Equal(1, GM.getCoin);
		GameHost.Execute("hold Left 3");
		Assert.True(GM.player.GetComponent<CharControl>().isDead);
		DieAndBuyHeart();
		// The revive turns the collected coin back on and resets the count to 0.
		Assert.True(coin.gameObject.activeSelf);
		Assert.Equal(0, GM.getCoin);
		Assert.Equal(start.x, PlayerPos.x);
		// x must match exactly, while y may sit up to 1 unit above the start, which allows for a
		// drop onto the ground.
		Assert.InRange(PlayerPos.y, start.y, start.y + 1f);
		Assert.True(GM.isGameStarted);
	}

	[Fact]
	public void ASpringThrowsThePlayerHigherThanGround()
	{
		PlayMap("spring", () =>
		{
			var spring = Tile<TileBase>(3, 7);
			float top = 0f;
			// The peak height is sampled over 120 frames, so a jump that tops out later than that
			// is not measured.
			for (int i = 0; i < 120; i++) { GameHost.Frame(); top = Mathf.Max(top, PlayerPos.y); }
			Assert.Contains("action", spring.GetComponentInChildren<Animator>().triggerLog);
			// A plain bounce rises about 0.7 above its tile; the spring's jump, 1.6 times as fast, about 1.8.
			Assert.InRange(top - (spring.transform.position.y + 0.24f), 1.5f, 2.2f);
		});
	}

	[Fact]
	public void AfterTheReviveTheFallenBlockIsBackTheMoverMovesAndABombsCountdownIsGone()
	{
		PlayMap("fall", () =>
		{
			var block = Tile<ActionFall>(3, 6);
			var mover = UnityEngine.Object.FindObjectOfType<ActionMove>();
			var bomb = Tile<ActionBoom>(6, 6);
			var home = block.transform.position;
			// Within 1.5 s the block must both trigger and drop more than 0.2 below its home.
			GameHost.Wait(1.5f);
			Assert.True(block.isOn);
			Assert.True(block.transform.position.y < home.y - 0.2f);
			// The bomb is set off as a bounce on it does, and the run ends before it goes off.
			bomb.Action();
			DieAndBuyHeart();
			// Exact position, kinematic again and isOn false together show that the block was
			// reset, not just caught mid-fall.
			Assert.Equal(home, block.transform.position);
			Assert.True(block.GetComponent<Rigidbody2D>().isKinematic);
			Assert.False(block.isOn);
			float x = mover.transform.position.x;
			// The mover must keep moving after the revive, so its x has to change within 3 s.
			GameHost.Wait(3f);
			Assert.NotEqual(x, mover.transform.position.x);
			Assert.False(bomb.isOn);
			Assert.DoesNotContain("clear", bomb.GetComponent<Animator>().triggerLog);
		});
	}

	[Fact]
	public void ASwitchTogglesTheBarriersOfItsGroupOnly()
	{
		PlayMap("switch", () =>
		{
			var sw = Tile<ActionRemote>(3, 6);
			var mine = Tile<ActionThunder>(5, 6);
			var other = Tile<ActionThunder>(6, 6);
			// The barrier starts on, and its collider is checked too, because the collider is what
			// blocks the player.
			Assert.True(mine.isOn && mine.GetComponent<Collider2D>().enabled);
			Assert.True(Play.Until(() => sw.isOn, 3f));
			Assert.False(mine.isOn);
			Assert.False(mine.GetComponent<Collider2D>().enabled);
			// The barrier at (6, 6) keeps its state while mine at (5, 6) follows the switch.
			Assert.True(other.isOn && other.GetComponent<Collider2D>().enabled);
			Assert.True(Play.Until(() => !sw.isOn, 3f));
			Assert.True(mine.isOn && mine.GetComponent<Collider2D>().enabled);
		});
	}

	[Fact]
	public void ATeleporterSendsThePlayerToItsExit()
	{
		PlayMap("teleport", () =>
		{
			// The map must hold one teleporter with isIN false, or Single throws.
			var exit = UnityEngine.Object.FindObjectsOfType<ActionTeleport>().Single(t => !t.isIN);
			Assert.True(Play.Until(() => Mathf.Abs(PlayerPos.x - exit.transform.position.x) < 0.01f, 3f));
			GameHost.Wait(2f);
			// After 2 s more the player must still be within 0.05 of the exit, so the player does
			// not drift or get sent back.
			Assert.InRange(PlayerPos.x, exit.transform.position.x - 0.05f, exit.transform.position.x + 0.05f);
		});
	}
}

// The revive offer after the last heart is lost (BonusHeart), and the in-game shop.
public class ReviveAndShopTests
{
	static GameManager GM { get { return GameManager.instance; } }

	[Fact]
	public void AHeartForGoldCostsHeartAddCostAndGoldGoneMeanwhileBuysNothing()
	{
		StageTests.StartStageOne();
		int gold = PlayerData.instance.Gold;
		GameHost.Execute("hold Left 3");
		Assert.True(GM.bonusHeart.coin.activeInHierarchy);
		StageTests.DieAndBuyHeart();
		Assert.Equal(gold - GameManager.HEART_ADD_COST, PlayerData.instance.Gold);
		Assert.Equal(1, GM.ingameHeart);

		GameHost.Execute("hold Left 3");
		Assert.True(Play.Until(() => GM.bonusHeart.isProgress, 5f));
		PlayerData.instance.Gold = GameManager.HEART_ADD_COST - 1;
		GameHost.Execute("click BtnBuyHeart");
		GameHost.Wait(1f);
		Assert.Equal(GameManager.HEART_ADD_COST - 1, PlayerData.instance.Gold);
		Assert.True(GM.dialogs[0].activeSelf);
		Assert.False(GM.isGameStarted);
	}

	[Fact]
	public void ShortOfGoldTheAdGivesTheHeartAndSkippingItEndsTheGame()
	{
		StageTests.StartStageOne();
		PlayerData.instance.Gold = GameManager.HEART_ADD_COST - 1;
		GameHost.Execute("hold Left 3");
		Assert.True(Play.Until(() => GM.bonusHeart.isProgress, 5f));
		Assert.True(GM.bonusHeart.adview.activeInHierarchy);
		Assert.False(GM.bonusHeart.coin.activeInHierarchy);
		GameHost.Execute("click BtnAdHeart");
		Assert.True(Play.Until(() => !GM.player.GetComponent<CharControl>().isDead, 3f));
		GameHost.Wait(0.2f);
		Assert.Equal(GameManager.HEART_ADD_COST - 1, PlayerData.instance.Gold);
		Assert.Equal(1f, Time.timeScale);

		GameHost.Execute("hold Left 3");
		Assert.True(Play.Until(() => GM.bonusHeart.isProgress, 5f));
		GameHost.Execute("click BtnSkip");
		GameHost.Execute("click BtnSkip");
		GameHost.Wait(1.5f);
		Assert.True(GM.dialogs[0].activeSelf);
		int stamps = PlayerData.instance.Post;
		GameHost.Execute("click BtnGameOverRetry");
		Assert.True(Play.Until(() => GM != null && GM.isGameStarted));
		Assert.Equal(stamps - 1, PlayerData.instance.Post);
	}

	[Fact]
	public void AnIngameShopItemChangesTheBalancesItsPriceAllows()
	{
		StageTests.StartStageOne();
		GameHost.Execute("click BtnShop");
		Assert.True(GM.dialogs[3].activeSelf);
		int gold = PlayerData.instance.Gold, stone = PlayerData.instance.Moonstone, stamps = PlayerData.instance.Post;
		GameHost.Execute("click BtnBuy201");
		Assert.Equal(gold - 100, PlayerData.instance.Gold);
		Assert.Equal(stamps + 1, PlayerData.instance.Post);
		Assert.Equal((gold - 100).ToString(), UIIngameShop.instance.textGold.text);
		Assert.Equal((gold - 100).ToString(), GM.goldText.text);
		Assert.True(UICommonPopup.instance.isOpen);
		UICommonPopup.Close(true);

		GameHost.Execute("click BtnBuy101");
		Assert.Equal(stone - 5, PlayerData.instance.Moonstone);
		Assert.Equal(gold - 100 + 500, PlayerData.instance.Gold);
		UICommonPopup.Close(true);

		// Too little gold: the price is refused, the balances stay.
		PlayerData.instance.Gold = 99;
		UIIngameShop.UpdateShop();
		var pack = UnityEngine.Object.FindObjectsOfType<UIShopIngameItem>().Single(i => i.itemID == 201);
		Assert.False(pack.buyButton.interactable);
		pack.buyButton.onClick.Invoke();
		Assert.Equal(99, PlayerData.instance.Gold);
		Assert.Equal(stamps + 1, PlayerData.instance.Post);

		// Escape closes the shop first, then pauses and resumes the run.
		GameHost.Execute("key Escape");
		Assert.False(GM.dialogs[3].activeSelf);
		Assert.False(GM.isGamePause);
		GameHost.Execute("key Escape");
		Assert.True(GM.isGamePause && GM.dialogs[1].activeSelf);
		Assert.Equal(0f, Time.timeScale);
		GameHost.Execute("key Escape");
		Assert.False(GM.isGamePause || GM.dialogs[1].activeSelf);
	}
}
