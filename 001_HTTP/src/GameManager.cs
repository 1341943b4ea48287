using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using Lean;

/// <summary>
/// The in-game scene's controller. It builds the current stage from its Tiled map, places the player
/// and the post box, times the run, handles deaths, items, hearts and pause, and at the post box
/// judges the stage's three missions, stores the result and opens the result dialog. The statics
/// carry the chosen stage and the stage tables between scenes.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	//--------------------------------------------------------------------------
	// Constants
	public const string VERSIONNAME = "1.0.0";
	/// <summary>
	/// Save data version. PlayerData.UpgradeMapData moves the stage indexes of older saves and then
	/// stamps this number, so it must stay above every version that used the old stage order.
	/// </summary>
	public const int DATAVER = 2;

	/// <summary>
	/// Stamps refill up to this cap, one every STAMP_CHARGE_SECOND seconds.
	/// </summary>
	public const int MAXIMUM_STAMP = 10;
	/// <summary>
	/// Seconds per refilled stamp. Callers multiply it by TimeSpan.TicksPerSecond to get ticks.
	/// </summary>
	public const int STAMP_CHARGE_SECOND = 600;
	/// <summary>
	/// Moonstones spent to skip a stage.
	/// </summary>
	public const int STAGE_SKIP = 10;
	/// <summary>
	/// Gold spent on one extra heart when the revive is offered.
	/// </summary>
	public const int HEART_ADD_COST = 100;
	/// <summary>
	/// Gold spent on a shield from the in-game item button.
	/// </summary>
	public const int ITEM_SHIELD_COST = 30;

	// A new player's balances. The stamp box starts full.
	public const int DEFAULT_GOLD = 300;
	public const int DEFAULT_MOONSTONE = 10;
	public const int DEFAULT_STAMP = MAXIMUM_STAMP;
	public const int DEFAULT_HIDDENKEY = 0;
	/// <summary>
	/// Uid of the character every player owns from the start.
	/// </summary>
	public const int DEFAULT_CHARACTER = 1;
	/// <summary>
	/// Hearts a run starts with when the character table gives no health.
	/// </summary>
	public const int DEFAULT_INGAME_HEART = 1;

	/// <summary>
	/// Seconds a world-map character waits before it can give gold again (compared with
	/// TimeSpan.TotalSeconds).
	/// </summary>
	public const int WORLDMAP_CHAR_BONUS_CHARGE_SEC = 3600;

	/// <summary>
	/// Seconds the others have left to finish once the first player of a multiplay race finishes.
	/// </summary>
	public const int MP_FINISH_COUNTDOWN = 10;

	// Asset paths. The map list is a GameData asset; a map entry with no layers is imported from
	// the TMX file named after it under MAP_FOLDER.
	public const string GAMEDATA_PATH = "gamedata";
	public const string MAP_FOLDER = "map/";
	public const string TILE_PREFAB_FOLDER = "tiles/";
	public const string TILE_PREFAB_DEFAULT = "tiles/ground";
	public const string PLAYER_PREFAB = "player";
	public const string MISSION_TABLE_PATH = "table mission_table";
	public const string HIDDENMISSION_TABLE_PATH = "table hiddenmission_table";
	public const string HIDDEN_TABLE_PATH = "table hidden_table";

	// Gids the code gives a meaning. CharControl reads the terrain ones (41, 42, 50, 51, 53-55,
	// 60-64, 84, 95-97, 99, 998) itself; these are the ones GameManager reads. CharControl
	// reads the item ones too.
	public const int GID_ITEM_PUSH_SIDE = 70;
	public const int GID_ITEM_PUSH_UP = 71;
	public const int GID_ITEM_SHIELD = 72;
	public const int GID_COIN = 73;
	public const int GID_LETTER = 74;
	public const int GID_MOONSTONE = 75;
	public const int GID_ITEM_TELEPORT = 76;
	public const int GID_ITEM_DASH = 77;

	/// <summary>
	/// Tiled keeps the flip flags in the top three bits of a gid.
	/// </summary>
	const int GID_MASK = 0x1FFFFFFF;

	//--------------------------------------------------------------------------
	// Statics kept between scenes
	/// <summary>
	/// -1 plays a normal stage; 0 and up is the 0-based hidden stage.
	/// </summary>
	public static int currentDataIdx = -1;
	/// <summary>
	/// 0-based index of the normal stage to play.
	/// </summary>
	public static int currentLevelIdx = 0;
	/// <summary>
	/// Set to the newly opened stage index by a first clear or a skip, so the world map animates
	/// the unlock; -1 when there is nothing to animate.
	/// </summary>
	public static int lastUnlockLevelID = -1;
	public static int lastOpendHiddenStageIdx = -1;
	public static bool needNewCharPopup = false;
	public static bool needNewHiddenStagePopup = false;

	/// <summary>
	/// One entry per normal stage, built from mission_table three rows at a time (WorldMap fills it).
	/// </summary>
	public static List<StageData> stageData;
	static List<StageData> hiddenStageData;
	/// <summary>
	/// Number of playable stages: the stages of the mission table that have a map.
	/// </summary>
	public static int maxStageData = 0;

	public static achivement_tableData[] achivementData = new achivement_tableData[0];

	// The rewards of the last clear, which the result dialog counts up.
	public static int lastRewardGold = 0;
	public static int lastRewardStone = 0;
	public static int lastRewardPost = 0;

	//--------------------------------------------------------------------------
	// Scene references
	public GameData gameData;

	/// <summary>
	/// 0 game over, 1 pause, 2 result, 3 in-game shop (the one Back closes), 4 multiplay result.
	/// </summary>
	public GameObject[] dialogs;
	public int lastCurrDialogIDx = -1;

	public CameraController cameraController;
	public CameraBGManager cameraBG;
	public PostBox postBox;
	public BonusHeart bonusHeart;
	public UIGameResult gameResult;
	public UIGameMPResult gameMPResult;

	public TextMeshProUGUI stageText;
	public TextMeshProUGUI goldText;
	public TextMeshProUGUI heartText;
	public TextMeshProUGUI timeText;
	public TextMeshProUGUI coinText;
	public TextMeshProUGUI letterText;
	public TextMeshProUGUI countDownText;

	public Image itemIcon;
	/// <summary>
	/// Icons of the held item: side push, up push, teleport, dash.
	/// </summary>
	public Sprite[] itemSprites;
	public Button itemBuyBtnShiled;

	public GameObject nativePopupbg;
	public GameObject RankFBLoginRewardIcon;

	public GameObject tutorialPanel;
	public TextMeshProUGUI tutorialText;
	public TextMeshProUGUI tutorialText2;
	/// <summary>
	/// Holds one child per tutorial picture, named by the tutorial's objectKey.
	/// </summary>
	public Transform tutorialObjects;

	/// <summary>
	/// 0 cannon puff, 1 item use, 2 explosion.
	/// </summary>
	public GameObject[] effectPrefabs;
	public float effectLifeTime = 1f;

	//--------------------------------------------------------------------------
	// State
	public bool isMultiPlayGame = false;
	public bool isGameStarted = false;
	public bool isGamePause = false;

	public GameObject player;
	public int ingameHeart = DEFAULT_INGAME_HEART;

	/// <summary>
	/// Gid of the held item, -1 when none.
	/// </summary>
	public int lastItem = -1;
	/// <summary>
	/// The held item's tile; the teleport item sends the player back to it.
	/// </summary>
	public GameObject lastItemGO;

	public List<ISaveRestore> restoreObject = new List<ISaveRestore>();
	/// <summary>
	/// Tiles broken or picked up during a run, shown again by a retry.
	/// </summary>
	List<GameObject> restoreTiles = new List<GameObject>();

	public TileMapData map;
	public float playTime = 0f;

	public int getCoin = 0;
	public int getLetter = 0;
	public int getMoonstone = 0;
	/// <summary>
	/// Object ids of the moonstones picked up in this run; each pays once for good at the clear.
	/// </summary>
	List<int> getMoonstoneIDs = new List<int>();

	CharControl charControl;
	Rigidbody2D playerRigid;
	Vector2 startPoint;
	float levelBottom;

	TileBase[,] tiles;
	Transform tileRoot;
	Transform effectRoot;
	Dictionary<int, GameObject> tilePrefabs = new Dictionary<int, GameObject>();

	bool isClear = false;
	bool isDeadProgress = false;
	int currentTutorialHash = 0;
	string currentTutorialObject = string.Empty;
	Coroutine mpCountDown;
	bool isMPFinished = false;

	void Awake()
	{
		instance = this;
		Time.timeScale = 1f;

		// Switches from the previous stage are gone; receivers register again in their Start.
		ActionRemote.targetAction.Clear();

		isMultiPlayGame = UIMultiplay.currentMapID > -1;


		tileRoot = new GameObject("TileRoot").transform;
		effectRoot = new GameObject("EffectRoot").transform;

		// The player is made here, before any Start, because the camera, the arrow finder, the
		// teleporters and mpplayer all read it in their Start.
		map = LoadMap();
		BuildMap();
		CreatePlayer();

		if (postBox)
		{
			postBox.transform.position = map.endPoint;
			postBox.onTriggerEnter = OnClear;
		}

		UpdateStageText();
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
		mpplayer.OnCountDown = null;
	}

	/// <summary>
	/// Waits one frame so the camera's Start has run before its bounds are set, then starts the run.
	/// </summary>
	IEnumerator Start()
	{
		foreach (GameObject dialog in dialogs)
		{
			if (dialog)
			{
				dialog.SetActive(false);
			}
		}
		if (tutorialPanel)
		{
			tutorialPanel.SetActive(false);
		}
		if (countDownText)
		{
			countDownText.gameObject.SetActive(false);
		}

		ingameHeart = GetStartHeart();
		UpdateHeart();
		UpdateGoldText();
		UpdateItemIcon();
		UpdateCountText();

		if (itemBuyBtnShiled)
		{
			itemBuyBtnShiled.gameObject.SetActive(map.itemShieldShow && !isMultiPlayGame);
			itemBuyBtnShiled.interactable = true;
		}

		if (isMultiPlayGame)
		{
			mpplayer.OnCountDown = OnMPCountDown;
		}

		yield return null;

		if (cameraController)
		{
			cameraController.SetLevelBound(map);
		}
		if (cameraBG)
		{
			cameraBG.Setup(map);
		}

		// A stage without letters has its post box open from the start.
		if (map.letterCount == 0)
		{
			postBox.UnLock();
		}

		if (isMultiPlayGame)
		{
			mpplayer.OnUpdateFinishTime = OnMPUpdateFinishTime;
			// States above 999 tell the others which character to show: 999 + uid.
			MultiplayerController.Instance.SendState(999 + PlayerData.instance.currentCharUID);
		}
		else if (GiftAdManager.instance)
		{
			GiftAdManager.instance.ShoudShowAD();
		}

		playTime = 0f;
		isGameStarted = true;

		SceneLoader.instance.Hide();
		SoundManager.Instance.PlayBGM("2");
	}

	void Update()
	{
		if (isGameStarted && !isGamePause && !charControl.isDead)
		{
			playTime += Time.deltaTime;
			if (timeText)
			{
				timeText.text = string.Format("{0:F2}", playTime);
			}

			// Falling out under the level's bottom row is a death.
			if (player.transform.position.y < levelBottom - 1f)
			{
				OnDead(DEAD_TYPE.FALL);
			}
		}
	}

	void OnApplicationPause(bool pause)
	{
		// Leaving the app in the middle of a run pauses it.
		if (pause && isGameStarted && !isGamePause && !isMultiPlayGame)
		{
			OnPause(true);
		}
	}

	//--------------------------------------------------------------------------
	// Stage tables

	/// <summary>
	/// Loads the hidden stages from hiddenmission_table, three rows per stage in the table's order.
	/// </summary>
	static void LoadHiddenStageData()
	{
		hiddenmission_table table = Resources.Load<hiddenmission_table>(HIDDENMISSION_TABLE_PATH);
		if (table == null)
		{
			return;
		}

		hiddenStageData = new List<StageData>();
		for (int i = 0; i + 2 < table.dataArray.Length; i += 3)
		{
			StageData data = new StageData();
			data.stageIdx = table.dataArray[i].Stage;
			data.chapterIdx = table.dataArray[i].Chapter;
			data.missions = new MissionData[3];
			for (int m = 0; m < 3; m++)
			{
				hiddenmission_tableData row = table.dataArray[i + m];
				data.missions[m] = new MissionData() { type = row.Mission_type, value = row.Value, gold = row.Gold, stone = row.Stone, stamp = row.Stamp };
			}
			hiddenStageData.Add(data);
		}
	}

	/// <summary>
	/// Every stage of the mission table counts, but no more than the maps in the GameData asset.
	/// </summary>
	public static void UpdateMaxStage()
	{
		maxStageData = stageData == null ? 0 : stageData.Count;

		GameData data = Resources.Load<GameData>(GAMEDATA_PATH);
		if (data != null && data.mapData != null)
		{
			maxStageData = Mathf.Min(maxStageData, data.mapData.Length);
		}
	}

	/// <summary>
	/// 0-based; null past the last stage.
	/// </summary>
	public static StageData GetStageData(int idx)
	{
		if (stageData == null || idx < 0 || idx >= stageData.Count)
		{
			return null;
		}
		return stageData[idx];
	}

	/// <summary>
	/// 1-based: hidden stage 1 is the first three rows of hiddenmission_table.
	/// </summary>
	public static StageData GetHiddenStageData(int idx)
	{
		if (hiddenStageData == null)
		{
			LoadHiddenStageData();
		}
		if (hiddenStageData == null || idx < 1 || idx > hiddenStageData.Count)
		{
			return null;
		}
		return hiddenStageData[idx - 1];
	}

	/// <summary>
	/// Fills the stars a hidden chapter needs where its Unlock_value cell is blank (0): two stars
	/// for each of the 20 stages per chapter up to it, e.g. 40 for the first and 80 for the second,
	/// but never more than every star of the playable stages.
	/// </summary>
	public static void CalcRequireStarHiddenStage(hidden_table hiddenTable)
	{
		if (hiddenTable == null || hiddenTable.dataArray == null)
		{
			return;
		}

		int maxStar = maxStageData * 3;
		for (int i = 0; i < hiddenTable.dataArray.Length; i++)
		{
			if (hiddenTable.dataArray[i].Unlock_value <= 0)
			{
				int require = (i + 1) * 20 * 2;
				if (maxStar > 0)
				{
					require = Mathf.Min(require, maxStar);
				}
				hiddenTable.dataArray[i].Unlock_value = require;
			}
		}
	}

	//--------------------------------------------------------------------------
	// The map

	/// <summary>
	/// The current stage's map from the GameData asset: a multiplay map, a hidden map or a normal
	/// one. An entry without layers is imported from its TMX file, MAP_FOLDER + its name.
	/// </summary>
	TileMapData LoadMap()
	{
		TileMapData[] maps;
		int idx;
		if (isMultiPlayGame)
		{
			maps = gameData.multiMapData;
			idx = UIMultiplay.currentMapID;
		}
		else if (currentDataIdx > -1)
		{
			maps = gameData.hiddenMapData;
			idx = currentDataIdx;
		}
		else
		{
			maps = gameData.mapData;
			idx = currentLevelIdx;
		}
		// An index past the list plays its last map rather than none.
		idx = Mathf.Clamp(idx, 0, maps.Length - 1);

		TileMapData data = maps[idx];
		if (data.layer == null || data.layer.Length == 0)
		{
			TextAsset tmx = Resources.Load<TextAsset>(MAP_FOLDER + data.name);
			TileMapData._importMap(ref data, tmx.text);
		}
		if (data.mpSpawnPoint == null)
		{
			data.mpSpawnPoint = new List<Vector2>();
		}
		return data;
	}

	/// <summary>
	/// Reads a "name:value" entry of a Tiled property list; null when it is missing.
	/// </summary>
	static string GetProperty(List<string> properties, string name)
	{
		if (properties == null)
		{
			return null;
		}
		foreach (string property in properties)
		{
			int split = property.IndexOf(':');
			if (split > 0 && property.Substring(0, split) == name)
			{
				return property.Substring(split + 1);
			}
		}
		return null;
	}

	float TileSize
	{
		get { return map.tilewidth * 0.01f; }
	}

	/// <summary>
	/// Map pixels to world units at 100 pixels per unit, with the map's top-left corner at (-6, 3.6)
	/// as CameraController places it. Tiled's y grows downward.
	/// </summary>
	Vector3 PixelToWorld(float px, float py)
	{
		return new Vector3(-6f + px * 0.01f, 3.6f - py * 0.01f, 0f);
	}

	/// <summary>
	/// Centre of the cell at column x, row y (row 0 is the top row).
	/// </summary>
	public Vector3 CellToWorld(int x, int y)
	{
		return PixelToWorld((x + 0.5f) * map.tilewidth, (y + 0.5f) * map.tileheight);
	}

	/// <summary>
	/// Builds every tile layer and object layer. Tile layers fill the grid GetTile answers from;
	/// objects with a gid become objects with their properties; objects without one mark the spawn
	/// ("spawn", the player's feet at the bottom centre), the post box ("end", its centre) and the
	/// multiplay starts ("mpspawn", in order). The collectible counts are taken on the way.
	/// </summary>
	void BuildMap()
	{
		tiles = new TileBase[map.width, map.height];
		map.coinCount = 0;
		map.letterCount = 0;
		map.moonstoneCount = 0;
		map.mpSpawnPoint.Clear();

		for (int l = 0; l < map.layer.Length; l++)
		{
			int[] data = map.layer[l].data;
			for (int y = 0; y < map.height; y++)
			{
				for (int x = 0; x < map.width; x++)
				{
					int index = y * map.width + x;
					if (index >= data.Length)
					{
						continue;
					}
					int gid = data[index] & GID_MASK;
					if (gid == 0)
					{
						continue;
					}
					// A later layer covers an earlier one in the grid.
					tiles[x, y] = CreateTile(gid, CellToWorld(x, y), l, x, y, false);
				}
			}
		}

		for (int l = 0; l < map.objectGroup.Length; l++)
		{
			foreach (TileObject to in map.objectGroup[l].objects)
			{
				Rect rect = to.tileRect;
				if (to.tileID == 0)
				{
					if (to.name == "spawn")
					{
						map.spawnPoint = PixelToWorld(rect.x + rect.width * 0.5f, rect.y + rect.height);
					}
					else if (to.name == "end")
					{
						map.endPoint = PixelToWorld(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f);
					}
					else if (to.name == "mpspawn")
					{
						map.mpSpawnPoint.Add(PixelToWorld(rect.x + rect.width * 0.5f, rect.y + rect.height));
					}
					continue;
				}

				// A tile object's y is its bottom edge.
				float centerX = rect.x + rect.width * 0.5f;
				float centerY = rect.y - rect.height * 0.5f;
				int cellX = Mathf.FloorToInt(centerX / map.tilewidth);
				int cellY = Mathf.FloorToInt(centerY / map.tileheight);
				TileBase tile = CreateTile(to.tileID & GID_MASK, PixelToWorld(centerX, centerY), map.layer.Length + l, cellX, cellY, true);
				if (tile)
				{
					ApplyProperties(tile.gameObject, to.properties);
				}
			}
		}

		string direction = GetProperty(map.properties, "spawnDirection");
		if (direction != null)
		{
			map.spawnDirection = (direction == "right" || direction == "1") ? Vector2.right : Vector2.left;
		}
		map.itemShieldShow = GetProperty(map.properties, "itemShieldShow") != "false";

		// Without multiplay starts, the players start one above another at the spawn, 0.2 apart.
		for (int i = map.mpSpawnPoint.Count; i < 8; i++)
		{
			map.mpSpawnPoint.Add(map.spawnPoint + Vector2.up * 0.2f * i);
		}

		levelBottom = 3.6f - map.height * TileSize;
	}

	GameObject GetTilePrefab(int gid)
	{
		GameObject prefab;
		if (!tilePrefabs.TryGetValue(gid, out prefab))
		{
			prefab = Resources.Load<GameObject>(TILE_PREFAB_FOLDER + gid);
			// A gid with no prefab of its own is plain ground.
			if (prefab == null)
			{
				prefab = Resources.Load<GameObject>(TILE_PREFAB_DEFAULT);
			}
			tilePrefabs[gid] = prefab;
		}
		return prefab;
	}

	TileBase CreateTile(int gid, Vector3 position, int layer, int x, int y, bool isObject)
	{
		GameObject prefab = GetTilePrefab(gid);
		if (prefab == null)
		{
			Debug.LogWarning("no tile prefab for gid " + gid);
			return null;
		}

		GameObject go = Instantiate(prefab, position, Quaternion.identity);
		go.transform.SetParent(tileRoot);
		go.name = prefab.name + "_" + x + "_" + y;

		TileBase tile = go.GetComponent<TileBase>();
		if (tile == null)
		{
			tile = go.AddComponent<TileBase>();
		}
		tile.gid = gid;
		tile.layer = layer;
		tile.x = x;
		tile.y = y;
		tile.isObject = isObject;
		// The cell index doubles as the object id, e.g. for the one-time moonstones.
		tile.oid = y * map.width + x;

		if (gid == GID_COIN)
		{
			map.coinCount++;
		}
		else if (gid == GID_LETTER)
		{
			map.letterCount++;
		}
		else if (gid == GID_MOONSTONE)
		{
			map.moonstoneCount++;
		}
		return tile;
	}

	/// <summary>
	/// Sets each Tiled property of an object on the public field of the same name in its
	/// components, e.g. "groupID:2" on ActionRemote.groupID or "direction:-1,0" on ActionMove.
	/// Numbers, booleans, strings, enums (by number or name) and Vector2 ("x,y") are read.
	/// </summary>
	static void ApplyProperties(GameObject go, List<string> properties)
	{
		if (properties == null)
		{
			return;
		}
		MonoBehaviour[] behaviours = go.GetComponents<MonoBehaviour>();
		foreach (string property in properties)
		{
			int split = property.IndexOf(':');
			if (split <= 0)
			{
				continue;
			}
			string name = property.Substring(0, split);
			string value = property.Substring(split + 1);
			foreach (MonoBehaviour behaviour in behaviours)
			{
				FieldInfo field = behaviour.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (field == null)
				{
					continue;
				}
				System.Type type = field.FieldType;
				System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
				if (type == typeof(int))
				{
					field.SetValue(behaviour, int.Parse(value, culture));
				}
				else if (type == typeof(float))
				{
					field.SetValue(behaviour, float.Parse(value, culture));
				}
				else if (type == typeof(bool))
				{
					field.SetValue(behaviour, value == "true" || value == "1");
				}
				else if (type == typeof(string))
				{
					field.SetValue(behaviour, value);
				}
				else if (type.IsEnum)
				{
					int number;
					field.SetValue(behaviour, int.TryParse(value, out number) ? System.Enum.ToObject(type, number) : System.Enum.Parse(type, value, true));
				}
				else if (type == typeof(Vector2))
				{
					string[] xy = value.Split(',');
					field.SetValue(behaviour, new Vector2(float.Parse(xy[0], culture), float.Parse(xy[1], culture)));
				}
			}
		}
	}

	/// <summary>
	/// The tile at column x, row y of the tile layers; null where empty or off the map. y - 1 is the
	/// row above.
	/// </summary>
	public TileBase GetTile(int x, int y)
	{
		if (tiles == null || x < 0 || y < 0 || x >= map.width || y >= map.height)
		{
			return null;
		}
		TileBase tile = tiles[x, y];
		// A tile hidden by a break or a pickup is empty until a retry shows it again.
		if (tile == null || !tile.gameObject.activeSelf)
		{
			return null;
		}
		return tile;
	}

	void CreatePlayer()
	{
		startPoint = isMultiPlayGame ? map.mpSpawnPoint[Mathf.Max(0, UIMultiplay.currentMyID)] : map.spawnPoint;

		GameObject prefab = Resources.Load<GameObject>(PLAYER_PREFAB);
		player = Instantiate(prefab, startPoint, Quaternion.identity);
		player.name = prefab.name;
		charControl = player.GetComponent<CharControl>();
		playerRigid = player.GetComponent<Rigidbody2D>();
		charControl.Direction = map.spawnDirection;
	}

	/// <summary>
	/// Hearts of a run: the health of the character in use, or DEFAULT_INGAME_HEART.
	/// </summary>
	int GetStartHeart()
	{
		CharacterItem character = Item.ItemDataBase.Find(i => i is CharacterItem && i.uid == PlayerData.instance.currentCharUID) as CharacterItem;
		if (character != null && character.health > 0)
		{
			return character.health;
		}
		return DEFAULT_INGAME_HEART;
	}

	//--------------------------------------------------------------------------
	// HUD

	void UpdateStageText()
	{
		if (stageText == null)
		{
			return;
		}
		if (isMultiPlayGame)
		{
			stageText.text = map.name;
		}
		else if (currentDataIdx > -1)
		{
			stageText.text = LeanLocalization.GetTranslationText("l0062") + " " + (currentDataIdx + 1);
		}
		else
		{
			stageText.text = LeanLocalization.GetTranslationText("l0022") + " " + (currentLevelIdx + 1);
		}
	}

	public void UpdateHeart()
	{
		if (heartText)
		{
			heartText.text = ingameHeart.ToString();
		}
	}

	public void UpdateGoldText()
	{
		if (goldText)
		{
			goldText.text = PlayerData.instance.Gold.ToString();
		}
	}

	void UpdateCountText()
	{
		if (coinText)
		{
			coinText.text = getCoin + "/" + map.coinCount;
		}
		if (letterText)
		{
			letterText.text = getLetter + "/" + map.letterCount;
		}
	}

	void UpdateItemIcon()
	{
		if (itemIcon == null)
		{
			return;
		}
		int iconIdx = -1;
		if (lastItem == GID_ITEM_PUSH_SIDE)
		{
			iconIdx = 0;
		}
		else if (lastItem == GID_ITEM_PUSH_UP)
		{
			iconIdx = 1;
		}
		else if (lastItem == GID_ITEM_TELEPORT)
		{
			iconIdx = 2;
		}
		else if (lastItem == GID_ITEM_DASH)
		{
			iconIdx = 3;
		}

		itemIcon.enabled = iconIdx > -1;
		if (iconIdx > -1 && itemSprites != null && iconIdx < itemSprites.Length)
		{
			itemIcon.sprite = itemSprites[iconIdx];
		}
	}

	public void ShowTutorialMsg(int hash, string msg, string msg2, string objectKey)
	{
		HideTutorialObject();

		currentTutorialHash = hash;
		currentTutorialObject = objectKey;
		tutorialPanel.SetActive(true);
		tutorialText.text = msg;
		tutorialText2.text = msg2;
		ShowTutorialObject(objectKey, true);
	}

	/// <summary>
	/// Only the message that is showing is hidden, so leaving one sign after entering the next keeps
	/// the newer message.
	/// </summary>
	public void HideTutorialMsg(int hash, string objectKey)
	{
		if (currentTutorialHash != hash)
		{
			return;
		}
		HideTutorialObject();
		currentTutorialHash = 0;
		tutorialPanel.SetActive(false);
	}

	void HideTutorialObject()
	{
		ShowTutorialObject(currentTutorialObject, false);
		currentTutorialObject = string.Empty;
	}

	void ShowTutorialObject(string objectKey, bool isShow)
	{
		if (tutorialObjects == null || string.IsNullOrEmpty(objectKey))
		{
			return;
		}
		Transform picture = tutorialObjects.Find(objectKey);
		if (picture)
		{
			picture.gameObject.SetActive(isShow);
		}
	}

	public void PlayEffect(int idx, Vector3 pos)
	{
		if (effectPrefabs == null || idx < 0 || idx >= effectPrefabs.Length || effectPrefabs[idx] == null)
		{
			return;
		}
		// effectRoot stays at the origin, so the spawn position is the world position.
		GameObject effect = LeanPool.Spawn(effectPrefabs[idx], pos, Quaternion.identity, effectRoot);
		LeanPool.Despawn(effect, effectLifeTime);
	}

	//--------------------------------------------------------------------------
	// Dialogs and pause

	/// <summary>
	/// Shows a dialog; one that implements IDialog fills itself.
	/// </summary>
	public void OpenDialog(int idx)
	{
		dialogs[idx].SetActive(true);
		IDialog dialog = dialogs[idx].GetComponent<IDialog>();
		if (dialog != null)
		{
			dialog.Init();
		}
		lastCurrDialogIDx = idx;
	}

	public void CloseDialog(int idx)
	{
		IDialog dialog = dialogs[idx].GetComponent<IDialog>();
		if (dialog != null)
		{
			dialog.close();
		}
		else
		{
			dialogs[idx].SetActive(false);
		}
	}

	/// <summary>
	/// Pausing stops time and shows the pause dialog; only a running game pauses.
	/// </summary>
	public void OnPause(bool isPause)
	{
		if (isPause && !isGameStarted)
		{
			return;
		}
		isGamePause = isPause;
		Time.timeScale = isPause ? 0f : 1f;
		dialogs[1].SetActive(isPause);
	}

	/// <summary>
	/// The in-game shop (dialog 3); Back closes it.
	/// </summary>
	public void OpenShop()
	{
		SoundManager.Instance.PlaySFX("3");
		dialogs[3].SetActive(true);
	}

	public void CloseShop()
	{
		SoundManager.Instance.PlaySFX("4");
		dialogs[3].SetActive(false);
		UpdateGoldText();
	}

	public void GotoMainMenu()
	{
		Time.timeScale = 1f;
		isGameStarted = false;
		if (isMultiPlayGame)
		{
			MultiplayerController.Instance.LeaveGame();
		}
		Application.LoadLevel((int)SCENE_INDEX.MAIN);
		SceneLoader.instance.Show();
	}

	/// <summary>
	/// Plays the stage again from the scene's start. A retry is a new play: a normal stage spends a
	/// stamp, a hidden stage a hidden key. Too few stamps opens the shop instead.
	/// </summary>
	public void OnRetry()
	{
		if (isMultiPlayGame)
		{
			return;
		}

		if (currentDataIdx > -1)
		{
			if (PlayerData.instance.HiddenKey <= 0)
			{
				GotoMainMenu();
				return;
			}
			PlayerData.instance.HiddenKey--;
		}
		else if (PlayerData.ConsumePost(1) != 0)
		{
			SoundManager.Instance.PlaySFX("4");
			OpenShop();
			return;
		}
		PlayerData.SaveData();

		SoundManager.Instance.PlaySFX("11");
		Time.timeScale = 1f;
		Application.LoadLevel((int)SCENE_INDEX.INGAME);
	}

	/// <summary>
	/// Plays the next normal stage when it is open; otherwise goes home.
	/// </summary>
	public void OnNextStage()
	{
		if (currentDataIdx > -1 || currentLevelIdx + 1 >= maxStageData || currentLevelIdx + 1 > PlayerData.instance.openLevelCount)
		{
			GotoMainMenu();
			return;
		}
		currentLevelIdx++;
		OnRetry();
	}

	//--------------------------------------------------------------------------
	// Items

	/// <summary>
	/// Picks up the item tile the player touched; tiles that are no item are ignored. A picked
	/// tile is hidden until a retry shows it again.
	/// </summary>
	public void GetItem(GameObject go)
	{
		TileBase tile = go.GetComponent<TileBase>();
		if (tile == null || !go.activeSelf || !isGameStarted)
		{
			return;
		}

		switch (tile.gid)
		{
			case GID_ITEM_PUSH_SIDE:
			case GID_ITEM_PUSH_UP:
			case GID_ITEM_TELEPORT:
			case GID_ITEM_DASH:
				// A new item replaces the held one. Pressing a direction twice uses it.
				lastItem = tile.gid;
				lastItemGO = go;
				UpdateItemIcon();
				break;
			case GID_ITEM_SHIELD:
				SetShield();
				break;
			case GID_COIN:
				getCoin++;
				break;
			case GID_LETTER:
				getLetter++;
				// The post box opens once every letter of the stage is in.
				if (getLetter >= map.letterCount && !postBox.isUnlocking)
				{
					postBox.UnLock();
				}
				break;
			case GID_MOONSTONE:
				getMoonstone++;
				getMoonstoneIDs.Add(tile.oid);
				break;
			default:
				return;
		}

		SoundManager.Instance.PlaySFX("12");
		UpdateCountText();
		AddRestoreTile(go);
		go.SetActive(false);
	}

	/// <summary>
	/// Hands the held item to CharControl and clears it. Returns the item's gid: 70 side push,
	/// 71 up push, 76 teleport (back to lastItemGO), 77 dash; -1 when none is held.
	/// </summary>
	public int UseItem()
	{
		int item = lastItem;
		lastItem = -1;
		UpdateItemIcon();
		if (item > -1)
		{
			PlayEffect(1, player.transform.position);
		}
		return item;
	}

	void SetShield()
	{
		charControl.hasShield = true;
		charControl.effectAnim[2].SetTrigger("action");
		// The button comes back when the shield is used up (CharControl).
		itemBuyBtnShiled.interactable = false;
	}

	/// <summary>
	/// The shield button: a shield for ITEM_SHIELD_COST gold; short of gold opens the shop.
	/// </summary>
	public void OnClickShield()
	{
		if (!isGameStarted || charControl.hasShield)
		{
			return;
		}
		if (PlayerData.instance.Gold >= ITEM_SHIELD_COST)
		{
			PlayerData.instance.Gold -= ITEM_SHIELD_COST;
			PlayerData.SaveData();
			SoundManager.Instance.PlaySFX("5");
			SetShield();
			UpdateGoldText();
		}
		else
		{
			SoundManager.Instance.PlaySFX("4");
			OpenShop();
		}
	}

	//--------------------------------------------------------------------------
	// Death and retry

	/// <summary>
	/// Keeps a broken or picked tile to show again on a retry.
	/// </summary>
	public void AddRestoreTile(GameObject go)
	{
		if (!restoreTiles.Contains(go))
		{
			restoreTiles.Add(go);
		}
	}

	public void OnDead(DEAD_TYPE deadType)
	{
		if (!isGameStarted || isDeadProgress || charControl.isDead)
		{
			return;
		}
		isDeadProgress = true;

		charControl.OnDead();
		StartCoroutine(DeadProcess(deadType));
	}

	/// <summary>
	/// After the death hop a heart is spent. With none left the revive is offered: a heart for gold
	/// when there is enough, else a free heart for an ad, which the player may skip. With a heart
	/// the stage is restored and the player starts again; without one the game is over.
	/// </summary>
	IEnumerator DeadProcess(DEAD_TYPE deadType)
	{
		yield return new WaitForSeconds(1f);

		if (isMultiPlayGame)
		{
			Restore();
			isDeadProgress = false;
			yield break;
		}

		ingameHeart--;
		UpdateHeart();

		if (ingameHeart <= 0)
		{
			bonusHeart.isFreeHeart = false;
			if (!bonusHeart.ShowCoinToHeart())
			{
				bonusHeart.ShowAdToHeart();
			}
			while (bonusHeart.isProgress)
			{
				yield return null;
			}

			// The ad offer was taken: the ad plays, and a finished ad grants the heart
			// (BuyFreeHeart).
			if (bonusHeart.isFreeHeart)
			{
				bonusHeart.isFreeHeart = false;
				GiftAdManager.instance.ShowADGameOver();
				while (GiftAdManager.instance.isProgress)
				{
					yield return null;
				}
			}
		}

		isDeadProgress = false;
		if (ingameHeart > 0)
		{
			Restore();
		}
		else
		{
			GameOver();
		}
	}

	/// <summary>
	/// Every tile back to its saved state, broken and picked tiles shown again, the counts and the
	/// held item cleared, and the player at the start. The run's time starts again.
	/// </summary>
	void Restore()
	{
		foreach (ISaveRestore item in restoreObject)
		{
			item.RestoreStatus();
		}
		foreach (GameObject go in restoreTiles)
		{
			if (go == null)
			{
				continue;
			}
			go.SetActive(true);
			TileBase tile = go.GetComponent<TileBase>();
			tile.EnableColl = true;
			Animator anim = go.GetComponentInChildren<Animator>();
			if (anim)
			{
				anim.SetTrigger("reset");
			}
		}
		restoreTiles.Clear();

		getCoin = 0;
		getLetter = 0;
		getMoonstone = 0;
		getMoonstoneIDs.Clear();
		lastItem = -1;
		lastItemGO = null;
		UpdateItemIcon();
		UpdateCountText();

		if (map.letterCount > 0 && !isMultiPlayGame)
		{
			postBox.isUnlocking = false;
			postBox.isUnlock = false;
			postBox.ResetAnim();
		}

		player.transform.position = startPoint;
		playerRigid.position = startPoint;
		playerRigid.velocity = Vector2.zero;
		charControl.enabled = true;
		charControl.Reset();
		charControl.Direction = map.spawnDirection;
		itemBuyBtnShiled.interactable = true;

		playTime = 0f;
	}

	void GameOver()
	{
		isGameStarted = false;
		SoundManager.Instance.StopBGM();
		OpenDialog(0);
	}

	public void BuyFreeHeart()
	{
		ingameHeart++;
		UpdateHeart();
	}

	/// <summary>
	/// After a finished ad: GiftAdManager leaves time stopped, so it runs again here (unless the
	/// game is paused), and the in-game ad offer is put away.
	/// </summary>
	public void AdHeartComplete()
	{
		Time.timeScale = isGamePause ? 0f : 1f;
		if (GiftAdManager.instance)
		{
			GiftAdManager.instance.CloseAD();
		}
		SoundManager.Instance.PlaySFX("5");
	}

	//--------------------------------------------------------------------------
	// The clear

	/// <summary>
	/// The unlocked post box was reached (PostBox.onTriggerEnter).
	/// </summary>
	void OnClear()
	{
		if (!isGameStarted || isClear)
		{
			return;
		}
		isClear = true;
		isGameStarted = false;

		// The player keeps bouncing in place without steering.
		charControl.enabled = false;
		playerRigid.velocity = new Vector2(0f, playerRigid.velocity.y);
		SoundManager.Instance.PlaySFX("13");

		if (isMultiPlayGame)
		{
			mpplayer.SelfFinish(playTime);
			return;
		}

		SaveClearData();
		UpdateGoldText();
		StartCoroutine(ShowResult());
	}

	IEnumerator ShowResult()
	{
		// Leaves the post box's clear animation a moment before the dialog covers it.
		yield return new WaitForSeconds(1f);

		// The mission stars of a normal stage; UIMission reads the stage table.
		if (currentDataIdx < 0 && GetStageData(currentLevelIdx) != null)
		{
			for (int i = 0; i < gameResult.mission.Length && i < 3; i++)
			{
				gameResult.mission[i].SetMissionInfo(currentLevelIdx, i);
			}
		}
		OpenDialog(2);
	}

	/// <summary>
	/// The target of a collect mission: its value, or every one of the stage when the value is 0.
	/// </summary>
	static float CollectTarget(float value, int total)
	{
		return value > 0f ? value : total;
	}

	/// <summary>
	/// Judges one mission on this run and gives what it measured.
	/// </summary>
	bool JudgeMission(MissionData mission, out object measured)
	{
		switch (mission.type)
		{
			case MISSION_TYPE.TIME:
				measured = playTime;
				return playTime <= mission.value;
			case MISSION_TYPE.COIN:
				measured = getCoin;
				return getCoin >= CollectTarget(mission.value, map.coinCount);
			case MISSION_TYPE.LETTER:
				measured = getLetter;
				return getLetter >= CollectTarget(mission.value, map.letterCount);
			case MISSION_TYPE.MOONSTONE:
				measured = getMoonstone;
				return getMoonstone >= CollectTarget(mission.value, map.moonstoneCount);
			default:
				measured = true;
				return true;
		}
	}

	/// <summary>
	/// Stores the clear: the stage's LevelStatus (best and last time, the missions, which of them
	/// this run cleared), the next stage opened on a first clear, the rewards (coins picked become
	/// gold, a moonstone pays once for good, each mission pays the first time it is cleared), the
	/// hidden key of the hidden-key stage, the achievements, and the save.
	/// </summary>
	void SaveClearData()
	{
		bool isHidden = currentDataIdx > -1;
		StageData stage = isHidden ? GetHiddenStageData(currentDataIdx + 1) : GetStageData(currentLevelIdx);
		LevelStatus status = isHidden ? PlayerData.instance.GetHiddenLevelStatus(currentDataIdx) : PlayerData.instance.GetLevelStatus(currentLevelIdx);

		lastRewardGold = getCoin;
		lastRewardStone = 0;
		lastRewardPost = 0;

		bool isFirstClear = status == null;
		if (isFirstClear)
		{
			status = new LevelStatus();
			status.chapteridx = isHidden ? currentDataIdx + 1 : -1;
			status.levelidx = isHidden ? -1 : currentLevelIdx;
			status.clearTime = playTime;
			status.isUnLock = true;
			status.mission = new MissionStatus[] { new MissionStatus(), new MissionStatus(), new MissionStatus() };

			if (isHidden)
			{
				PlayerData.instance.levelStatus.Add(status);
			}
			else
			{
				// Normal stages stay first and in stage order, as UIMission reads them by index.
				PlayerData.instance.levelStatus.Insert(Mathf.Min(PlayerData.instance.openLevelCount, PlayerData.instance.levelStatus.Count), status);
			}
		}

		status.lastTime = playTime;
		if (status.clearTime <= 0f || playTime < status.clearTime)
		{
			status.clearTime = playTime;
		}
		status.charUID = PlayerData.instance.currentCharUID;
		status.needUpdate = true;
		if (status.lastMissionClear == null || status.lastMissionClear.Length < 3)
		{
			status.lastMissionClear = new bool[3];
		}

		bool wasPerfect = !isFirstClear && status.mission[0].isClear && status.mission[1].isClear && status.mission[2].isClear;
		for (int i = 0; i < 3; i++)
		{
			MissionData missionData = stage != null ? stage.missions[i] : new MissionData();
			object measured;
			bool isMissionClear = JudgeMission(missionData, out measured);

			status.lastMissionClear[i] = isMissionClear;
			status.mission[i].missionType = missionData.type;
			status.mission[i].value = measured;
			if (isMissionClear && !status.mission[i].isClear)
			{
				status.mission[i].isClear = true;
				lastRewardGold += missionData.gold;
				lastRewardStone += missionData.stone;
				lastRewardPost += missionData.stamp;
			}
		}

		int stageID = isHidden ? currentDataIdx : currentLevelIdx;
		foreach (int oid in getMoonstoneIDs)
		{
			if (!PlayerData.instance.CheckEarnOneTimeMoonStone(stageID, oid, isHidden))
			{
				PlayerData.instance.AddOneTimeMoonStone(stageID, oid, isHidden);
				lastRewardStone++;
			}
		}

		PlayerData.instance.Gold += lastRewardGold;
		PlayerData.instance.Moonstone += lastRewardStone;
		if (lastRewardPost > 0)
		{
			PlayerData.BuyPost(lastRewardPost);
		}

		if (!isHidden)
		{
			PlayerData.instance.lastPlayedLevel = currentLevelIdx;
			if (isFirstClear)
			{
				int prevStar = CountStars();
				PlayerData.instance.openLevelCount = PlayerData.instance.levelStatusCount;
				// The world map animates the newly opened stage.
				lastUnlockLevelID = PlayerData.instance.openLevelCount;
				PlayerData.localuser.openLevel = Mathf.Min(PlayerData.instance.openLevelCount, maxStageData - 1);
				needNewCharPopup = PlayerData.CharactorUnlockCheck();
				CheckNewHiddenStage(prevStar);

				PlayerData.setAchivementLog(ACHIVEMENT_TYPE.STAGE_CLEAR, PlayerData.instance.openLevelCount + 1);
				PlayerData.CheckAchivement(ACHIVEMENT_TYPE.STAGE_CLEAR);
			}

			// The hidden key waits at the clear of the stage the finder points to.
			if (currentLevelIdx == PlayerData.instance.CurrentHiddenKeyLevel)
			{
				PlayerData.instance.HiddenKey++;
				PlayerData.instance.CurrentHiddenKeyLevel = -1;
			}
		}

		if (!wasPerfect && status.mission[0].isClear && status.mission[1].isClear && status.mission[2].isClear)
		{
			PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.STAGE_PERFECT_CLEAR, 1);
			PlayerData.CheckAchivement(ACHIVEMENT_TYPE.STAGE_PERFECT_CLEAR);
		}

		PlayerData.SaveData();
	}

	/// <summary>
	/// Stars of the normal stages, one per cleared mission.
	/// </summary>
	static int CountStars()
	{
		int star = 0;
		PlayerData.instance.levelStatus.ForEach(ls =>
		{
			if (ls.levelidx > -1 && ls.mission != null)
			{
				foreach (MissionStatus ms in ls.mission)
				{
					star += ms.isClear ? 1 : 0;
				}
			}
		});
		return star;
	}

	/// <summary>
	/// Asks the world map to show the hidden stages when this clear's stars passed a hidden
	/// chapter's requirement.
	/// </summary>
	void CheckNewHiddenStage(int prevStar)
	{
		hidden_table hiddenTable = Resources.Load<hidden_table>(HIDDEN_TABLE_PATH);
		if (hiddenTable == null)
		{
			return;
		}
		CalcRequireStarHiddenStage(hiddenTable);

		int star = CountStars();
		foreach (hidden_tableData data in hiddenTable.dataArray)
		{
			if (prevStar < data.Unlock_value && data.Unlock_value <= star)
			{
				needNewHiddenStagePopup = true;
			}
		}
	}

	//--------------------------------------------------------------------------
	// Multiplay

	/// <summary>
	/// The first finish of the race (mpplayer.OnCountDown) gives the others MP_FINISH_COUNTDOWN
	/// seconds.
	/// </summary>
	void OnMPCountDown()
	{
		if (mpCountDown == null && !isMPFinished)
		{
			mpCountDown = StartCoroutine(MPCountDown());
		}
	}

	IEnumerator MPCountDown()
	{
		countDownText.gameObject.SetActive(true);
		for (int count = MP_FINISH_COUNTDOWN; count > 0; count--)
		{
			countDownText.text = count.ToString();
			yield return new WaitForSeconds(1f);
		}
		countDownText.gameObject.SetActive(false);
		EndMultiplayGame();
	}

	/// <summary>
	/// A finish time came in (mpplayer.OnUpdateFinishTime): the open result follows it, and the race
	/// ends when everyone is in.
	/// </summary>
	void OnMPUpdateFinishTime()
	{
		if (isMPFinished)
		{
			gameMPResult.UpdateFinishTime();
		}
		else if (mpplayer.isAllClear())
		{
			EndMultiplayGame();
		}
	}

	void EndMultiplayGame()
	{
		if (isMPFinished)
		{
			return;
		}
		isMPFinished = true;
		isGameStarted = false;
		if (mpCountDown != null)
		{
			StopCoroutine(mpCountDown);
		}
		countDownText.gameObject.SetActive(false);
		OpenDialog(4);
	}
}
