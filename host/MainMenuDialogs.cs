// Scene 2's dialogs (UIMainControl.dialogs in DialogIndex order), the common popups kept across scenes, the cell
// templates the scrollers copy, and the builder's helpers: UI node makers, and the small host components that stand in
// for what the scene's art and animation clips do on the device (a closing clip that hides its popup, a tap on a world
// sprite that lands on the map panel above it, the drawn state of a stage icon or a badge).
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MainMenuDialogs
{
	/// <summary>
	/// Shop table uids sold by each shop dialog: moonstone packs (cash), gold packs, stamp packs with the premium pass.
	/// </summary>
	public static int[] MoonstoneShopIDs = { 301, 302 };
	public static int[] GoldShopIDs = { 101, 102 };
	public static int[] StampShopIDs = { 201, 202, 203 };

	/// <summary>
	/// The dialogs in DialogIndex order, each inactive (the ready dialog stays active with its contents hidden, as
	/// UIGameReady.Awake leaves it). Dialogs with an IDialog open and close through their UIDialogCloser.
	/// </summary>
	public static GameObject[] BuildDialogs(Transform parent, UIMainControl main, out UIShop characterShop)
	{
		var root = MenuUI.Panel("Dialogs", parent).transform;
		var dialogs = new GameObject[(int)DialogIndex.SETTING + 1];
		dialogs[(int)DialogIndex.READY] = BuildReady(root, main).gameObject;
		dialogs[(int)DialogIndex.SHOP] = BuildShop("MoonstoneShop", "Moonstone shop", root, main, MoonstoneShopIDs);
		dialogs[(int)DialogIndex.GOLDSHOP] = BuildShop("GoldShop", "Gold shop", root, main, GoldShopIDs);
		dialogs[(int)DialogIndex.POSTSHOP] = BuildShop("StampShop", "Stamp shop", root, main, StampShopIDs);
		characterShop = BuildCharacterShop(root, main);
		dialogs[(int)DialogIndex.PICK_BOOTO_SHOP] = characterShop.gameObject;
		dialogs[(int)DialogIndex.COMPLETE] = BuildAchievements(root, main).gameObject;
		dialogs[(int)DialogIndex.MORE_GAME] = BuildMoreGame(root, main).gameObject;
		dialogs[(int)DialogIndex.COUPON] = BuildCoupon(root, main);
		dialogs[(int)DialogIndex.NEW_CHARACTER] = BuildNewCharacter(root, main);
		dialogs[(int)DialogIndex.MULTIPLAY] = BuildMultiplay(root, main).gameObject;
		dialogs[(int)DialogIndex.SETTING] = BuildSetting(root, main).gameObject;
		for (int i = 1; i < dialogs.Length; i++) dialogs[i].SetActive(false);
		return dialogs;
	}

	// --- 0: ready

	static UIGameReady BuildReady(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("ReadyDialog", parent);
		var ready = go.AddComponent<UIGameReady>();
		go.AddComponent<UIDialogCloser>();
		ready.star_on = MenuUI.Sprite("star_on");
		ready.star_off = MenuUI.Sprite("star_off");
		ready.missionTypeIcon = new[] { MenuUI.Sprite("mission_clear"), MenuUI.Sprite("mission_time"), MenuUI.Sprite("mission_coin"), MenuUI.Sprite("mission_letter"), MenuUI.Sprite("mission_moonstone") };

		var contents = MenuUI.Panel("ReadyContents", go.transform, typeof(Animator));
		ready.rootContents = contents;
		ready.rootAnim = contents.GetComponent<Animator>();
		var t = contents.transform;
		ready.stageText = MenuUI.Label("ReadyStage", t, "");
		ready.clearTimeText = MenuUI.Label("ReadyClearTime", t, "");
		ready.animStars = MenuUI.Panel("ReadyStars", t, typeof(Animator)).GetComponent<Animator>();

		ready.mission = new UIMission[3];
		for (int i = 0; i < 3; i++)
		{
			var m = MenuUI.Panel("ReadyMission" + (i + 1), t).AddComponent<UIMission>();
			m.star = MenuUI.Img("Star", m.transform);
			m.typeIcon = MenuUI.Img("TypeIcon", m.transform);
			m.rewardIcon = MenuUI.Img("RewardIcon", m.transform);
			m.infinity = MenuUI.Img("Infinity", m.transform);
			m.typeValue = MenuUI.UText("TypeValue", m.transform, "");
			m.rewardValue = MenuUI.UText("RewardValue", m.transform, "");
			ready.mission[i] = m;
		}

		ready.hiddenKeyGO = MenuUI.Panel("ReadyHiddenKey", t);
		MenuUI.Img("KeyIcon", ready.hiddenKeyGO.transform, "icon_hiddenkey");
		ready.hiddenKeyCount = MenuUI.Label("HiddenKeyCount", ready.hiddenKeyGO.transform, "0");

		var start = MenuUI.ButtonNode("BtnStart", t, "Start", main.GameStart);
		ready.stampIcon = MenuUI.Img("StampCostIcon", start.transform, "icon_stamp");
		ready.hiddenKeyIcon = MenuUI.Img("HiddenKeyCostIcon", start.transform, "icon_hiddenkey");
		ready.skipStage = MenuUI.ButtonNode("BtnSkip", t, "Skip", main.StageSkip);
		ready.stageSkip = MenuUI.Label("SkipCost", ready.skipStage.transform, "");
		MenuUI.ButtonNode("BtnReadyClose", t, "Close", main.CloseDialog);
		return ready;
	}

	// --- 1, 2, 3: the shops of UIShopItem

	static GameObject BuildShop(string name, string title, Transform parent, UIMainControl main, int[] ids)
	{
		var go = MenuUI.Panel(name, parent);
		MenuUI.Label(name + "Title", go.transform, title);
		var list = MenuUI.Panel(name + "Items", go.transform, typeof(VerticalLayoutGroup)).transform;
		foreach (int id in ids)
		{
			var cell = MenuUI.Panel("ShopItem" + id, list);
			var item = cell.AddComponent<UIShopItem>();
			item.itemID = id;
			item.buyButton = MenuUI.ButtonNode("BtnBuy" + id, cell.transform, null, null);
			item.unitSprite = MenuUI.Img("Unit" + id, item.buyButton.transform);
			item.priceText = MenuUI.Label("Price" + id, item.buyButton.transform, "");
			item.ItemCount = MenuUI.Label("Count" + id, cell.transform, "");
			item.bonusText = MenuUI.Label("Bonus" + id, cell.transform, "");
		}
		MenuUI.ButtonNode("Btn" + name + "Close", go.transform, "Close", main.CloseDialog);
		return go;
	}

	// --- 4: the character shop

	static UIShop BuildCharacterShop(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("CharacterShop", parent);
		var shop = go.AddComponent<UIShop>();
		MenuUI.Label("CharacterShopTitle", go.transform, "Characters");
		shop.scroller = MenuUI.Scroller("CharacterScroller", go.transform, 920f);
		shop.itemRoot = (RectTransform)shop.scroller.Container;
		shop.itemPrefab = Engine.BuildAsset(CharacterCellTemplate).GetComponent<UIShopCharacterItem>();
		MenuUI.ButtonNode("BtnCharacterShopClose", go.transform, "Close", main.CloseDialog);
		return shop;
	}

	static GameObject CharacterCellTemplate()
	{
		var go = new GameObject("CharacterCell", typeof(RectTransform), typeof(Animator));
		var cell = go.AddComponent<UIShopCharacterItem>();
		var t = go.transform;
		cell.characterImage = MenuUI.Img("CharacterImage", t);
		cell.attribute = MenuUI.Panel("Attribute", t);
		cell.itemDesc = MenuUI.Label("CharacterDesc", t, "");
		cell.imgLock = MenuUI.Img("Lock", t, "icon_lock");
		cell.noHave1 = MenuUI.Panel("NoHave1", t, typeof(Image));
		cell.noHave2 = MenuUI.Panel("NoHave2", t, typeof(Image));
		cell.useImage = MenuUI.Img("InUse", t, "icon_use");
		cell.buyButton = MenuUI.ButtonNode("BtnCharacter", t, null, null);
		cell.unitSprite = MenuUI.Img("Unit", cell.buyButton.transform);
		cell.priceText = MenuUI.Label("CharacterPrice", cell.buyButton.transform, "");
		// The cell's controller: the buy animation ends in the open character ("character_open"), which BuyAnimate
		// waits for.
		go.GetComponent<Animator>().transitions["buy"] = "character_open";
		var names = go.AddComponent<CellViewNames>();
		names.targets = new[] { cell.buyButton.gameObject, cell.priceText.gameObject, cell.itemDesc.gameObject };
		return go;
	}

	// --- 5: achievements

	static UIAchievement BuildAchievements(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("AchievementDialog", parent);
		MenuUI.Label("AchievementTitle", go.transform, "Achievements");
		var scroller = MenuUI.Scroller("AchievementScroller", go.transform, 920f);
		var achievement = go.AddComponent<UIAchievement>();
		go.AddComponent<UIDialogCloser>();
		achievement.scroller = scroller;
		achievement.cellViewPrefab = Engine.BuildAsset(AchievementCellTemplate).GetComponent<UIAchivementCellView>();
		MenuUI.ButtonNode("BtnAchievementClose", go.transform, "Close", main.CloseDialog);
		return achievement;
	}

	static GameObject AchievementCellTemplate()
	{
		var go = new GameObject("AchievementCell", typeof(RectTransform));
		var cell = go.AddComponent<UIAchivementCellView>();
		var t = go.transform;
		cell.icon = MenuUI.Img("Icon", t);
		cell.textTitle = MenuUI.Label("AchievementName", t, "");
		cell.textDesc = MenuUI.Label("AchievementDesc", t, "");
		cell.imgRewardGold = MenuUI.Img("RewardGold", t, "icon_gold");
		cell.imgRewardStone = MenuUI.Img("RewardStone", t, "icon_moonstone");
		cell.imgRewardStamp = MenuUI.Img("RewardStamp", t, "icon_stamp");
		cell.textReward = MenuUI.Label("AchievementReward", t, "");
		cell.imgComplete = MenuUI.Panel("Complete", t, typeof(Image));
		MenuUI.Label("CompleteText", cell.imgComplete.transform, "Done");
		cell.btnAccept = MenuUI.ButtonNode("BtnAccept", t, null, null);
		cell.textAccept = MenuUI.Label("AcceptText", cell.btnAccept.transform, "Claim");
		var names = go.AddComponent<CellViewNames>();
		names.targets = new[] { cell.btnAccept.gameObject, cell.textTitle.gameObject, cell.textReward.gameObject };
		return go;
	}

	// --- 6: more games

	static UIMoreGame BuildMoreGame(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("MoreGameDialog", parent);
		MenuUI.Label("MoreGameTitle", go.transform, "More games");
		var cellRoot = MenuUI.Panel("MoreGameCells", go.transform, typeof(GridLayoutGroup));
		var grid = cellRoot.GetComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(300f, 220f);
		grid.spacing = new Vector2(20f, 20f);
		var moreGame = go.AddComponent<UIMoreGame>();
		go.AddComponent<UIDialogCloser>();
		moreGame.CellRoot = (RectTransform)cellRoot.transform;
		moreGame.PrefCell = Engine.BuildAsset(MoreGameCellTemplate);
		moreGame.Datas = new[]
		{
			new MoreGameDataRaw
			{
				GameNameLoc = "moregame01", IconSprite = MenuUI.Sprite("moregame01"),
				Link = "https://play.google.com/store/apps/details?id=com.example.othergame",
				Link_IOS = "https://itunes.apple.com/app/idEXAMPLE_OTHER_GAME",
				ActivateLanguages = new List<string>(), ActivateIcons = new List<Sprite>(), ActivateURLs = new List<string>(),
			},
			// Listed only where the device's language is Korean.
			new MoreGameDataRaw
			{
				GameNameLoc = "moregame01", IconSprite = MenuUI.Sprite("moregame02"),
				Link = "https://play.google.com/store/apps/details?id=com.example.localgame", Link_IOS = "",
				ActivateLanguageEnable = true,
				ActivateLanguages = new List<string> { "Korean" }, ActivateIcons = new List<Sprite> { MenuUI.Sprite("moregame02_ko") },
				ActivateURLs = new List<string> { "https://play.google.com/store/apps/details?id=com.example.localgame&hl=ko" },
			},
		};
		MenuUI.ButtonNode("BtnMoreGameClose", go.transform, "Close", main.CloseDialog);
		return moreGame;
	}

	static GameObject MoreGameCellTemplate()
	{
		var go = new GameObject("MoreGameCell", typeof(RectTransform));
		var frame = MenuUI.Panel("Panel-frame", go.transform);
		MenuUI.Img("Icon", frame.transform);
		var select = MenuUI.ButtonNode("SelectBtn", go.transform, null, null);
		var name = MenuUI.Label("NameText", select.transform, "");
		name.gameObject.AddComponent<Lean.LeanLocalizedTMP>();
		return go;
	}

	// --- 7: coupon

	static GameObject BuildCoupon(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("CouponDialog", parent);
		MenuUI.Label("CouponTitle", go.transform, "Coupon");
		MenuUI.Label("CouponText", go.transform, "Enter your coupon code on the event page.");
		MenuUI.ButtonNode("BtnCouponClose", go.transform, "Close", main.CloseDialog);
		return go;
	}

	/// <summary>
	/// The main menu's help overlay: its accept button opens after WaitAcceptBtn seconds and removes the overlay.
	/// </summary>
	public static MainHelpManual BuildHelpManual(Transform parent)
	{
		var go = MenuUI.Panel("HelpManual", parent, typeof(Image));
		var help = go.AddComponent<MainHelpManual>();
		help.FreemoonstoneBox = MenuUI.Panel("FreeMoonstoneHelp", go.transform);
		MenuUI.Label("FreeMoonstoneHelpText", help.FreemoonstoneBox.transform, "Free moonstones: watch offers with the moonstone button.");
		help.PresentBox = MenuUI.Panel("PresentHelp", go.transform);
		MenuUI.Label("PresentHelpText", help.PresentBox.transform, "Presents: enter coupons with the present button.");
		help.AcceptBtn = MenuUI.ButtonNode("BtnHelpAccept", go.transform, "OK", null);
		help.WaitAcceptBtn = 3f;
		go.SetActive(false);
		return help;
	}

	// --- 8: new character

	static GameObject BuildNewCharacter(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("NewCharacterDialog", parent);
		MenuUI.Label("NewCharacterText", go.transform, "A new character is open!");
		MenuUI.ButtonNode("BtnNewCharacterShop", go.transform, "Characters", () => main.OpenDialog((int)DialogIndex.PICK_BOOTO_SHOP));
		MenuUI.ButtonNode("BtnNewCharacterClose", go.transform, "Close", main.CloseDialog);
		return go;
	}

	// --- 9: multiplay lobby

	static UIMultiplay BuildMultiplay(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("MultiplayDialog", parent);
		var mp = go.AddComponent<UIMultiplay>();
		go.AddComponent<UIDialogCloser>();
		MenuUI.Label("MultiplayTitle", go.transform, "Race");
		mp.statusText = MenuUI.UText("MultiplayStatus", go.transform, "");
		mp.menuRoot = MenuUI.Panel("MultiplayMenu", go.transform);
		MenuUI.ButtonNode("BtnQuickMatch", mp.menuRoot.transform, "Quick match", mp.OnQuickMatch);
		MenuUI.ButtonNode("BtnInviteFriends", mp.menuRoot.transform, "Invite friends", mp.OnInviteFriends);
		var inbox = MenuUI.ButtonNode("BtnInbox", mp.menuRoot.transform, "Invitations", mp.OnInbox);
		mp.newInvitation = MenuUI.Panel("NewInvitation", inbox.transform, typeof(Image));
		MenuUI.Label("NewInvitationText", mp.newInvitation.transform, "new");
		mp.newInvitation.SetActive(false);
		mp.waitingRoot = MenuUI.Panel("MultiplayWaiting", go.transform);
		MenuUI.ButtonNode("BtnMultiplayCancel", mp.waitingRoot.transform, "Cancel", mp.OnCancel);
		mp.gameData = Resources.Load<GameData>(GameManager.GAMEDATA_PATH);
		MenuUI.ButtonNode("BtnMultiplayClose", go.transform, "Close", main.CloseDialog);
		return mp;
	}

	// --- 10: settings

	/// <summary>
	/// The language toggles in the order of LeanLocalization.Languages (the language table's columns).
	/// </summary>
	public const int LanguageCount = 18;

	static UISetting BuildSetting(Transform parent, UIMainControl main)
	{
		var go = MenuUI.Panel("SettingDialog", parent);
		var setting = go.AddComponent<UISetting>();
		go.AddComponent<UIDialogCloser>();
		var t = go.transform;
		MenuUI.Label("SettingTitle", t, "Settings");
		go.AddComponent<UIVersionText>().text = MenuUI.Label("VersionText", t, "");

		setting.sndEffect = MenuUI.ToggleNode("ToggleEffect", t, "Sound", setting.OnEffectToggle);
		setting.sndEffectText = MenuUI.Label("EffectState", setting.sndEffect.transform, "");
		setting.sndMusic = MenuUI.ToggleNode("ToggleMusic", t, "Music", setting.OnEffectMusic);
		setting.sndMusicText = MenuUI.Label("MusicState", setting.sndMusic.transform, "");
		setting.pushMenu = MenuUI.Panel("PushMenu", t);
		setting.push = MenuUI.ToggleNode("TogglePush", setting.pushMenu.transform, "Notifications", setting.OnPush);
		setting.pushText = MenuUI.Label("PushState", setting.push.transform, "");
		setting.facebook = MenuUI.ToggleNode("ToggleFacebook", t, "Facebook", setting.OnFaceBook);
		setting.facebookText = MenuUI.Label("FacebookState", setting.facebook.transform, "");
		main.SettingFBLoginRewardIcon = RewardIcon("SettingFBLoginReward", setting.facebook.transform);

		var language = MenuUI.ButtonNode("BtnLanguage", t, "Language", () => setting.ShowLanguageSelect(true));
		setting.currentLanguage = MenuUI.Label("CurrentLanguage", language.transform, "");
		setting.languageSelect = MenuUI.Panel("LanguageSelect", t, typeof(ToggleGroup));
		var group = setting.languageSelect.GetComponent<ToggleGroup>();
		group.allowSwitchOff = true;
		var languages = Lean.LeanLocalization.Instance.Languages;
		setting.languageToggle = new Toggle[LanguageCount];
		for (int i = 0; i < LanguageCount; i++)
		{
			string lang = i < languages.Count ? languages[i] : "Language" + i;
			// Child 0 is the check mark, child 1 the language's own name (UISetting.Awake writes it).
			setting.languageToggle[i] = MenuUI.ToggleNode("Lang_" + lang, setting.languageSelect.transform, "", null, group);
		}
		MenuUI.ButtonNode("BtnLanguageClose", setting.languageSelect.transform, "Back", () => setting.ShowLanguageSelect(false));
		setting.languageSelect.SetActive(false);

		var sns = MenuUI.ButtonNode("BtnSns", t, "Google Play", setting.OnSns);
		setting.snsText = MenuUI.Label("SnsState", sns.transform, "");
		setting.SocialPlatformImg = MenuUI.Img("SocialPlatform", sns.transform);
		MenuUI.ButtonNode("BtnSnsMenu", t, "Games", () => setting.ShowSnsMenu(true));
		setting.snsMenu = MenuUI.Panel("SnsMenu", t);
		setting.SocialPlatformLoginImg = MenuUI.Img("SocialPlatformLogin", setting.snsMenu.transform);
		MenuUI.ButtonNode("BtnSnsLeaderboard", setting.snsMenu.transform, "Leaderboard", setting.OnSnsLeaderBoard);
		var ach = MenuUI.ButtonNode("BtnSnsAchievement", setting.snsMenu.transform, "Achievements", setting.OnSnsAchivement);
		setting.SocialPlatformAchivementImg = MenuUI.Img("SocialPlatformAchievement", ach.transform);
		MenuUI.ButtonNode("BtnSnsMenuClose", setting.snsMenu.transform, "Back", () => setting.ShowSnsMenu(false));
		setting.snsMenu.SetActive(false);
		setting.iconGameCenter = MenuUI.Sprite("icon_gamecenter");
		setting.iconGooglePlay = MenuUI.Sprite("icon_googleplay");
		setting.iconGameCenterAchivement = MenuUI.Sprite("icon_gamecenter_achievement");
		setting.iconGooglePlayAchivement = MenuUI.Sprite("icon_googleplay_achievement");
		MenuUI.ButtonNode("BtnVideoHelp", t, "Video", () => setting.EveryPlayHelp(true));

		// The terms and the privacy policy: each button shows its text list, read from "agree1" and "agree2".
		var terms = BuildAgreement("Terms", 0, t);
		var privacy = BuildAgreement("Privacy", 1, t);
		MenuUI.ButtonNode("BtnTerms", t, "Terms", () => ShowOnly(terms.Scroller.gameObject, privacy.Scroller.gameObject));
		MenuUI.ButtonNode("BtnPrivacy", t, "Privacy", () => ShowOnly(privacy.Scroller.gameObject, terms.Scroller.gameObject));

		// Debug buttons are in the scene but hidden.
		setting.Debug_reset = MenuUI.ButtonNode("BtnDebugReset", t, "[DEBUG] Reset", main.Debug_Reset).gameObject;
		setting.Debug_all = MenuUI.ButtonNode("BtnDebugAllClear", t, "[DEBUG] All clear", main.Debug_AllClear).gameObject;
		setting.Debug_reset.SetActive(false);
		setting.Debug_all.SetActive(false);

		MenuUI.ButtonNode("BtnSettingClose", t, "Close", main.CloseDialog);
		return setting;
	}

	static void ShowOnly(GameObject show, GameObject hide)
	{
		hide.SetActive(false);
		show.SetActive(!show.activeSelf);
	}

	static UIAgreementDialog BuildAgreement(string name, int index, Transform parent)
	{
		var go = MenuUI.Panel(name + "Agreement", parent);
		var dialog = go.AddComponent<UIAgreementDialog>();
		dialog.TextIndex = index;
		dialog.Scroller = MenuUI.Scroller(name + "Scroller", go.transform, 600f);
		var rect = (RectTransform)dialog.Scroller.transform;
		rect.sizeDelta = new Vector2(540f, 600f);
		dialog.CellViewPrefab = Engine.BuildAsset(() =>
		{
			var cellGO = new GameObject(name + "Line", typeof(RectTransform), typeof(Text));
			var cell = cellGO.AddComponent<UIAgreementCellView>();
			cell.contentText = cellGO.GetComponent<Text>();
			cell.contentText.fontSize = 24;
			return cellGO;
		}).GetComponent<UIAgreementCellView>();
		return dialog;
	}

	// --- the common popups, kept with SingletonObject in every scene after the intro

	/// <summary>
	/// UICommonPopup, UILoadingPopup, UIInvitePopup and UIAchivementPopup: SingletonObject's back button reads the first
	/// three in every scene, and the in-game shop, the result and the Facebook log-in use them, so they live under the
	/// kept SingletonObject (or at the root when there is none).
	/// </summary>
	public static void BuildCommonPopups(Transform parent)
	{
		var canvas = MenuUI.Node("PopupCanvas", parent, typeof(RectTransform), typeof(Canvas));
		var t = canvas.transform;
		BuildCommonPopup(t);
		BuildLoadingPopup(t);
		BuildInvitePopup(t);
		BuildAchivementPopup(t);
	}

	static void BuildCommonPopup(Transform parent)
	{
		var go = MenuUI.Panel("CommonPopup", parent, typeof(Animator));
		var popup = go.AddComponent<UICommonPopup>();
		popup.popupanim = go.GetComponent<Animator>();
		go.AddComponent<ClosingClipHides>().animator = popup.popupanim;
		popup.popup_1 = MenuUI.Panel("Popup1", go.transform);
		popup.message = MenuUI.UText("PopupMessage", popup.popup_1.transform, "");
		popup.btnOK = MenuUI.ButtonNode("BtnOK", popup.popup_1.transform, "OK", null);
		popup.popup_2 = MenuUI.Panel("Popup2", go.transform);
		popup.message2 = MenuUI.UText("PopupMessage2", popup.popup_2.transform, "");
		popup.btnOK2 = MenuUI.ButtonNode("BtnOK2", popup.popup_2.transform, "OK", null);
		popup.btnShare = MenuUI.ButtonNode("BtnShare", popup.popup_2.transform, "Share", null);
		popup.btnClose = MenuUI.ButtonNode("BtnClose", go.transform, "Close", null);
	}

	static void BuildLoadingPopup(Transform parent)
	{
		var go = MenuUI.Panel("LoadingPopup", parent, typeof(Animator));
		var popup = go.AddComponent<UILoadingPopup>();
		popup.popupanim = go.GetComponent<Animator>();
		go.AddComponent<ClosingClipHides>().animator = popup.popupanim;
		popup.message = MenuUI.Label("LoadingMessage", go.transform, "");
		popup.loadingImg = MenuUI.Panel("LoadingImage", go.transform, typeof(Image));
		popup.completeImg = MenuUI.Panel("CompleteImage", go.transform, typeof(Image));
		popup.btnOK = MenuUI.ButtonNode("BtnLoadingOK", go.transform, "OK", null);
		popup.btnClose = MenuUI.ButtonNode("BtnLoadingClose", go.transform, "Close", null);
	}

	static void BuildInvitePopup(Transform parent)
	{
		var go = MenuUI.Panel("InvitePopup", parent, typeof(Animator));
		var popup = go.AddComponent<UIInvitePopup>();
		popup.popupAnim = go.GetComponent<Animator>();
		go.AddComponent<ClosingClipHides>().animator = popup.popupAnim;
		popup.title = MenuUI.Label("InviteTitle", go.transform, "Friends");
		// Two tabs: all friends (with the "friend" marker, hidden for invites), and friends who play.
		popup.tab = new GameObject[2];
		popup.tab[0] = MenuUI.Panel("TabAll", go.transform);
		MenuUI.Label("friend", popup.tab[0].transform, "All friends");
		popup.tab[1] = MenuUI.Panel("TabPlaying", go.transform);
		MenuUI.Label("TabPlayingText", popup.tab[1].transform, "Friends who play");
		popup.toggleTab = MenuUI.Panel("InviteTabSwitch", go.transform, typeof(Image), typeof(EventTrigger)).GetComponent<EventTrigger>();
		popup.selectAll = MenuUI.ToggleNode("ToggleSelectAll", go.transform, "All", null);
		popup.scroller = MenuUI.Scroller("InviteScroller", go.transform, 600f);
		popup.cellViewPrefab = Engine.BuildAsset(InviteCellTemplate).GetComponent<UIInviteCellView>();
		popup.btnOK = MenuUI.ButtonNode("BtnInviteOK", go.transform, null, null);
		popup.btnOKTitle = MenuUI.Label("InviteOKText", popup.btnOK.transform, "");
		popup.btnClose = MenuUI.ButtonNode("BtnInviteClose", go.transform, "Close", null);
	}

	static GameObject InviteCellTemplate()
	{
		var go = new GameObject("InviteCell", typeof(RectTransform));
		var cell = go.AddComponent<UIInviteCellView>();
		cell.slots = new GameObject[2];
		cell.userPics = new Image[2];
		cell.userNames = new TextMeshProUGUI[2];
		cell.toggles = new Toggle[2];
		for (int i = 0; i < 2; i++)
		{
			var slot = MenuUI.Panel("Slot" + (i + 1), go.transform);
			cell.slots[i] = slot;
			cell.userPics[i] = MenuUI.Img("UserPic", slot.transform);
			cell.userNames[i] = MenuUI.Label("UserName", slot.transform, "");
			cell.toggles[i] = MenuUI.ToggleNode("ToggleFriend" + (i + 1), slot.transform, "", null);
		}
		var names = go.AddComponent<CellViewNames>();
		names.targets = new[] { cell.toggles[0].gameObject, cell.toggles[1].gameObject };
		return go;
	}

	static void BuildAchivementPopup(Transform parent)
	{
		var go = MenuUI.Panel("AchievementPopup", parent);
		var popup = go.AddComponent<UIAchivementPopup>();
		var rect = MenuUI.Panel("AchievementToast", go.transform, typeof(Animator));
		popup.popupRect = (RectTransform)rect.transform;
		popup.popupAnim = rect.GetComponent<Animator>();
		popup.achivementIcon = MenuUI.Img("AchievementToastIcon", rect.transform);
		popup.achivementTopTitle = MenuUI.Label("AchievementToastTop", rect.transform, "");
		popup.achivementTitle = MenuUI.Label("AchievementToastTitle", rect.transform, "");
		popup.mpSprite = MenuUI.Sprite("icon_multiplay_invite");
	}

	/// <summary>
	/// A Facebook log-in reward marker (shown while the first log-in reward is still to be had).
	/// </summary>
	public static GameObject RewardIcon(string name, Transform parent)
	{
		var go = MenuUI.Panel(name, parent, typeof(Image));
		MenuUI.Label(name + "Text", go.transform, "+3");
		return go;
	}
}

