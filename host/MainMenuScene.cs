// Scene 2's builder (MainMenu): UIMainControl with its navigation (the moonstone, gold and stamp counters, the badges,
// the buttons the scene file wires), its dialogs in DialogIndex order (MainMenuDialogs), the world map (WorldMap with
// the "worldmap" data and the mission table, WorldMapController on the map's panel, one stage icon per stage from the
// LevelIcon prefab, the roads, the background decorations), the side panels (hidden stages, messages, events), the gift
// box, the world-map bonus characters, the reward effect's pool, and the common popups (kept across scenes under the
// SingletonObject the intro made, built here the first time).
//
// The map is seen by the main camera, a landscape view (16:9) 16 units wide as WorldMap assumes (cameraWidth); the
// bonus characters run on a floor of their own far above the map, seen by the camera on the "WorldmapChar" layer that
// follows the map's scroll.
using System;
using System.Collections.Generic;
using Lean;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MainMenuScene
{
	/// <summary>
	/// Half the view's height in world units: each camera MakeCamera builds shows 9 units top to
	/// bottom, and with CameraAspect that is 9 × 16/9 = 16 units across.
	/// </summary>
	public const float CameraSize = 4.5f;
	/// <summary>
	/// Forced on each camera instead of taken from the screen, so the map's visible width stays 16
	/// units whatever the device's shape; of the three cameras made here, only the UI camera resets
	/// it.
	/// </summary>
	public const float CameraAspect = 16f / 9f;
	/// <summary>
	/// Height of the bonus characters' world, away from the map's stage icons.
	/// </summary>
	public const float BonusWorldY = 50f;

	/// <summary>
	/// Creates the scene in one pass, and the order of steps matters where a later step reads a
	/// field an earlier one filled, such as main.btnAD, set inside BuildNavigation and read after
	/// the gift box is built.
	/// </summary>
	public static void Build()
	{
		// --- cameras and input
		var mainCam = MakeCamera("Main Camera", Vector3.zero, "Default");
		// The tag makes this the camera that Camera.main returns.
		mainCam.tag = "MainCamera";
		// Placed at the bonus floor's height and 10 units back, so with a half-height of 4.5 it
		// frames y 45.5 to 54.5, the characters' world, while the main camera frames the map near
		// y 0.
		var charCam = MakeCamera("WorldmapCharCamera", new Vector3(0f, BonusWorldY, -10f), "WorldmapChar");
		var uiCam = MakeCamera("UICamera", new Vector3(0f, 0f, -100f), "UI");
		// Half the screen's pixel height makes one world unit equal one screen pixel vertically,
		// e.g. 540 on a 1080-pixel-tall screen.
		uiCam.GetComponent<Camera>().orthographicSize = Screen.height * 0.5f;
		// Undoes the 16:9 aspect MakeCamera forced, so the UI camera follows the real screen
		// shape.
		uiCam.GetComponent<Camera>().ResetAspect();
		// Without an EventSystem the uGUI buttons, toggles and drag handlers built below receive
		// no input.
		new GameObject("EventSystem", typeof(EventSystem));

		// When no SingletonObject exists the parent passed is null, so the popups land at the
		// scene root.
		if (UICommonPopup.instance == null)
			MainMenuDialogs.BuildCommonPopups(SingletonObject.instance != null ? SingletonObject.instance.transform : null);

		// --- the world map
		var worldMap = new GameObject("WorldMap").AddComponent<WorldMap>();
		// Resources.Load returns null when no asset of that type sits at the path, and the
		// background manager below shares this same world reference.
		worldMap.world = Resources.Load<WorldMapDataSerialize>("worldmap");
		worldMap.mission = Resources.Load<mission_table>(GameManager.MISSION_TABLE_PATH);
		worldMap.WorldmapCharCamera = charCam.GetComponent<Camera>();
		worldMap.LevelIcon = Engine.BuildAsset(LevelIconTemplate);
		worldMap.roadSprOn = MenuUI.Sprite("road_on");
		worldMap.roadSprOff = MenuUI.Sprite("road_off");
		// The explicit cast throws InvalidCastException unless MenuUI.Panel gives the node a
		// RectTransform.
		worldMap.level = (RectTransform)MenuUI.Panel("LevelGroups", worldMap.transform).transform;
		worldMap.endPanel = MenuUI.Node("EndPanel", worldMap.transform, typeof(SpriteRenderer)).transform;
		worldMap.endFog = MenuUI.Node("EndFog", worldMap.transform, typeof(SpriteRenderer)).transform;
		// Both lists start empty; nothing in this builder adds to them.
		worldMap.levelList = new List<UILevelButtonGO>();
		worldMap.levelActiveList = new List<UILevelButtonGO>();

		var worldBG = new GameObject("CameraWorldBG").AddComponent<CameraWorldBGManager>();
		// Cloud first, star second: this index order is what CameraWorldBGManager receives.
		worldBG.prefabs = new[]
		{
			Engine.BuildAsset(() => new GameObject("bgCloud", typeof(SpriteRenderer))),
			Engine.BuildAsset(() => new GameObject("bgStar", typeof(SpriteRenderer))),
		};
		// The decorations follow the main camera, the one looking at the map, not the bonus or UI
		// camera.
		worldBG.targetCam = mainCam.GetComponent<Camera>();
		worldBG.worldmap = worldMap.world;

		// The ground the bonus characters bounce on.
		var floor = new GameObject("BonusFloor", typeof(BoxCollider2D));
		floor.layer = LayerMask.NameToLayer("WorldmapChar");
		// Centred 3.5 units below BonusWorldY with a height of 1, the floor's top edge is at y 47,
		// one unit below where the characters enter (48) and 1.5 units above the bottom of the
		// character camera's view (45.5).
		floor.transform.position = new Vector3(0f, BonusWorldY - 3.5f, 0f);
		// 400 units wide against a 16-unit view, so characters that run past either edge still
		// have ground under them.
		floor.GetComponent<BoxCollider2D>().size = new Vector2(400f, 1f);

		// --- the canvas
		var canvasGO = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
		var canvasRect = (RectTransform)canvasGO.transform;
		// A 1280 × 720 reference size, the same 16:9 shape as CameraAspect.
		canvasRect.sizeDelta = new Vector2(1280f, 720f);
		var ui = canvasGO.transform;

		var mapPanel = MenuUI.Panel("WorldMapPanel", ui, typeof(Image));
		// The controller and MapDrag share the panel, whose Image gives pointer events a Graphic
		// to hit.
		var controller = mapPanel.AddComponent<WorldMapController>();
		mapPanel.AddComponent<MapDrag>();
		controller.worldmap = worldMap;
		// GameData is loaded on its own, apart from the world map's data; the result is null if
		// the path holds no GameData asset.
		controller.gameData = Resources.Load<GameData>(GameManager.GAMEDATA_PATH);
		controller.mapAnimator = MenuUI.Node("MapAnimator", mapPanel.transform, typeof(Animator)).GetComponent<Animator>();
		controller.mapBackAnimator = MenuUI.Node("MapBackAnimator", mapPanel.transform, typeof(Animator)).GetComponent<Animator>();
		controller.mapForeAnimator = MenuUI.Node("MapForeAnimator", mapPanel.transform, typeof(Animator)).GetComponent<Animator>();
		var line = MenuUI.Node("RoadLine", mapPanel.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
		line.material = new Material((Shader)null) { name = "road", mainTexture = new Texture2D(64, 16) };
		controller.lineRender = line;

		var main = new GameObject("UIMainControl").AddComponent<UIMainControl>();
		main.mainCam = mainCam;
		main.uiCam = uiCam.GetComponent<Camera>();
		main.title = MenuUI.Panel("Title", ui, typeof(Image));
		// In unitSprite and btnSprite the array order is the index: cash, moonstone, gold and buy,
		// select, use; reordering them changes which sprite each index picks.
		main.unitSprite = new[] { MenuUI.Sprite("icon_cash"), MenuUI.Sprite("icon_moonstone"), MenuUI.Sprite("icon_gold") };
		main.btnSprite = new[] { MenuUI.Sprite("btn_buy"), MenuUI.Sprite("btn_select"), MenuUI.Sprite("btn_use") };

		// Must run before the gift box wiring further down, which reads main.btnAD and the
		// UnityADProc this call adds to it.
		BuildNavigation(ui, main);

		main.introPanel = MenuUI.Panel("IntroPanel", ui, typeof(Image));
		// main.Intro is passed as a method group, so the button calls it on this same
		// UIMainControl.
		MenuUI.ButtonNode("BtnIntroStart", main.introPanel.transform, "Touch to start", main.Intro);

		// --- side panels: hidden stages, messages, events (one open at a time)
		var sides = MenuUI.Panel("SidePanels", ui, typeof(ToggleGroup));
		var sideGroup = sides.GetComponent<ToggleGroup>();
		// Lets every toggle in the group be off at once, so all three side panels can be closed
		// together; otherwise one would always stay open.
		sideGroup.allowSwitchOff = true;
		// The three builders share one group, so switching one panel's toggle on turns the others
		// off.
		BuildSummary(sides.transform, sideGroup, main);
		BuildMessageBox(sides.transform, sideGroup, main);
		BuildEventBox(sides.transform, sideGroup, main);

		// --- the reward effect's icons fly on their own layer of the canvas
		var effects = MenuUI.Panel("ObtainEffects", ui);
		// The pool sits under its own panel, made after the side panels and before the popup
		// background and dialogs, and uGUI draws later siblings over earlier ones.
		var pool = MenuUI.Node("ObtainEffectPool", effects.transform, typeof(RectTransform), typeof(LeanPool)).GetComponent<LeanPool>();
		pool.Prefab = Engine.BuildAsset(() => new GameObject("ObtainEffect", typeof(RectTransform), typeof(Image)));
		main.obtainEffectPooler = pool;

		main.popupbg = MenuUI.Img("PopupBG", ui);
		// Only the Image is disabled, so the background is hidden while its GameObject stays
		// active.
		main.popupbg.enabled = false;

		UIShop characterShop;
		// BuildDialogs also hands back the character shop it made through the out parameter, and
		// main keeps it in its own field besides the dialogs array.
		main.dialogs = MainMenuDialogs.BuildDialogs(ui, main, out characterShop);
		main.characterShop = characterShop;

		main.giftBoxResultEffect = BuildGiftBox(ui);
		// Gives the ad component the same result popup main uses; GetComponent finds UnityADProc
		// only because BuildNavigation added it to btnAD, otherwise this line would throw on null.
		main.btnAD.GetComponent<UnityADProc>().resultEffect = main.giftBoxResultEffect;

		// Assigned after BuildNavigation: the help button reads MainHelpManualInst when tapped,
		// not when built, and does nothing while it is null.
		main.MainHelpManualInst = MainMenuDialogs.BuildHelpManual(ui);

		main.nativePopupbg = MenuUI.Panel("NativePopupBG", ui, typeof(Image));
		main.nativePopupbg.SetActive(false);

		// Built last, once the canvas and world map exist, since the manager keeps both.
		main.WorldmapBonusMgr = BuildWorldmapBonus(worldMap, canvasRect);
	}

	static GameObject MakeCamera(string name, Vector3 position, string layer)
	{
		// Returns the GameObject, not the Camera, so callers use GetComponent<Camera>();
		// NameToLayer gives -1 for a layer name the project does not define, so each name passed
		// must exist there.
		var go = new GameObject(name, typeof(Camera));
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = position;
		var cam = go.GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = CameraSize;
		cam.aspect = CameraAspect;
		return go;
	}

	// --- the navigation: counters, buttons and badges

	static void BuildNavigation(Transform ui, UIMainControl main)
	{
		// One CanvasGroup and one Animator on the root act on every navigation group, since all of
		// them are its children.
		var nav = MenuUI.Panel("Navigation", ui, typeof(CanvasGroup), typeof(Animator));
		main.navigation = nav.GetComponent<CanvasGroup>();
		main.naviAnim = nav.GetComponent<Animator>();
		var t = nav.transform;

		// Top left: the balances, each with its shop.
		main.naviLeftTOP = MenuUI.Panel("NaviLeftTop", t);
		var left = main.naviLeftTOP.transform;
		var moonstone = MenuUI.Panel("Moonstone", left).transform;
		main.moonstoneIcon = CounterIcon("MoonstoneIcon", moonstone, "icon_moonstone");
		main.playerMoonstone = MenuUI.Label("MoonstoneText", moonstone, "");
		// Each lambda captures main and casts the DialogIndex to int before calling OpenDialog.
		var moonstoneShop = MenuUI.ButtonNode("BtnMoonstoneShop", moonstone, "+", () => main.OpenDialog((int)DialogIndex.SHOP));
		// The reward marker is parented to the shop button, so it moves and hides with it.
		main.ShopFBLoginRewardIcon = MainMenuDialogs.RewardIcon("ShopFBLoginReward", moonstoneShop.transform);
		var gold = MenuUI.Panel("Gold", left).transform;
		main.goldIcon = CounterIcon("GoldIcon", gold, "icon_gold");
		main.playerGold = MenuUI.Label("GoldText", gold, "");
		MenuUI.ButtonNode("BtnGoldShop", gold, "+", () => main.OpenDialog((int)DialogIndex.GOLDSHOP));
		var stamp = MenuUI.Panel("Stamp", left);
		main.postIcon = CounterIcon("StampIcon", stamp.transform, "icon_stamp");
		// UIPost sits on the stamp panel and holds its text, timer and premium marker as its own
		// fields, unlike moonstone and gold, whose labels go straight to main.
		var post = stamp.AddComponent<UIPost>();
		post.postText = MenuUI.Label("StampText", stamp.transform, "");
		post.timeText = MenuUI.Label("StampTime", stamp.transform, "");
		post.premiumIcon = MenuUI.Panel("PremiumStamp", stamp.transform, typeof(Image));
		MenuUI.Label("PremiumStampText", post.premiumIcon.transform, "unlimited");
		// Starts hidden, so the plain stamp count shows by default.
		post.premiumIcon.SetActive(false);
		MenuUI.ButtonNode("BtnStampShop", stamp.transform, "+", () => main.OpenDialog((int)DialogIndex.POSTSHOP));
		main.playerPost = post;

		// Top right: characters, achievements, friends, settings, help.
		main.naviRightTOP = MenuUI.Panel("NaviRightTop", t);
		var right = main.naviRightTOP.transform;
		var characters = MenuUI.ButtonNode("BtnCharacterShop", right, "Characters", () => main.OpenDialog((int)DialogIndex.PICK_BOOTO_SHOP));
		main.newCharacter = Badge("NewCharacterBadge", characters.transform);
		var achievements = MenuUI.ButtonNode("BtnAchievement", right, "Achievements", () => main.OpenDialog((int)DialogIndex.COMPLETE));
		main.newAchievment = Badge("NewAchievementBadge", achievements.transform);
		// OpenRequestPopup is bound directly rather than through OpenDialog.
		var request = MenuUI.ButtonNode("BtnRequest", right, "Ask friends", main.OpenRequestPopup);
		main.RankFBLoginRewardIcon = MainMenuDialogs.RewardIcon("RankFBLoginReward", request.transform);
		MenuUI.ButtonNode("BtnSetting", right, "Settings", () => main.OpenDialog((int)DialogIndex.SETTING));
		// The help overlay is shown by its button, as the scene wires it; once accepted it is gone.
		MenuUI.ButtonNode("BtnHelp", right, "Help", () => { if (main.MainHelpManualInst) main.MainHelpManualInst.gameObject.SetActive(true); });

		// Bottom right: Google Play.
		main.naviRightBottom = MenuUI.Panel("NaviRightBottom", t);
		// Added before the buttons so its methods can be bound as their handlers; the buttons are
		// then stored back on the same component.
		var google = main.naviRightBottom.AddComponent<UIGoogle>();
		var bottom = main.naviRightBottom.transform;
		google.login = MenuUI.ButtonNode("BtnGoogleLogin", bottom, "Google sign-in", google.OnLogin);
		google.leaderboard = MenuUI.ButtonNode("BtnGoogleLeaderboard", bottom, "Leaderboard", google.OnLeaderboard);
		google.achivement = MenuUI.ButtonNode("BtnGoogleAchievement", bottom, "Google achievements", google.OnAchivement);
		google.gamecenter = MenuUI.ButtonNode("BtnGameCenter", bottom, "Game Center", google.OnGameCenter);

		// The race button, shown while signed in to Google Play.
		main.btnMultiplay = MenuUI.Panel("MultiplayRoot", t);
		// main keeps the root and UIGoogle the button inside it, so the root can hide the race
		// button as a whole.
		google.multiplay = MenuUI.ButtonNode("BtnMultiplay", main.btnMultiplay.transform, "Race", google.OnMultiPlay);

		// Coupon, free moonstones, rating, YouTube, more games.
		main.couponEtc = MenuUI.Panel("CouponEtc", t);
		var etc = main.couponEtc.transform;
		main.couponBtnRoot = MenuUI.Panel("CouponBtnRoot", etc);
		MenuUI.ButtonNode("BtnCoupon", main.couponBtnRoot.transform, "Coupon", main.OnClickCouponBtn);
		// Coupon, rating and YouTube roots start hidden while the free-moonstone root stays
		// active; the more-games button has no root of its own, so it hides only with CouponEtc.
		main.couponBtnRoot.SetActive(false);
		main.freeMoonstoneBtnRoot = MenuUI.Panel("FreeMoonstoneBtnRoot", etc);
		MenuUI.ButtonNode("BtnFreeMoonstone", main.freeMoonstoneBtnRoot.transform, "Free moonstones", main.OpenRewardADPopup);
		main.RatingBtnRoot = MenuUI.Panel("RatingBtnRoot", etc);
		MenuUI.ButtonNode("BtnRating", main.RatingBtnRoot.transform, "Rate us", main.OnClickRatingBtn);
		main.RatingBtnRoot.SetActive(false);
		main.YouTubeBtnRoot = MenuUI.Panel("YouTubeBtnRoot", etc);
		MenuUI.ButtonNode("BtnYouTube", main.YouTubeBtnRoot.transform, "YouTube", main.OnClickYoutubeBtn);
		main.YouTubeBtnRoot.SetActive(false);
		MenuUI.ButtonNode("BtnMoreGame", etc, "More games", main.OnClickMoreGameBtn);

		// The ad gift box.
		var ad = MenuUI.Panel("BtnAD", t, typeof(Image), typeof(Button), typeof(Animator));
		var adProc = ad.AddComponent<UnityADProc>();
		var adButton = ad.GetComponent<Button>();
		// Pointing targetGraphic at the Image makes the button's tint transitions act on that
		// Image.
		adButton.targetGraphic = ad.GetComponent<Image>();
		adButton.onClick.AddListener(adProc.ShowRewardedAd);
		adProc.giftboxAnim = ad.GetComponent<Animator>();
		adProc.textLeftTime = MenuUI.Label("AdGiftText", ad.transform, "");
		adProc.timeGO = MenuUI.Panel("AdTimer", ad.transform, typeof(Image));
		adProc.shinyEffect = MenuUI.Panel("AdShiny", ad.transform, typeof(Image));
		adProc.effectRoot = MenuUI.Panel("AdEffect", ad.transform, typeof(Image));
		main.btnAD = ad;

		// The hidden-key finders at both edges of the map.
		main.naviHiddenLeft = MenuUI.Panel("NaviHiddenLeft", t);
		// true marks the left edge and false the right.
		HiddenKeyFinder("HiddenKeyFinderLeft", main.naviHiddenLeft.transform, true);
		main.naviHiddenRight = MenuUI.Panel("NaviHiddenRight", t);
		HiddenKeyFinder("HiddenKeyFinderRight", main.naviHiddenRight.transform, false);
	}

	/// <summary>
	/// An arrow at the map's edge that slides in while the hidden-key stage is off screen on its side; a tap moves the
	/// map to that stage.
	/// </summary>
	static void HiddenKeyFinder(string name, Transform parent, bool isLeft)
	{
		var go = MenuUI.Panel(name, parent, typeof(Image));
		var finder = go.AddComponent<UIHiddenKeyFinder>();
		finder.isLeft = isLeft;
		// FinderLabel links the finder to a label on a child named after the finder with "Text"
		// appended.
		var label = go.AddComponent<FinderLabel>();
		label.finder = finder;
		label.label = MenuUI.Label(name + "Text", go.transform, "");
	}

	static RectTransform CounterIcon(string name, Transform parent, string sprite)
	{
		// The Animator sits on the same node as the Image; the cast to RectTransform throws if the
		// panel has none.
		var icon = MenuUI.Panel(name, parent, typeof(Image), typeof(Animator));
		icon.GetComponent<Image>().sprite = MenuUI.Sprite(sprite);
		return (RectTransform)icon.transform;
	}

	/// <summary>
	/// A "new" badge: an Image the code turns on and off, with its label.
	/// </summary>
	static Image Badge(string name, Transform parent)
	{
		var image = MenuUI.Img(name, parent, "badge_new");
		// The Image itself is returned, so callers toggle the badge through it; BadgeLabel holds
		// that same Image and its text.
		var badge = image.gameObject.AddComponent<BadgeLabel>();
		badge.image = image;
		badge.label = MenuUI.Label(name + "Text", image.transform, "");
		return image;
	}

	// --- the stage icon prefab

	static GameObject LevelIconTemplate()
	{
		// The layer goes on the root, the picture frame and the request button, the three nodes
		// with colliders; the other children are not set here.
		int layer = LayerMask.NameToLayer("LevelButton");
		var go = new GameObject("LevelIcon");
		go.layer = layer;
		var box = go.AddComponent<BoxCollider2D>();
		// A trigger, so it answers 2D physics queries without pushing anything, 0.9 units square
		// around the pivot.
		box.isTrigger = true;
		box.size = new Vector2(0.9f, 0.9f);
		var button = go.AddComponent<UILevelButtonGO>();
		var t = go.transform;
		button.bg = MenuUI.Node("bg", t, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		button.lvl_lock = MenuUI.Node("lock", t, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		button.txtLevel = MenuUI.Node("txtLevel", t, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>();
		button.stars = new SpriteRenderer[3];
		// Stars sit 0.3 units apart below the icon: i = 0, 1, 2 gives x = -0.3, 0, 0.3 at y -0.5.
		for (int i = 0; i < 3; i++)
		{
			var star = MenuUI.Node("star" + (i + 1), t, typeof(SpriteRenderer));
			star.transform.localPosition = new Vector3((i - 1) * 0.3f, -0.5f, 0f);
			button.stars[i] = star.GetComponent<SpriteRenderer>();
		}
		// In both arrays index 0 is the off or locked sprite and index 1 the on or open one.
		button.spr_star = new[] { MenuUI.Sprite("stage_star_off"), MenuUI.Sprite("stage_star_on") };
		button.spr_bg = new[] { MenuUI.Sprite("stage_locked"), MenuUI.Sprite("stage_open") };
		button.unlock = MenuUI.Node("unlock", t, typeof(Animator)).GetComponent<Animator>();

		// The player's (or a friend's) picture above the icon, with its request button; taps on them are told apart
		// by their tags.
		var frame = MenuUI.Node("UserPicFrame", t, typeof(SpriteRenderer), typeof(CircleCollider2D));
		frame.layer = layer;
		// Unity throws when a tag is not defined in the project, so "userpic" and "requestbtn"
		// must exist there.
		frame.tag = "userpic";
		frame.transform.localPosition = new Vector3(0f, 0.9f, 0f);
		var frameCollider = frame.GetComponent<CircleCollider2D>();
		frameCollider.isTrigger = true;
		frameCollider.radius = 0.3f;
		button.userPicFrame = frame;
		button.userPic = MenuUI.Node("UserPic", frame.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		button.userDefPic = MenuUI.Sprite("userpic_default");
		var requestBtn = MenuUI.Node("RequestButton", frame.transform, typeof(SpriteRenderer), typeof(BoxCollider2D));
		requestBtn.layer = layer;
		requestBtn.tag = "requestbtn";
		// Positioned relative to the frame, 0.6 to its right, so it follows the picture; it starts
		// hidden.
		requestBtn.transform.localPosition = new Vector3(0.6f, 0f, 0f);
		requestBtn.GetComponent<BoxCollider2D>().isTrigger = true;
		requestBtn.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
		requestBtn.SetActive(false);
		button.requestButton = requestBtn;
		button.hiddenKeyGO = MenuUI.Node("HiddenKey", t, typeof(SpriteRenderer));
		button.hiddenKeyGO.SetActive(false);

		var view = go.AddComponent<StageIconView>();
		view.button = button;
		view.label = MenuUI.Node("Label", t, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		return go;
	}

	// --- side panels

	static Toggle Handle(string name, Transform parent, string text, ToggleGroup group, UnityEngine.Events.UnityAction<bool> onChanged)
	{
		// Only reorders the arguments into MenuUI.ToggleNode's order, with the group last.
		return MenuUI.ToggleNode(name, parent, text, onChanged, group);
	}

	static void BuildSummary(Transform parent, ToggleGroup group, UIMainControl main)
	{
		var go = MenuUI.Panel("Summary", parent);
		var summary = go.AddComponent<UISummary>();
		// Loaded once; the same reference goes to the panel and, through the lambda's capture, to
		// the cell prefab.
		var hidden = Resources.Load<hidden_table>(GameManager.HIDDEN_TABLE_PATH);
		summary.hiddenDataRaw = hidden;
		summary.toggleGroup = group;
		var handle = Handle("SummaryHandle", go.transform, "Hidden stages", group, summary.OpenSummary);
		summary.handle = (RectTransform)handle.transform;
		main.newHiddenStage = Badge("NewHiddenStageBadge", handle.transform);
		summary.popupbg = (RectTransform)MenuUI.Panel("SummaryPopupBG", go.transform, typeof(Image)).transform;
		summary.popupbg.gameObject.SetActive(false);
		summary.tutorialPosition = (RectTransform)MenuUI.Panel("SummaryTutorialPosition", go.transform).transform;
		summary.tutorial = (RectTransform)MenuUI.Panel("SummaryTutorial", go.transform, typeof(Image)).transform;
		summary.tutorialText = MenuUI.Label("SummaryTutorialText", summary.tutorial, "");
		summary.tutorial.gameObject.SetActive(false);
		// The list and its title show while the panel is open.
		summary.scroller = MenuUI.Scroller("SummaryScroller", go.transform, 600f);
		summary.titleLoc = LocalizedLabel("SummaryTitle", summary.scroller.transform, "l0062");
		// GetComponent runs on the object Engine.BuildAsset returns, so that object must carry the
		// UISummaryCellView the lambda added.
		summary.cellViewPrefab = Engine.BuildAsset(() =>
		{
			var cellGO = new GameObject("SummaryCell", typeof(RectTransform), typeof(Image), typeof(Button));
			cellGO.GetComponent<Button>().targetGraphic = cellGO.GetComponent<Image>();
			var cell = cellGO.AddComponent<UISummaryCellView>();
			var t = cellGO.transform;
			cell.hiddenDataRaw = hidden;
			cell.bg = MenuUI.Panel("ChapterBG", t, typeof(Image));
			cell.bg_lock = MenuUI.Panel("ChapterBGLocked", t, typeof(Image));
			cell.textTitle = MenuUI.Label("ChapterTitle", t, "");
			cell.textStar = MenuUI.Label("ChapterStars", t, "");
			cell.userPics = new Image[4];
			// Four picture slots per chapter cell, named UserPic1 to UserPic4.
			for (int i = 0; i < 4; i++) cell.userPics[i] = MenuUI.Img("UserPic" + (i + 1), t);
			cell.btnLock = MenuUI.Panel("ChapterLocked", t, typeof(Image));
			MenuUI.Label("ChapterLockedText", cell.btnLock.transform, "locked");
			// The play button gets a null handler here; CellViewNames lists it as the cell's one
			// target.
			cell.btnHiddenPlay = MenuUI.ButtonNode("BtnHiddenPlay", t, "Play", null).gameObject;
			var names = cellGO.AddComponent<CellViewNames>();
			names.targets = new[] { cell.btnHiddenPlay };
			return cellGO;
		}).GetComponent<UISummaryCellView>();
	}

	static void BuildMessageBox(Transform parent, ToggleGroup group, UIMainControl main)
	{
		var go = MenuUI.Panel("MessageBox", parent);
		var box = go.AddComponent<UIMessageBox>();
		box.toggleGroup = group;
		var handle = Handle("MessageBoxHandle", go.transform, "Messages", group, box.OpenMessageBox);
		box.handle = (RectTransform)handle.transform;
		main.newGift = Badge("NewGiftBadge", handle.transform);
		main.MsgBoxFBLoginRewardIcon = MainMenuDialogs.RewardIcon("MsgBoxFBLoginReward", handle.transform);
		box.LoginOrInvite = MenuUI.Panel("LoginOrInvite", go.transform);
		// The button is made with no text and no handler; its visible label is the "Text" child
		// localized with phrase l0003.
		var facebook = MenuUI.ButtonNode("btnFacebook", box.LoginOrInvite.transform, null, null);
		LocalizedLabel("Text", facebook.transform, "l0003");
		box.LoginOrInvite.SetActive(false);
		box.scroller = MenuUI.Scroller("MessageScroller", go.transform, 600f);
		box.titleLoc = LocalizedLabel("MessageBoxTitle", box.scroller.transform, "l0017");
		box.cellViewPrefab = Engine.BuildAsset(() =>
		{
			var cellGO = new GameObject("MessageCell", typeof(RectTransform));
			var cell = cellGO.AddComponent<UIMessageBoxCellView>();
			var t = cellGO.transform;
			cell.background = MenuUI.Img("MessageBG", t);
			cell.textTitle = MenuUI.UText("MessageText", t, "");
			cell.userPics = new Image[6];
			// Six picture slots here, against four in the summary cells.
			for (int i = 0; i < 6; i++) cell.userPics[i] = MenuUI.Img("UserPic" + (i + 1), t);
			cell.btnSend = MenuUI.ButtonNode("BtnSendStamp", t, "Send", null).gameObject;
			cell.btnRecv = MenuUI.ButtonNode("BtnReceiveStamp", t, "Receive", null).gameObject;
			// acceptColor is a pale green and sendColor a pale orange, as RGB fractions; the
			// three-argument Color constructor sets alpha to 1.
			cell.acceptColor = new Color(0.8f, 1f, 0.8f);
			cell.sendColor = new Color(1f, 0.9f, 0.7f);
			var names = cellGO.AddComponent<CellViewNames>();
			names.targets = new[] { cell.btnSend, cell.btnRecv };
			return cellGO;
		}).GetComponent<UIMessageBoxCellView>();
	}

	static void BuildEventBox(Transform parent, ToggleGroup group, UIMainControl main)
	{
		var go = MenuUI.Panel("EventBox", parent);
		var box = go.AddComponent<UIReciveBox>();
		box.toggleGroup = group;
		var handle = Handle("EventBoxHandle", go.transform, "Events", group, box.OpenEventBox);
		box.handle = (RectTransform)handle.transform;
		main.newEvent = Badge("NewEventBadge", handle.transform);
		// OnToggleDeleteMode is bound before the button is hidden, and hiding it keeps the
		// binding.
		box.deleteBtn = MenuUI.ButtonNode("BtnEventDelete", go.transform, "Delete", box.OnToggleDeleteMode).gameObject;
		box.deleteBtn.SetActive(false);
		box.scroller = MenuUI.Scroller("EventScroller", go.transform, 600f);
		box.titleLoc = LocalizedLabel("EventBoxTitle", box.scroller.transform, "l0153");
		box.cellViewPrefab = Engine.BuildAsset(() =>
		{
			var cellGO = new GameObject("EventCell", typeof(RectTransform));
			var cell = cellGO.AddComponent<UIEventBoxCell>();
			var t = cellGO.transform;
			cell.image = MenuUI.Img("EventImage", t);
			cell.textTitle = MenuUI.Label("EventTitle", t, "");
			cell.textDesc = MenuUI.Label("EventDesc", t, "");
			cell.textDate = MenuUI.Label("EventDate", t, "");
			cell.btnLink = MenuUI.ButtonNode("BtnEventLink", t, "Open", null);
			cell.btnDelete = MenuUI.ButtonNode("BtnEventRemove", t, "Remove", null);
			var names = cellGO.AddComponent<CellViewNames>();
			names.targets = new[] { cell.btnLink.gameObject, cell.btnDelete.gameObject };
			return cellGO;
		}).GetComponent<UIEventBoxCell>();
	}

	static LeanLocalizedTMP LocalizedLabel(string name, Transform parent, string phrase)
	{
		// The label starts empty and the LeanLocalizedTMP added to it fills the text from
		// PhraseName; the localizer, not the label, is returned.
		var label = MenuUI.Label(name, parent, "");
		var loc = label.gameObject.AddComponent<LeanLocalizedTMP>();
		loc.PhraseName = phrase;
		return loc;
	}

	// --- the gift box

	static UIGiftBoxResult BuildGiftBox(Transform ui)
	{
		var go = MenuUI.Panel("GiftBoxResult", ui);
		var gift = go.AddComponent<UIGiftBoxResult>();
		// Loaded by the asset name "table bonusbox", unlike the other tables, which use
		// GameManager path constants.
		gift.bonusboxData = Resources.Load<bonusbox_table>("table bonusbox");
		gift.rewardlist = new List<GiftBoxReward>();
		gift.popupBG = MenuUI.Img("GiftBoxBG", go.transform);
		// Only popupBG's Image is disabled; the root, effect, item name and Get button are
		// deactivated instead, and dailyRoot stays active.
		gift.popupBG.enabled = false;
		gift.root = MenuUI.Panel("GiftBox", go.transform);
		gift.box = MenuUI.Img("GiftBoxImage", gift.root.transform, "giftbox");
		gift.rewardIcon = MenuUI.Img("GiftRewardIcon", gift.root.transform);
		gift.effect = MenuUI.Panel("GiftBoxEffect", gift.root.transform, typeof(Image));
		gift.itemName = MenuUI.Label("GiftItemName", gift.root.transform, "");
		// The Get button gets a null handler here.
		gift.getButton = MenuUI.ButtonNode("BtnGiftGet", gift.root.transform, "Get", null);
		gift.effect.SetActive(false);
		gift.itemName.gameObject.SetActive(false);
		gift.getButton.gameObject.SetActive(false);
		gift.root.SetActive(false);
		// The daily stamp box asks for a touch first.
		gift.dailyRoot = MenuUI.Panel("DailyGift", go.transform, typeof(CanvasGroup));
		var touch = MenuUI.Label("TouchText", gift.dailyRoot.transform, "Touch the box!");
		gift.TouchTextEvtTrigHandle = touch.gameObject.AddComponent<EventTriggerHandle>();
		// Icons by the bonus-box table's image names; the default icon per UIGiftBoxType (general, daily stamp).
		gift.icons = new[] { Resources.Load<Sprite>("icon_gold"), Resources.Load<Sprite>("icon_moonstone"), Resources.Load<Sprite>("icon_stamp") };
		gift.defaultIcon = new[] { MenuUI.Sprite("giftbox_general"), MenuUI.Sprite("giftbox_daily") };
		return gift;
	}

	// --- the world-map bonus characters

	static WorldmapBonusManager BuildWorldmapBonus(WorldMap worldMap, RectTransform canvas)
	{
		var go = new GameObject("WorldmapBonus");
		var bonus = go.AddComponent<WorldmapBonusManager>();
		bonus.WorldMapInst = worldMap;
		bonus.CanvasRectTrans = canvas;
		// Ten timings from 0.5 to 6.8 in steps of 0.7 and ten y offsets from 0 to 1.8 in steps of
		// 0.2; both arrays have the same length.
		bonus.ShuffleAppearanceTiming = new[] { 0.5f, 1.2f, 1.9f, 2.6f, 3.3f, 4.0f, 4.7f, 5.4f, 6.1f, 6.8f };
		bonus.ShuffleAppearanceYOffset = new[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1.0f, 1.2f, 1.4f, 1.6f, 1.8f };
		// Jump forces per physics step (about 3 to 5 units a second up) and steering forces (2 to 3 units a second
		// against the body's drag).
		bonus.RandomMinRangeJump = 150f;
		bonus.RandomMaxRangeJump = 250f;
		bonus.RandomMinRangeVelocity = 2f;
		bonus.RandomMaxRangeVelocity = 3f;

		// Each pool gets its prefab from a builder function through Pool.
		bonus.BonusBootoPooler = Pool("BonusCharPool", go.transform, BonusCharTemplate);
		// LeanPoolAutoDespawnShuriken puts the pop back into its pool once its particle system has
		// finished.
		bonus.DestroyEffectPooler = Pool("BonusPopPool", go.transform, () => new GameObject("BonusPop", typeof(ParticleSystem), typeof(LeanPoolAutoDespawnShuriken)));
		bonus.TextEffectPooler = Pool("BonusGoldTextPool", go.transform, () =>
		{
			var text = new GameObject("BonusGoldText", typeof(RectTransform), typeof(Animator));
			var despawn = text.AddComponent<LeanPoolAutoDespawnAnimator>();
			// The despawner and ClipThenHidden share one Animator on the text node.
			despawn.Animator = text.GetComponent<Animator>();
			var label = MenuUI.Label("Text", text.transform, "");
			var clip = text.AddComponent<ClipThenHidden>();
			clip.animator = despawn.Animator;
			clip.clip = "BonusGoldText";
			// A clip length of 1, with drawn pointing at the text label child.
			clip.length = 1f;
			clip.drawn = label.gameObject;
			return text;
		});
		return bonus;
	}

	static LeanPool Pool(string name, Transform parent, Func<GameObject> prefab)
	{
		// A LeanPool on a new node under the given parent, with its prefab made from the builder
		// function.
		var pool = MenuUI.Node(name, parent, typeof(LeanPool)).GetComponent<LeanPool>();
		pool.Prefab = Engine.BuildAsset(prefab);
		return pool;
	}

	/// <summary>
	/// A bonus character: a round body that falls, bounces on the floor and runs; its "model" child draws the owned
	/// character's skin; the wider "CheckRaycast" circle takes the taps.
	/// </summary>
	static GameObject BonusCharTemplate()
	{
		var go = new GameObject("BonusChar");
		go.layer = LayerMask.NameToLayer("WorldmapChar");
		var body = go.AddComponent<Rigidbody2D>();
		// Drag of 1 steadily slows the body, which the steering forces push against.
		body.drag = 1f;
		var circle = go.AddComponent<CircleCollider2D>();
		// A radius of 0.3 raised by 0.3, so the circle runs from the pivot up to 0.6 and the pivot
		// is its lowest point, where it meets the floor.
		circle.radius = 0.3f;
		circle.offset = new Vector2(0f, 0.3f);
		var model = MenuUI.Node("model", go.transform, typeof(MeshRenderer), typeof(SkeletonAnimator), typeof(Animator));
		var check = MenuUI.Node("CheckRaycast", go.transform, typeof(CircleCollider2D));
		var checkCircle = check.GetComponent<CircleCollider2D>();
		checkCircle.isTrigger = true;
		// Twice the body's radius around the same centre, spanning -0.3 to 0.9; as a trigger it
		// takes taps without changing the bounce.
		checkCircle.radius = 0.6f;
		checkCircle.offset = new Vector2(0f, 0.3f);
		var control = go.AddComponent<WorldmapCharControl>();
		control.groundCheck = MenuUI.Node("groundCheck", go.transform).transform;
		// An empty array, not null, so code reading it finds zero entries.
		control.effectAnim = new Animator[0];
		// They enter from just past either edge of the view, a little above the floor.
		control.LeftBasePos = new Vector2(-9f, BonusWorldY - 2f);
		control.RightBasePos = new Vector2(9f, BonusWorldY - 2f);
		var view = go.AddComponent<BonusCharView>();
		view.skeleton = model.GetComponent<SkeletonAnimator>();
		view.label = MenuUI.Node("Label", go.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
		return go;
	}
}
