// Scene 3's builder (ingame): GameManager with its dialogs, the camera, the post box and its arrow, the HUD, the revive
// offer, the ad heart, the in-game shop and the result dialogs, as the scene file sets them; and the prefabs the in-game
// code loads: the player, one tile prefab per gid the code gives a meaning ("tiles/<gid>", any other gid is
// "tiles/ground"), the bullet, the effects, the background cloud and the multiplay opponent.
using System;
using UnityEngine;
using static MenuUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public static class IngameScene
{
	// Tiles are 48 pixels at 100 pixels per unit.
	const float Tile = 0.48f;

	/// <summary>
	/// Uids of the shop table's entries the in-game shop sells (Item.ItemDataBase): gold packs, stamp packs, the
	/// premium stamp pass, moonstone packs for cash.
	/// </summary>
	public static int[] ShopItemIDs = { 101, 102, 201, 202, 203, 301, 302 };

	public static void Build()
	{
		var camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		var cam = camera.GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 3.6f;
		var cameraController = camera.AddComponent<CameraController>();
		cameraController.BG1 = Node("BG1", camera.transform).transform;
		cameraController.BG2 = Node("BG2", camera.transform).transform;
		cameraController.BG1.localPosition = new Vector3(0f, 0f, 20f);
		cameraController.BG2.localPosition = new Vector3(0f, 0f, 30f);

		var cameraBG = new GameObject("CameraBG").AddComponent<CameraBGManager>();
		cameraBG.prefabs = new[] { Resources.Load<GameObject>("ingame/cloud") };

		new GameObject("EventSystem", typeof(EventSystem));

		var postBox = new GameObject("PostBox");
		var postTrigger = postBox.AddComponent<BoxCollider2D>();
		postTrigger.isTrigger = true;
		// Reaches two tiles above the box, so a bouncing player passes through it.
		postTrigger.size = new Vector2(Tile, Tile * 3f);
		postTrigger.offset = new Vector2(0f, Tile);
		Node("model", postBox.transform, typeof(SpriteRenderer), typeof(Animator));
		var gmPostBox = postBox.AddComponent<PostBox>();

		var mp = new GameObject("mpplayer").AddComponent<mpplayer>();
		mp.opponentPrefab = Resources.Load<GameObject>("ingame/opponent");

		var gm = new GameObject("GameManager").AddComponent<GameManager>();
		gm.gameData = Resources.Load<GameData>(GameManager.GAMEDATA_PATH);
		gm.cameraController = cameraController;
		gm.cameraBG = cameraBG;
		gm.postBox = gmPostBox;
		gm.effectPrefabs = new[] { Resources.Load<GameObject>("ingame/effect_cannon"), Resources.Load<GameObject>("ingame/effect_item"), Resources.Load<GameObject>("ingame/effect_explosion") };

		// --- the HUD
		var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
		var canvasRect = (RectTransform)canvas.transform;
		canvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
		canvasRect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		var ui = canvas.transform;

		gm.stageText = Label("StageText", ui, "");
		gm.goldText = Label("GoldText", ui, "0");
		gm.heartText = Label("HeartText", ui, "0");
		gm.timeText = Label("TimeText", ui, "0.00");
		gm.coinText = Label("CoinText", ui, "");
		gm.letterText = Label("LetterText", ui, "");
		gm.countDownText = Label("CountDown", ui, "");
		gm.itemIcon = Node("ItemIcon", ui, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		gm.itemSprites = new[] { Sprite("item_push_side"), Sprite("item_push_up"), Sprite("item_teleport"), Sprite("item_dash") };
		gm.itemBuyBtnShiled = ButtonNode("BtnShield", ui, "Shield " + GameManager.ITEM_SHIELD_COST, gm.OnClickShield);
		ButtonNode("BtnPause", ui, "Pause", () => gm.OnPause(true));
		ButtonNode("BtnShop", ui, "Shop", gm.OpenShop);
		gm.nativePopupbg = Node("NativePopupBG", ui, typeof(RectTransform), typeof(Image));
		gm.nativePopupbg.SetActive(false);
		gm.RankFBLoginRewardIcon = Node("RankFBLoginRewardIcon", ui, typeof(RectTransform), typeof(Image));
		gm.RankFBLoginRewardIcon.SetActive(false);

		gm.tutorialPanel = Node("Tutorial", ui, typeof(RectTransform));
		gm.tutorialText = Label("TutorialText", gm.tutorialPanel.transform, "");
		gm.tutorialText2 = Label("TutorialText2", gm.tutorialPanel.transform, "");
		gm.tutorialObjects = Node("Objects", gm.tutorialPanel.transform, typeof(RectTransform)).transform;
		foreach (var key in new[] { "tutorial_move", "tutorial_item", "tutorial_switch" })
			Node(key, gm.tutorialObjects, typeof(RectTransform), typeof(Image)).SetActive(false);

		var arrow = Node("PostArrow", ui, typeof(RectTransform));
		Node("Arrow", arrow.transform, typeof(RectTransform), typeof(Image));
		arrow.AddComponent<PostArrowFinder>();

		// --- the revive offer and the ad heart stay active; their panels show and hide
		var bonusHeart = Node("BonusHeart", ui, typeof(RectTransform)).AddComponent<BonusHeart>();
		bonusHeart.root = Node("root", bonusHeart.transform, typeof(RectTransform));
		bonusHeart.counter = Label("Counter", bonusHeart.root.transform, "3");
		bonusHeart.coin = Node("Coin", bonusHeart.root.transform, typeof(RectTransform));
		ButtonNode("BtnBuyHeart", bonusHeart.coin.transform, "Heart " + GameManager.HEART_ADD_COST, bonusHeart.OnClickBuy);
		bonusHeart.adview = Node("AdView", bonusHeart.root.transform, typeof(RectTransform));
		ButtonNode("BtnAdHeart", bonusHeart.adview.transform, "Free heart", bonusHeart.OnClickBuy);
		bonusHeart.SkipPanel = Node("SkipPanel", bonusHeart.root.transform, typeof(RectTransform));
		ButtonNode("BtnSkip", bonusHeart.SkipPanel.transform, "Skip", bonusHeart.OnSkip);
		gm.bonusHeart = bonusHeart;

		var giftAd = Node("GiftAdManager", ui, typeof(RectTransform)).AddComponent<GiftAdManager>();
		giftAd.freeHeart = ButtonNode("BtnFreeHeart", giftAd.transform, "Free heart", giftAd.ShowAD).gameObject;

		// --- the dialogs: 0 game over, 1 pause, 2 result, 3 in-game shop (Back closes it), 4 multiplay result
		var gameOver = Node("GameOver", ui, typeof(RectTransform));
		Label("GameOverText", gameOver.transform, "Game Over");
		ButtonNode("BtnGameOverRetry", gameOver.transform, "Retry", gm.OnRetry);
		ButtonNode("BtnGameOverHome", gameOver.transform, "Home", gm.GotoMainMenu);

		var pause = Node("Pause", ui, typeof(RectTransform));
		Label("PauseText", pause.transform, "Pause");
		ButtonNode("BtnResume", pause.transform, "Resume", () => gm.OnPause(false));
		ButtonNode("BtnPauseRetry", pause.transform, "Retry", gm.OnRetry);
		ButtonNode("BtnPauseShop", pause.transform, "Shop", gm.OpenShop);
		ButtonNode("BtnPauseHome", pause.transform, "Home", gm.GotoMainMenu);

		var result = BuildResult(ui, gm);
		var shop = BuildShop(ui, gm);
		var mpResult = BuildMPResult(ui);
		gm.gameResult = result;
		gm.gameMPResult = mpResult;
		gm.dialogs = new[] { gameOver, pause, result.gameObject, shop.gameObject, mpResult.gameObject };
		foreach (var dialog in gm.dialogs) dialog.SetActive(false);
	}

	static UIGameResult BuildResult(Transform ui, GameManager gm)
	{
		var go = Node("Result", ui, typeof(RectTransform));
		var result = go.AddComponent<UIGameResult>();
		var root = Node("contents", go.transform, typeof(RectTransform)).transform;
		result.rootContents = root.gameObject;
		result.character = Node("Character", root, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		result.missionTypeIcon = new[] { Sprite("mission_clear"), Sprite("mission_time"), Sprite("mission_coin"), Sprite("mission_letter"), Sprite("mission_moonstone") };
		result.stageText = Label("ResultStageText", root, "");
		var timePanel = Node("ClearTime", root, typeof(RectTransform), typeof(Animator));
		result.clearTimeText = Label("ClearTimeText", timePanel.transform, "--");
		result.animStars = Node("Stars", root, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();

		result.mission = new UIMission[3];
		for (int i = 0; i < 3; i++)
		{
			var m = Node("Mission" + (i + 1), root, typeof(RectTransform)).AddComponent<UIMission>();
			m.star = Node("Star", m.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			m.typeIcon = Node("TypeIcon", m.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			m.rewardIcon = Node("RewardIcon", m.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			m.infinity = Node("Infinity", m.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			m.typeValue = Node("TypeValue", m.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
			m.rewardValue = Node("RewardValue", m.transform, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
			result.mission[i] = m;
		}

		// Each reward count has an "Image" beside it whose Animator flashes while it counts.
		string[] rewards = { "RewardGold", "RewardStone", "RewardStamp" };
		result.rewardText = new TextMeshProUGUI[3];
		for (int i = 0; i < 3; i++)
		{
			var panel = Node(rewards[i], root, typeof(RectTransform));
			Node("Image", panel.transform, typeof(RectTransform), typeof(Image), typeof(Animator));
			result.rewardText[i] = Label(rewards[i] + "Text", panel.transform, "0");
		}

		result.btnNextStage = ButtonNode("BtnNextStage", root, "Next", gm.OnNextStage);
		result.btnRetry = ButtonNode("BtnRetry", root, "Retry", gm.OnRetry);
		result.btnHome = ButtonNode("BtnHome", root, "Home", gm.GotoMainMenu);
		result.btnRank = ButtonNode("BtnRank", root, "Rank", result.OnRankBtn);

		result.ShareRankingRtTrans = (RectTransform)Node("ShareRanking", root, typeof(RectTransform)).transform;
		result.ShareRankingBtn = ButtonNode("BtnShareRanking", result.ShareRankingRtTrans, "Share", result.OnShareRanking);
		result.ShareFirstAtRankingIcon = Node("ShareFirstAtRankingIcon", result.ShareRankingRtTrans, typeof(RectTransform), typeof(Image));
		result.ShareBeatFriendRtTrans = (RectTransform)Node("ShareBeatFriend", root, typeof(RectTransform)).transform;
		result.ShareBeatFriendBtn = ButtonNode("BtnShareBeatFriend", result.ShareBeatFriendRtTrans, "Share", result.OnShareBeatFriend);
		result.ShareFirstAtBeatFriendIcon = Node("ShareFirstAtBeatFriendIcon", result.ShareBeatFriendRtTrans, typeof(RectTransform), typeof(Image));
		result.BeatFriendAcceptBtn = ButtonNode("BtnBeatFriendAccept", result.ShareBeatFriendRtTrans, "OK", null);

		// The recording's thumbnail, shown once the pool has one; tapping it plays the replay.
		var thumb = Node("EveryPlayThumbnail", root, typeof(RectTransform)).AddComponent<EveryPlayThumbnail>();
		thumb.pool = thumb.gameObject.AddComponent<EveryplayThumbnailPool>();
		thumb.container = Node("ReplayThumbnail", thumb.transform, typeof(RectTransform));
		thumb.rawImage = Node("ThumbnailImage", thumb.container.transform, typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
		ButtonNode("BtnReplay", thumb.container.transform, "Replay", thumb.ShowReplay);
		thumb.container.SetActive(false);
		return result;
	}

	static UIIngameShop BuildShop(Transform ui, GameManager gm)
	{
		var go = Node("IngameShop", ui, typeof(RectTransform));
		var shop = go.AddComponent<UIIngameShop>();
		shop.textGold = Label("ShopGold", go.transform, "0");
		shop.textMoonstone = Label("ShopMoonstone", go.transform, "0");
		shop.textStamp = Label("ShopStamp", go.transform, "0");
		ButtonNode("BtnShopClose", go.transform, "Close", gm.CloseShop);

		var list = Node("Items", go.transform, typeof(RectTransform));
		shop.shops = new[] { list };
		// icons: 0 moonstone, 1 cash, 2 gold.
		var icons = new[] { Sprite("icon_moonstone"), Sprite("icon_cash"), Sprite("icon_gold") };
		foreach (int id in ShopItemIDs)
		{
			var cell = Node("ShopItem" + id, list.transform, typeof(RectTransform));
			var item = cell.AddComponent<UIShopIngameItem>();
			item.itemID = id;
			item.icons = icons;
			item.buyButton = ButtonNode("BtnBuy" + id, cell.transform, "Buy", null);
			item.unitSprite = Node("Unit", cell.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
			item.priceText = Label("Price" + id, cell.transform, "");
			item.ItemCount = Label("Count" + id, cell.transform, "");
		}
		return shop;
	}

	static UIGameMPResult BuildMPResult(Transform ui)
	{
		var go = Node("MPResult", ui, typeof(RectTransform));
		var result = go.AddComponent<UIGameMPResult>();
		var root = Node("contents", go.transform, typeof(RectTransform)).transform;
		result.rootContents = root.gameObject;
		result.btnHome = ButtonNode("BtnMPHome", root, "Home", null);
		result.btnRank = ButtonNode("BtnMPRank", root, "Rank", null);
		result.btnNextReady = ButtonNode("BtnMPNext", root, "Next", null);
		result.shareBtn = Node("Share", root, typeof(RectTransform));
		result.facebookBtn = ButtonNode("BtnMPFacebook", root, "Facebook", null);
		result.facebookBtnText = result.facebookBtn.GetComponentInChildren<TextMeshProUGUI>();
		result.ShareRankingRtTrans = (RectTransform)Node("ShareRanking", root, typeof(RectTransform)).transform;
		result.ShareRankingBtn = ButtonNode("BtnMPShareRanking", result.shareBtn.transform, "Share", result.OnShareRanking);
		result.ShareFirstAtRankingIcon = Node("ShareFirstAtRankingIcon", result.ShareRankingRtTrans, typeof(RectTransform), typeof(Image));
		result.txtRank = Label("MPRank", root, "");
		result.txtScore = Label("MPScore", root, "0");
		result.txtTotal = Label("MPTotal", root, "0");
		var goldPanel = Node("MPGold", root, typeof(RectTransform));
		Node("Image", goldPanel.transform, typeof(RectTransform), typeof(Image), typeof(Animator));
		result.txtRewardGold = Label("MPRewardGold", goldPanel.transform, "0");
		var timePanel = Node("MPClearTime", root, typeof(RectTransform), typeof(Animator));
		result.txtClearTime = Label("MPClearTimeText", timePanel.transform, "--");
		result.cellRankList = new UIRankMPCellView[8];
		for (int i = 0; i < 8; i++)
		{
			var cell = Node("Rank" + (i + 1), root, typeof(RectTransform), typeof(Image)).AddComponent<UIRankMPCellView>();
			cell.background = cell.GetComponent<Image>();
			cell.txtRank = Label("Rank" + (i + 1) + "Place", cell.transform, "");
			cell.txtName = Label("Rank" + (i + 1) + "Name", cell.transform, "");
			cell.txtTime = Label("Rank" + (i + 1) + "Time", cell.transform, "");
			result.cellRankList[i] = cell;
		}
		return result;
	}

	// --- prefabs

	public static void RegisterPrefabs()
	{
		Resources.RegisterPrefab(GameManager.PLAYER_PREFAB, BuildPlayer);

		Resources.RegisterPrefab("ingame/bullet", BuildBullet);
		Resources.RegisterPrefab("ingame/effect_cannon", () => Effect("effect_cannon", false));
		Resources.RegisterPrefab("ingame/effect_item", () => Effect("effect_item", false));
		Resources.RegisterPrefab("ingame/effect_explosion", () => Effect("effect_explosion", true));
		Resources.RegisterPrefab("ingame/cloud", () => new GameObject("cloud", typeof(SpriteRenderer)));
		Resources.RegisterPrefab("ingame/opponent", BuildOpponent);

		// Plain ground, and the terrain that only CharControl reads: sticky wall, cannons, thorn.
		Resources.RegisterPrefab(GameManager.TILE_PREFAB_DEFAULT, () => TilePrefab("ground", true, "ground"));
		foreach (int gid in new[] { 41, 53, 54, 55, 62, 63, 64 })
		{
			int g = gid;
			Resources.RegisterPrefab(TilePath(g), () => TilePrefab("tile" + g, true, "ground"));
		}
		// Breaking spring, spring and glass play "action" on their model's Animator (TileBase.Action).
		foreach (int gid in new[] { 50, 60, 61 })
		{
			int g = gid;
			Resources.RegisterPrefab(TilePath(g), () => TilePrefab("tile" + g, true, "ground", typeof(Animator)));
		}
		// Items, shield and the collectibles are triggers that GameManager.GetItem picks up.
		foreach (int gid in new[] { 70, 71, 72, 73, 74, 75, 76, 77 })
		{
			int g = gid;
			Resources.RegisterPrefab(TilePath(g), () =>
			{
				var go = TilePrefab("item" + g, false, "Default", typeof(Animator));
				go.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
				return go;
			});
		}
		// Hurting tiles: 99 through its trigger, 998 on contact.
		Resources.RegisterPrefab(TilePath(99), () => TilePrefab("saw", false, "Default", typeof(Animator)));
		Resources.RegisterPrefab(TilePath(998), () => TilePrefab("hot", true, "ground"));

		Resources.RegisterPrefab(TilePath(42), BuildSlidingBlock);
		Resources.RegisterPrefab(TilePath(43), BuildBlink);
		Resources.RegisterPrefab(TilePath(51), BuildFallingBlock);
		Resources.RegisterPrefab(TilePath(84), BuildBomb);
		Resources.RegisterPrefab(TilePath(85), BuildTurret);
		Resources.RegisterPrefab(TilePath(86), BuildBarrier);
		Resources.RegisterPrefab(TilePath(87), BuildFish);
		Resources.RegisterPrefab(TilePath(88), BuildMover);
		Resources.RegisterPrefab(TilePath(89), () => BuildTeleporter(true));
		Resources.RegisterPrefab(TilePath(90), () => BuildTeleporter(false));
		Resources.RegisterPrefab(TilePath(91), BuildTutorial);
		Resources.RegisterPrefab(TilePath(92), BuildBox);
		foreach (int gid in new[] { 95, 96, 97 })
		{
			int g = gid;
			Resources.RegisterPrefab(TilePath(g), () => BuildSwitch(g));
		}
	}

	static string TilePath(int gid) { return GameManager.TILE_PREFAB_FOLDER + gid; }

	/// <summary>
	/// The player: its pivot at its feet (CharControl puts the body on the landing point), a "model" child with the
	/// Animator, and three effect Animators (item, push, shield).
	/// </summary>
	static GameObject BuildPlayer()
	{
		var go = new GameObject("player");
		go.tag = "Player";
		var body = go.AddComponent<Rigidbody2D>();
		body.mass = 1f;
		body.gravityScale = 1f;
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(0.3f, 0.36f);
		box.offset = new Vector2(0f, 0.18f);
		Node("model", go.transform, typeof(SpriteRenderer), typeof(Animator));
		var groundCheck = Node("groundCheck", go.transform);
		var control = go.AddComponent<CharControl>();
		control.groundCheck = groundCheck.transform;
		// Forces are per physics step at mass 1: a jump of 190 gives about 3.6 units per second up (a bounce of about
		// 1.4 tiles), a steering force of 10 with the 0.96 drag tops out near 5 units per second.
		control.jumpForce = 190f;
		control.moveForce = 10f;
		control.effectAnim = new[]
		{
			Node("effect_item", go.transform, typeof(Animator)).GetComponent<Animator>(),
			Node("effect_push", go.transform, typeof(Animator)).GetComponent<Animator>(),
			Node("effect_shield", go.transform, typeof(Animator)).GetComponent<Animator>(),
		};
		return go;
	}

	/// <summary>
	/// A bullet flies without gravity and hurts on contact as a 998 tile; Bullet removes it at its first hit.
	/// </summary>
	static GameObject BuildBullet()
	{
		var go = new GameObject("bullet", typeof(SpriteRenderer));
		go.layer = LayerMask.NameToLayer("enemy");
		var body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = 0f;
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.16f, 0.16f);
		var tile = go.AddComponent<TileBase>();
		tile.gid = 998;
		tile.isObject = true;
		tile.dead_type = DEAD_TYPE.BULLET;
		go.AddComponent<Bullet>();
		return go;
	}

	/// <summary>
	/// An effect with its Animator; the explosion hurts what it covers as a 99 tile.
	/// </summary>
	static GameObject Effect(string name, bool hurts)
	{
		var go = new GameObject(name, typeof(SpriteRenderer), typeof(Animator));
		if (hurts)
		{
			var area = go.AddComponent<CircleCollider2D>();
			area.isTrigger = true;
			area.radius = Tile * 1.5f;
			var tile = go.AddComponent<TileBase>();
			tile.gid = 99;
			tile.isObject = true;
			tile.dead_type = DEAD_TYPE.BOMB;
		}
		return go;
	}

	static GameObject BuildOpponent()
	{
		var go = new GameObject("opponent", typeof(MeshRenderer));
		go.AddComponent<SkeletonAnimation>();
		go.AddComponent<OpponentPlayer>();
		return go;
	}

	/// <summary>
	/// A tile: TileBase, a 0.48 box collider (solid or trigger) on the given layer, and a "model" child that draws it.
	/// </summary>
	static GameObject TilePrefab(string name, bool solid, string layer, params Type[] modelComponents)
	{
		var go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<TileBase>();
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(Tile, Tile);
		box.isTrigger = !solid;
		var model = Node("model", go.transform, typeof(SpriteRenderer));
		foreach (var t in modelComponents) model.AddComponent(t);
		return go;
	}

	static GameObject BuildSlidingBlock()
	{
		var go = TilePrefab("slidingblock", true, "ground");
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		var flash = go.AddComponent<ActionFlash>();
		flash.model = go.transform.Find("model");
		flash.direction = Vector2.right;
		return go;
	}

	static GameObject BuildBlink()
	{
		var go = TilePrefab("blink", true, "ground");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<ActionBlink>();
		return go;
	}

	static GameObject BuildFallingBlock()
	{
		var go = TilePrefab("fallingblock", true, "ground", typeof(Animator));
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		go.AddComponent<ActionFall>().anim = go.transform.Find("model").GetComponent<Animator>();
		return go;
	}

	static GameObject BuildBomb()
	{
		var go = TilePrefab("bomb", true, "ground");
		go.AddComponent<Animator>();
		go.AddComponent<ActionBoom>();
		return go;
	}

	/// <summary>
	/// A turret sits in front of the wall without a collider of its own, so its bullets leave it freely.
	/// </summary>
	static GameObject BuildTurret()
	{
		var go = new GameObject("turret", typeof(SpriteRenderer), typeof(Animator));
		var tile = go.AddComponent<TileBase>();
		tile.isObject = true;
		var attack = go.AddComponent<ActionAttack>();
		attack.bullet = Resources.Load<GameObject>("ingame/bullet");
		attack.onSprite = Sprite("turret_on");
		attack.offSprite = Sprite("turret_off");
		attack.direction = Vector2.left;
		return go;
	}

	/// <summary>
	/// An electric barrier: a trigger on the enemy layer that hurts while on.
	/// </summary>
	static GameObject BuildBarrier()
	{
		var go = TilePrefab("barrier", false, "enemy");
		go.GetComponent<TileBase>().dead_type = DEAD_TYPE.ELECTRIC;
		go.AddComponent<Animator>();
		go.AddComponent<ActionThunder>();
		return go;
	}

	/// <summary>
	/// A fish jumping out of its pit: the root keeps the Animator, the "fish" child the body and the hurting trigger.
	/// </summary>
	static GameObject BuildFish()
	{
		var go = new GameObject("fish", typeof(Animator));
		go.AddComponent<TileBase>().isObject = true;
		var fish = Node("fish", go.transform, typeof(SpriteRenderer));
		fish.layer = LayerMask.NameToLayer("enemy");
		var body = fish.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		var box = fish.AddComponent<BoxCollider2D>();
		box.size = new Vector2(0.36f, 0.36f);
		box.isTrigger = true;
		var tile = fish.AddComponent<TileBase>();
		tile.isObject = true;
		tile.dead_type = DEAD_TYPE.BULLET;
		var action = go.AddComponent<ActionFish>();
		action.fish = fish.transform;
		action.fishRigid = body;
		return go;
	}

	/// <summary>
	/// A flying enemy: both colliders are triggers on the enemy layer; the wider, flat one turns it at walls.
	/// </summary>
	static GameObject BuildMover()
	{
		var go = new GameObject("mover");
		go.layer = LayerMask.NameToLayer("enemy");
		go.AddComponent<TileBase>().isObject = true;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		var basic = go.AddComponent<BoxCollider2D>();
		basic.size = new Vector2(0.36f, 0.36f);
		basic.isTrigger = true;
		var front = go.AddComponent<BoxCollider2D>();
		front.size = new Vector2(0.44f, 0.12f);
		front.isTrigger = true;
		var model = Node("model", go.transform, typeof(SpriteRenderer), typeof(Animator));
		var move = go.AddComponent<ActionMove>();
		move.basicCollider = basic;
		move.triggerCollider = front;
		move.model = model.transform;
		move.isAutoRotateModel = true;
		return go;
	}

	/// <summary>
	/// Teleporter pads: an entry with its trigger, an exit without a collider (it only receives).
	/// </summary>
	static GameObject BuildTeleporter(bool isIN)
	{
		var go = isIN ? TilePrefab("teleport_in", false, "Default") : new GameObject("teleport_out", typeof(SpriteRenderer));
		if (!isIN) go.AddComponent<TileBase>().isObject = true;
		go.AddComponent<ActionTeleport>().isIN = isIN;
		return go;
	}

	/// <summary>
	/// A tutorial sign; ActionTutorial adds its own trigger.
	/// </summary>
	static GameObject BuildTutorial()
	{
		var go = new GameObject("tutorial", typeof(SpriteRenderer));
		go.AddComponent<TileBase>().isObject = true;
		go.AddComponent<ActionTutorial>();
		return go;
	}

	static GameObject BuildBox()
	{
		var go = TilePrefab("box", true, "ground");
		go.AddComponent<Rigidbody2D>().mass = 2f;
		go.AddComponent<ActionBox>();
		return go;
	}

	/// <summary>
	/// A switch the player lands on: ActionRemote with its Animator on the root.
	/// </summary>
	static GameObject BuildSwitch(int gid)
	{
		var go = TilePrefab("switch" + gid, true, "ground");
		go.AddComponent<Animator>();
		go.AddComponent<ActionRemote>();
		return go;
	}

	// --- helpers

	static Sprite Sprite(string name) { return Resources.Load<Sprite>("ingame/" + name); }
}
