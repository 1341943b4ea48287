using System;
using System.IO;
using System.Linq;
using Soomla.Store;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The main menu as a new user reaches it, and clicks on its objects by name.
public static class MenuClicks
{
	public static void Start()
	{
		Play.Start();
		Ready();
	}

	// Starts the program again on the same data folder.
	public static void Restart()
	{
		GameHost.Boot();
		Ready();
	}

	// Loads the main menu again, as coming back from a stage does.
	public static void Reload()
	{
		Application.LoadLevel(2);
		GameHost.Frame();
		Ready();
	}

	static void Ready()
	{
		Assert.True(Play.MainMenuReady());
		GameHost.Wait(0.5f);
	}

	/// <summary>
	/// When several active objects share a name, the last one listed is used.
	/// </summary>
	public static GameObject Find(string name) { return Engine.AllObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy); }

	public static void Click(string name, float wait = 0.1f)
	{
		Assert.True(Find(name) != null, "nothing active named " + name);
		GameHost.Execute("click " + name);
		GameHost.Wait(wait);
	}

	public static string Text(string name) { return Find(name).GetComponent<TMP_Text>().text; }

	public static bool IsOpen(DialogIndex dialog) { return UIMainControl.instance.dialogs[(int)dialog].activeInHierarchy; }
}

public class ShopTests
{
	static PlayerData P { get { return PlayerData.instance; } }

	[Fact]
	public void AGoldPackBoughtWithMoonstonesMovesBothBalancesAndSaves()
	{
		MenuClicks.Start();
		MenuClicks.Click("BtnGoldShop");
		// Pack 101 costs 5 moonstones and gives 500 gold, and both balances survive LoadData.
		MenuClicks.Click("BtnBuy101");
		Assert.Equal(GameManager.DEFAULT_MOONSTONE - 5, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 500, P.Gold);
		PlayerData.LoadData();
		Assert.Equal(GameManager.DEFAULT_MOONSTONE - 5, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 500, P.Gold);
	}

	[Fact]
	public void AGoldPackWithTooFewMoonstonesOffersTheMoonstoneShop()
	{
		MenuClicks.Start();
		MenuClicks.Click("BtnGoldShop");
		// Pack 102, confirmed with OK, takes every starting moonstone; the + 1200 gold asserted at
		// the end comes from it alone.
		MenuClicks.Click("BtnBuy102");
		MenuClicks.Click("BtnOK");
		Assert.Equal(0, P.Moonstone);
		MenuClicks.Click("BtnBuy101");
		// With no moonstones, pack 101 asks; declining keeps the gold shop open, while accepting
		// switches to the moonstone shop.
		MenuClicks.Click("BtnClose");
		Assert.True(MenuClicks.IsOpen(DialogIndex.GOLDSHOP));
		MenuClicks.Click("BtnBuy101");
		MenuClicks.Click("BtnOK");
		Assert.True(MenuClicks.IsOpen(DialogIndex.SHOP));
		Assert.False(MenuClicks.IsOpen(DialogIndex.GOLDSHOP));
		Assert.Equal(0, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 1200, P.Gold);
	}

	// Runs the action with the console (the game's, the HTTP layer's and the in-process server's log) captured.
	static string Logged(Action action)
	{
		var text = new StringWriter();
		var console = Console.Out;
		// The writer is synchronized because the in-process server writes to the console from its
		// own thread; the old writer comes back in the finally block.
		Console.SetOut(TextWriter.Synchronized(text));
		try { action(); }
		finally { Console.SetOut(console); }
		return text.ToString();
	}

	[Fact]
	public void ACashPackGoesToTheStoreWhichAnswersUnpaidSoNothingIsGivenOrSent()
	{
		MenuClicks.Start();
		StoreStandIn.Reset();
		string log = Logged(() =>
		{
			MenuClicks.Click("BtnMoonstoneShop");
			MenuClicks.Click("BtnBuy301");
			// The condition is never true, so this simply runs frames for one second while the
			// store answers.
			Play.Until(() => false, 1f);
		});
		Assert.Equal("Cash_pack_01", StoreStandIn.Purchases.Single().ItemId);
		Assert.Equal(GameManager.DEFAULT_MOONSTONE, P.Moonstone);
		Assert.Equal("Purchase failed.", MenuClicks.Find("PopupMessage").GetComponent<UnityEngine.UI.Text>().text);
		// After the failed purchase the event system is enabled again, so the menu takes input.
		Assert.True(EventSystem.current.enabled);
		// An unpaid purchase reports nothing to the server.
		Assert.DoesNotContain("CashProductBuy", log);
	}

