using System;
using System.IO;
using System.Linq;
using Soomla.Store;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The main menu as a new user reaches it, and clicks on its objects by name.
public static class Menu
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
		Assert.True(Play.Until(() => UIMainControl.instance != null && UIMainControl.instance.isReadyMainMenuControl));
		GameHost.Wait(0.5f);
	}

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
		Menu.Start();
		Menu.Click("BtnGoldShop");
		Menu.Click("BtnBuy101");
		Assert.Equal(GameManager.DEFAULT_MOONSTONE - 5, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 500, P.Gold);
		PlayerData.LoadData();
		Assert.Equal(GameManager.DEFAULT_MOONSTONE - 5, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 500, P.Gold);
	}

	[Fact]
	public void AGoldPackWithTooFewMoonstonesOffersTheMoonstoneShop()
	{
		Menu.Start();
		Menu.Click("BtnGoldShop");
		Menu.Click("BtnBuy102");
		Menu.Click("BtnOK");
		Assert.Equal(0, P.Moonstone);
		Menu.Click("BtnBuy101");
		Menu.Click("BtnClose");
		Assert.True(Menu.IsOpen(DialogIndex.GOLDSHOP));
		Menu.Click("BtnBuy101");
		Menu.Click("BtnOK");
		Assert.True(Menu.IsOpen(DialogIndex.SHOP));
		Assert.False(Menu.IsOpen(DialogIndex.GOLDSHOP));
		Assert.Equal(0, P.Moonstone);
		Assert.Equal(GameManager.DEFAULT_GOLD + 1200, P.Gold);
	}

	// Runs the action with the console (the game's, the HTTP layer's and the in-process server's log) captured.
	static string Logged(Action action)
	{
		var text = new StringWriter();
		var console = Console.Out;
		Console.SetOut(TextWriter.Synchronized(text));
		try { action(); }
		finally { Console.SetOut(console); }
		return text.ToString();
	}

	[Fact]
	public void ACashPackGoesToTheStoreWhichAnswersUnpaidSoNothingIsGivenOrSent()
	{
		Menu.Start();
		StoreStandIn.Reset();
		string log = Logged(() =>
		{
			Menu.Click("BtnMoonstoneShop");
			Menu.Click("BtnBuy301");
			Play.Until(() => false, 1f);
		});
		Assert.Equal("Cash_pack_01", StoreStandIn.Purchases.Single().ItemId);
		Assert.Equal(GameManager.DEFAULT_MOONSTONE, P.Moonstone);
		Assert.Equal("Purchase failed.", Menu.Find("PopupMessage").GetComponent<UnityEngine.UI.Text>().text);
		Assert.True(EventSystem.current.enabled);
		Assert.DoesNotContain("CashProductBuy", log);
	}

	[Fact]
	public void APaidCashPackAddsItsMoonstonesAndReportsThePurchase()
	{
		Menu.Start();
		StoreStandIn.Reset();
		string log = Logged(() =>
		{
			Menu.Click("BtnMoonstoneShop");
			StoreStandIn.NextPurchaseSucceeds = true;
			Menu.Click("BtnBuy302");
			Play.Until(() => false, 1f);
		});
		Assert.Equal(GameManager.DEFAULT_MOONSTONE + 60, P.Moonstone);
		Assert.Contains("CashProductBuy", log);
	}

	[Fact]
	public void APremiumStampPassFillsTheStampsAndPlaysAreFreeUntilItEnds()
	{
		Menu.Start();
		try
		{
			P.Moonstone = 30;
			P.Post = 2;
			Menu.Click("BtnStampShop");
			Menu.Click("BtnBuy203");
			Assert.Equal(0, P.Moonstone);
			Assert.Equal(GameManager.MAXIMUM_STAMP, P.Post);
			Assert.True(Menu.Find("PremiumStamp") != null);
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
		Menu.Start();
		Menu.Click("BtnCharacterShop");
		Assert.Equal("250", Menu.Text("CharacterPrice3"));
		Menu.Click("BtnCharacter3");
		Menu.Click("BtnOK", 2f);
		Assert.Equal(GameManager.DEFAULT_GOLD - 250, P.Gold);
		Assert.Equal("Select", Menu.Text("CharacterPrice3"));
		Menu.Click("BtnCharacter3");
		Assert.Equal(3, P.currentCharUID);
		Assert.Equal("In use", Menu.Text("CharacterPrice3"));
		Assert.Equal("Select", Menu.Text("CharacterPrice1"));

		Menu.Restart();
		Assert.Equal(3, P.currentCharUID);
		Assert.Equal(new[] { 1, 3 }, P.HaveCharactor.Select(c => (int)c).OrderBy(c => c));
		Menu.Click("BtnCharacterShop");
		Assert.Equal("In use", Menu.Text("CharacterPrice3"));
	}

	[Fact]
	public void TheInUseButtonOfACellThatOfferedABuyDoesNotBuyAgain()
	{
		Menu.Start();
		Menu.Click("BtnCharacterShop");
		Menu.Click("BtnCharacterShopClose");
		// A restored save owns and uses the character this cell offered for sale.
		P.HaveCharactor.Add(3);
		P.currentCharUID = 3;
		Menu.Click("BtnCharacterShop");
		Assert.Equal("In use", Menu.Text("CharacterPrice3"));
		Menu.Click("BtnCharacter3");
		Assert.Equal(GameManager.DEFAULT_GOLD, P.Gold);
		Assert.Single(P.HaveCharactor, c => c == 3);
	}

	[Fact]
	public void AStageGatedCharacterUnlocksForSaleWhenItsStageOpens()
	{
		Menu.Start();
		P.openLevelCount = 1;
		Assert.False(PlayerData.CharactorUnlockCheck());
		P.openLevelCount = 2;
		Menu.Reload();
		Assert.Contains(P.UnlockCharactor, c => c == 2);
		Assert.True(PlayerData.isNewCharacter);
		Menu.Click("BtnCharacterShop");
		Assert.False(PlayerData.isNewCharacter);
		Assert.Equal("100", Menu.Text("CharacterPrice2"));
		Menu.Click("BtnCharacter2");
		Assert.Equal(GameManager.DEFAULT_GOLD - 100, P.Gold);
	}
}