/// <summary>
/// The builder's node makers.
/// </summary>
internal static class MenuUI
{
	public static GameObject Node(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static GameObject Panel(string name, Transform parent, params Type[] components)
	{
		return Node(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
	}

	public static TextMeshProUGUI Label(string name, Transform parent, string text)
	{
		var label = Panel(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		label.text = text;
		return label;
	}

	public static Text UText(string name, Transform parent, string text)
	{
		var label = Panel(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	public static Image Img(string name, Transform parent, string sprite = null)
	{
		var image = Panel(name, parent, typeof(Image)).GetComponent<Image>();
		if (sprite != null) image.sprite = Sprite(sprite);
		return image;
	}

	/// <summary>
	/// A button drawn by its Image (its target graphic), with a label when text is given; onClick stands in for the
	/// method the scene file wires to it.
	/// </summary>
	public static Button ButtonNode(string name, Transform parent, string text, UnityAction onClick)
	{
		var go = Panel(name, parent, typeof(Image), typeof(Button));
		var button = go.GetComponent<Button>();
		button.targetGraphic = go.GetComponent<Image>();
		if (text != null) Label(name + "Label", go.transform, text);
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// A toggle: child 0 its check mark, child 1 its label.
	/// </summary>
	public static Toggle ToggleNode(string name, Transform parent, string text, UnityAction<bool> onChanged, ToggleGroup group = null)
	{
		var go = Panel(name, parent, typeof(Image), typeof(Toggle));
		var toggle = go.GetComponent<Toggle>();
		toggle.targetGraphic = go.GetComponent<Image>();
		toggle.graphic = Img("Checkmark", go.transform, "checkmark");
		Label(name + "Label", go.transform, text);
		if (group != null) toggle.group = group;
		if (onChanged != null) toggle.onValueChanged.AddListener(onChanged);
		return toggle;
	}

	public static EnhancedScroller Scroller(string name, Transform parent, float height)
	{
		var go = Panel(name, parent, typeof(EnhancedScroller));
		((RectTransform)go.transform).sizeDelta = new Vector2(640f, height);
		return go.GetComponent<EnhancedScroller>();
	}

	public static Sprite Sprite(string name) { return Resources.Load<Sprite>("mainmenu/" + name); }
}

/// <summary>
/// Stands in for a popup's closing clip, which ends with the popup hidden: once its Animator is in the "close" state,
/// the popup's object goes inactive (the popup's Open activates it again).
/// </summary>
public class ClosingClipHides : MonoBehaviour
{
	public Animator animator;
	public string closeState = "close";

	void LateUpdate()
	{
		if (animator != null && animator.currentState == closeState)
			gameObject.SetActive(false);
	}
}

/// <summary>
/// Stands in for a one-shot clip that plays when its object is enabled and ends with the drawing hidden: the Animator is
/// in the clip's state for its length, then in "Hidden", and the drawn child is hidden; enabling again replays it.
/// </summary>
public class ClipThenHidden : MonoBehaviour
{
	public Animator animator;
	public string clip;
	public float length = 1f;
	public GameObject drawn;
	float endTime;

	void OnEnable()
	{
		drawn.SetActive(true);
		animator.Play(clip);
		endTime = Time.time + length;
	}

	void LateUpdate()
	{
		if (drawn.activeSelf && Time.time >= endTime)
		{
			animator.Play("Hidden");
			drawn.SetActive(false);
		}
	}
}

/// <summary>
/// A hidden-key finder arrow, drawn as a label while it is slid in.
/// </summary>
public class FinderLabel : MonoBehaviour
{
	public UIHiddenKeyFinder finder;
	public TextMeshProUGUI label;

	void LateUpdate()
	{
		label.text = finder.isShowing ? (finder.isLeft ? "< hidden key" : "hidden key >") : "";
	}
}

/// <summary>
/// A badge Image that the code turns on and off, drawn as a label: the label reads its text while the Image is enabled.
/// </summary>
public class BadgeLabel : MonoBehaviour
{
	public Image image;
	public TextMeshProUGUI label;
	public string text = "new";

	void LateUpdate()
	{
		label.text = image.enabled ? text : "";
	}
}

/// <summary>
/// Names a scroller cell's buttons and texts after the data the cell shows (a character's uid, an achievement's id, or
/// the row), so that each can be clicked by name; and wires a cell's own button to its cell as the prefab does.
/// </summary>
public class CellViewNames : MonoBehaviour
{
	public GameObject[] targets;
	string[] baseNames;

	void Awake()
	{
		baseNames = targets.Select(t => t.name).ToArray();
		var summary = GetComponent<UISummaryCellView>();
		var button = GetComponent<Button>();
		if (summary != null && button != null) button.onClick.AddListener(summary.OnClick);
	}

	void LateUpdate()
	{
		string key = Key();
		if (key == null) return;
		for (int i = 0; i < targets.Length; i++)
			if (targets[i] != null) targets[i].name = baseNames[i] + key;
	}

	string Key()
	{
		var character = GetComponent<UIShopCharacterItem>();
		if (character != null) return character.item != null ? character.item.uid.ToString() : null;
		var achievement = GetComponent<UIAchivementCellView>();
		if (achievement != null)
		{
			var data = typeof(UIAchivementCellView).GetField("currentData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(achievement) as AchivementStatus;
			return data != null ? "_" + data.Id : null;
		}
		var cell = GetComponent<EnhancedScrollerCellView>();
		return cell != null ? (cell.dataIndex + 1).ToString() : null;
	}
}

/// <summary>
/// What a stage icon draws, as a label, and its tap. The icon is a sprite in the world; on the device a tap on it lands
/// on the world map's panel (WorldMapController), which raycasts the tap onto the icon's collider. Clicking the icon
/// by name taps the panel at the icon's place on the screen. The icon is named "Stage" and its number.
/// </summary>
public class StageIconView : MonoBehaviour, IPointerClickHandler
{
	public UILevelButtonGO button;
	public TextMeshPro label;

	void LateUpdate()
	{
		name = "Stage" + (button.levelID + 1);
		label.text = Describe();
	}

	string Describe()
	{
		string text = "Stage " + (button.levelID + 1) + ": ";
		if (button.isLock)
			text += "locked";
		else
			text += "open, " + button.stars.Count(s => s.sprite == button.spr_star[1]) + "/3 stars";
		if (button.hiddenKeyGO.activeSelf) text += ", hidden key";
		if (button.userPicFrame.activeSelf && button.currUser != null)
			text += button.currUser == PlayerData.localuser ? ", you are here" : ", " + button.currUser.userName;
		var cam = Camera.main;
		if (cam != null)
		{
			var v = cam.WorldToViewportPoint(transform.position);
			if (v.x < 0f || v.x > 1f || v.y < 0f || v.y > 1f) text += " (off screen)";
		}
		return text;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (WorldMapController.instance != null)
			EventSystem.Click(WorldMapController.instance.gameObject, EventSystem.ScreenPositionOf(gameObject));
	}
}

/// <summary>
/// A world-map bonus character, as a label, and its tap: the character is seen by the camera on the "WorldmapChar"
/// layer, and a tap on it lands on the world map's panel, whose pointer-down the character then claims
/// (WorldmapCharControl). It is named "Bonus_" and its skin.
/// </summary>
public class BonusCharView : MonoBehaviour, IPointerClickHandler
{
	public SkeletonAnimator skeleton;
	public TextMeshPro label;

	void LateUpdate()
	{
		var skin = skeleton.Skeleton.Skin;
		string skinName = skin != null ? skin.Name : "character";
		name = "Bonus_" + skinName;
		label.text = "Bonus " + skinName + ": tap for gold";
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		int layer = LayerMask.NameToLayer("WorldmapChar");
		var cam = Camera.allCameras.FirstOrDefault(c => c.gameObject.layer == layer);
		if (cam == null || WorldMapController.instance == null) return;
		EventSystem.Click(WorldMapController.instance.gameObject, cam.WorldToScreenPoint(transform.position));
	}
}

/// <summary>
/// A finger dragging across the world map panel: pointer down, drag steps, end of drag, through the event system's
/// handlers (WorldMapController.OnDrag/OnEndDrag). `call MapDrag.Drag -300` drags 300 pixels to the left.
/// </summary>
public class MapDrag : MonoBehaviour
{
	public void Drag(float dx)
	{
		// A disabled event system (the unlock animation) takes no input.
		if (EventSystem.current == null) return;
		var start = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		var data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start, button = PointerEventData.InputButton.Left };
		ExecuteEvents.Execute(gameObject, data, ExecuteEvents.pointerDownHandler);
		const int steps = 10;
		for (int i = 0; i < steps; i++)
		{
			data.delta = new Vector2(dx / steps, 0f);
			data.position += data.delta;
			data.dragging = true;
			ExecuteEvents.Execute(gameObject, data, ExecuteEvents.dragHandler);
		}
		ExecuteEvents.Execute(gameObject, data, ExecuteEvents.endDragHandler);
		data.dragging = false;
	}
}