	[Fact]
	public void APaidCashPackAddsItsMoonstonesAndReportsThePurchase()
	{
		MenuClicks.Start();
		StoreStandIn.Reset();
		string log = Logged(() =>
		{
			MenuClicks.Click("BtnMoonstoneShop");
			StoreStandIn.NextPurchaseSucceeds = true;
			MenuClicks.Click("BtnBuy302");
			Play.Until(() => false, 1f);
		});
		// Pack 302, paid, adds 60 moonstones and reports the purchase.
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 60, P.Moonstone);
		Assert.Contains("CashProductBuy", log);
	}

	[Fact]
	public void AStampPackThatDoesNotFitIsRefusedBeforeItIsPaid()
	{
		MenuClicks.Start();
		MenuClicks.Click("BtnStampShop");
		// At full stamps, pack 201 is refused before any gold is spent.
		MenuClicks.Click("BtnBuy201");
		Assert.Equal(GameManager.DEFAULT_GOLD, P.Gold);
		Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
		// One below the maximum, the pack costs 100 gold and fills the count to exactly
		// MAXIMUM_STAMP.
		P.Post = GameManager.MAXIMUM_STAMP - 1;
		MenuClicks.Click("BtnBuy201");
		Assert.Equal(GameManager.DEFAULT_GOLD - 100, P.Gold);
		Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
	}

	[Fact]
	public void APremiumStampPassFillsTheStampsAndPlaysAreFreeUntilItEnds()
	{
		MenuClicks.Start();
		try
		{
			P.Moonstone = 30;
			P.Post = 2;
			MenuClicks.Click("BtnStampShop");
			// The pass costs all 30 moonstones, fills the stamps and shows its PremiumStamp
			// marker.
			MenuClicks.Click("BtnBuy203");
			Assert.Equal(0, P.Moonstone);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
			Assert.True(MenuClicks.Find("PremiumStamp") != null);
			// While the pass lasts a play spends nothing; 1.1 days later it has ended and a play
			// takes one stamp.
			Assert.Equal(0, PlayerData.ConsumePost());
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
			UnbiasedTime.Offset = TimeSpan.FromDays(1.1);
			Assert.Equal(0, PlayerData.ConsumePost());
			Assert.Equal(GameManager.MAXIMUM_STAMP - 1, P.Post);
		}
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	[Fact]
	public void ACharacterIsBoughtAndSelectedAndKeptAfterARestart()
	{
		MenuClicks.Start();
		MenuClicks.Click("BtnCharacterShop");
		Assert.Equal("250", MenuClicks.Text("CharacterPrice3"));
		MenuClicks.Click("BtnCharacter3");
		// Confirming the 250 gold price turns the label to Select; a second click picks the
		// character and marks it In use.
		MenuClicks.Click("BtnOK", 2f);
		Assert.Equal(GameManager.DEFAULT_GOLD - 250, P.Gold);
		Assert.Equal("Select", MenuClicks.Text("CharacterPrice3"));
		MenuClicks.Click("BtnCharacter3");
		Assert.Equal(3, P.currentCharUID);
		Assert.Equal("In use", MenuClicks.Text("CharacterPrice3"));
		Assert.Equal("Select", MenuClicks.Text("CharacterPrice1"));

		MenuClicks.Restart();
		Assert.Equal(3, P.currentCharUID);
		// After a restart the player owns characters 1 and 3, with 3 still in use.
		Assert.Equal(new[] { 1, 3 }, P.HaveCharactor.Select(c => (int)c).OrderBy(c => c));
		MenuClicks.Click("BtnCharacterShop");
		Assert.Equal("In use", MenuClicks.Text("CharacterPrice3"));
	}

	[Fact]
	public void TheInUseButtonOfACellThatOfferedABuyDoesNotBuyAgain()
	{
		MenuClicks.Start();
		MenuClicks.Click("BtnCharacterShop");
		MenuClicks.Click("BtnCharacterShopClose");
		// A restored save owns and uses the character this cell offered for sale.
		P.HaveCharactor.Add(3);
		P.currentCharUID = 3;
		MenuClicks.Click("BtnCharacterShop");
		Assert.Equal("In use", MenuClicks.Text("CharacterPrice3"));
		// Clicking an In use cell neither charges gold nor adds a second copy.
		MenuClicks.Click("BtnCharacter3");
		Assert.Equal(GameManager.DEFAULT_GOLD, P.Gold);
		Assert.Single(P.HaveCharactor, c => c == 3);
	}

	[Fact]
	public void AStageGatedCharacterUnlocksForSaleWhenItsStageOpens()
	{
		MenuClicks.Start();
		P.openLevelCount = 1;
		// With one open stage no new character unlocks; opening the second and reloading unlocks
		// character 2 and raises the new flag, which opening the shop clears.
		Assert.False(PlayerData.CharactorUnlockCheck());
		P.openLevelCount = 2;
		MenuClicks.Reload();
		Assert.Contains(P.UnlockCharactor, c => c == 2);
		Assert.True(PlayerData.isNewCharacter);
		MenuClicks.Click("BtnCharacterShop");
		Assert.False(PlayerData.isNewCharacter);
		Assert.Equal("100", MenuClicks.Text("CharacterPrice2"));
		// Character 2 sells for 100 gold.
		MenuClicks.Click("BtnCharacter2");
		Assert.Equal(GameManager.DEFAULT_GOLD - 100, P.Gold);
	}
}
