using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Lean;

/// <summary>
/// Scene 1's controller, the start of the program's data: it loads the save, builds the shop and
/// character items and the achievements from their tables, applies the saved language, starts
/// Google Play Games and the Facebook SDK, then opens the main menu.
/// </summary>
public class UIIntro : MonoBehaviour
{
	public static UIIntro instance;

	/// <summary>
	/// Number of slots of PlayerData.achivementDataLog, one per ACHIVEMENT_TYPE value.
	/// </summary>
	public const int ACHIVEMENT_LOG_SIZE = 23;

	public GameObject FBLoginRewardIcon;
	public GameObject GOCamera;
	public GameObject GOCanvas;
	public GameObject GOIntro;

	/// <summary>
	/// Achievement icons, matched to the rows by the sprite's name, which is the row's Id.
	/// </summary>
	public Sprite[] achivementIcons;

	/// <summary>
	/// Longest wait in seconds for the Facebook SDK before the main menu opens anyway.
	/// </summary>
	public float facebookInitTimeout = 5f;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	IEnumerator Start()
	{
		PlayerData.LoadData();

		ApplyLanguage();
		InitItemDataBase();
		InitAchivement();
		InitGooglePlay();
		AdManager.Instance.Init();

		bool isFacebookReady = false;
		FacebookManager.Init(() =>
		{
			isFacebookReady = true;
			FacebookManager.RefreshFBLoginRewardIconActive();

			// A session kept by the SDK brings back the player's profile and friends.
			if (FB.IsLoggedIn)
			{
				FacebookManager.GetBaseInfo();
			}
		});

		float waitTime = 0f;
		while (!isFacebookReady && waitTime < facebookInitTimeout)
		{
			waitTime += Time.unscaledDeltaTime;
			yield return 0;
		}

		// The main menu hides the loader once it is ready.
		SceneLoader.instance.Show();
		yield return 0;

		Application.LoadLevel((int)SCENE_INDEX.MAIN);
	}

	/// <summary>
	/// Shows the texts in the saved language. A saved language the phrases do not have falls back
	/// to English, or the first language, so that the settings dialog always finds it in its list.
	/// </summary>
	void ApplyLanguage()
	{
		LeanLocalization localization = LeanLocalization.Instance;
		if (localization == null || localization.Languages.Count == 0)
			return;

		if (!localization.Languages.Contains(PlayerData.LANGUAGE))
		{
			PlayerData.LANGUAGE = localization.Languages.Contains("English") ? "English" : localization.Languages[0];
		}
		localization.SetLanguage(PlayerData.LANGUAGE);
	}

	/// <summary>
	/// Item.ItemDataBase: one item per shop row, then one character per character row in Order,
	/// and the pack sizes per currency that the reward effect scales by.
	/// </summary>
	void InitItemDataBase()
	{
		Item.ItemDataBase.Clear();

		shop_table shopTable = Resources.Load<shop_table>("table shop");
		shop_tableData[] shopRows = shopTable != null ? shopTable.dataArray : new shop_tableData[0];
		foreach (shop_tableData row in shopRows)
		{
			Item.ItemDataBase.Add(MakeShopItem(row));
		}

		character_table characterTable = Resources.Load<character_table>("table character");
		character_tableData[] characterRows = characterTable != null ? characterTable.dataArray : new character_tableData[0];
		foreach (character_tableData row in characterRows.OrderBy(r => r.Order))
		{
			Item.ItemDataBase.Add(MakeCharacterItem(row));
		}

		// Up to five normal packs per currency, smallest first: ShopItemAmountByType[type, i] is
		// the amount of the i-th pack, and GetShopItemIndex finds the first pack at least as big
		// as a gain.
		PlayerData.ShopItemAmountByType = new int[3, 5];
		for (int type = 0; type < 3; type++)
		{
			List<int> amounts = shopRows
				.Where(r => (int)r.Item_type == type && r.Reward_type == REWARD_TYPE.NORMAL)
				.Select(r => r.Reward)
				.OrderBy(a => a)
				.Take(5)
				.ToList();
			for (int i = 0; i < amounts.Count; i++)
			{
				PlayerData.ShopItemAmountByType[type, i] = amounts[i];
			}
		}
	}

	Item MakeShopItem(shop_tableData row)
	{
		Item item = new Item();
		item.id = row.Id;
		item.uid = row.Uid;
		item.name = row.Id;
		item.qty = row.Reward;
		item.priceBonus = row.Bonus;

		if (row.Item_type == ITEM_TYPE.GOLD)
		{
			item.type = ItemType.GOLD;
		}
		else if (row.Item_type == ITEM_TYPE.STONE)
		{
			item.type = ItemType.MOONSTONE;
		}
		else if (row.Reward_type == REWARD_TYPE.NORMAL)
		{
			item.type = ItemType.POST;
		}
		else
		{
			// A premium stamp pass is sold in days and counted in seconds.
			item.type = ItemType.PREMIUMPOST;
			item.qty = row.Reward * 86400;
		}

		SetPrice(item, row.Cost_type, row.Cost);
		return item;
	}

	CharacterItem MakeCharacterItem(character_tableData row)
	{
		CharacterItem item = new CharacterItem();
		item.id = row.Id;
		item.uid = row.Uid;
		item.name = row.Id;
		item.type = ItemType.CHARACTER;
		item.qty = 1;
		item.order = row.Order;
		item.prefab = row.Prefab;
		item.isStartChar = row.Uid == GameManager.DEFAULT_CHARACTER;
		item.unlockType = row.Unlock_type;
		item.unlockValue = row.Unlock_value;
		item.health = row.Health;
		item.itemSaleIdx = row.Sale_item;
		item.itemImage = string.IsNullOrEmpty(row.Image) ? null : Resources.Load<Sprite>(row.Image);

		SetPrice(item, row.Cost_type, row.Cost);
		return item;
	}

	static void SetPrice(Item item, COST_TYPE costType, float cost)
	{
		switch (costType)
		{
			case COST_TYPE.CASH:
				item.priceCash = cost;
				item.priceCashText = cost.ToString("#,##0.##");
				break;
			case COST_TYPE.GOLD:
				item.priceGold = cost;
				break;
			case COST_TYPE.STONE:
				item.priceMoonstone = cost;
				break;
			case COST_TYPE.STAMP:
				item.pricePost = cost;
				break;
		}
	}

	/// <summary>
	/// PlayerData.achivementStatus in the table's order, one per row: the saved state of a row is
	/// kept (matched by Id), a new row starts locked, and each gets its row and icon, which the
	/// save does not hold. The log gets a slot for every achievement type.
	/// </summary>
	void InitAchivement()
	{
		achivement_table achivementTable = Resources.Load<achivement_table>("table achivement");
		achivement_tableData[] rows = achivementTable != null ? achivementTable.dataArray : new achivement_tableData[0];
		GameManager.achivementData = rows;

		List<AchivementStatus> statusList = new List<AchivementStatus>();
		foreach (achivement_tableData row in rows)
		{
			AchivementStatus status = PlayerData.instance.achivementStatus.Find(s => s.Id == row.Id);
			if (status == null)
			{
				status = new AchivementStatus();
				status.Id = row.Id;
			}
			status.raw_data = row;
			status.icon = FindAchivementIcon(row.Id);
			statusList.Add(status);
		}
		PlayerData.instance.achivementStatus = statusList;
		PlayerData.instance.achivementStatusCount = statusList.Count;

		while (PlayerData.instance.achivementDataLog.Count < ACHIVEMENT_LOG_SIZE)
		{
			PlayerData.instance.achivementDataLog.Add(0);
		}
	}

	Sprite FindAchivementIcon(string id)
	{
		if (achivementIcons != null)
		{
			foreach (Sprite icon in achivementIcons)
			{
				if (icon != null && icon.name == id)
					return icon;
			}
		}
		// Missing art is a placeholder named after the row.
		return Resources.Load<Sprite>(id);
	}

	/// <summary>
	/// Makes Google Play Games the social platform, shows incoming race invitations, and signs in
	/// quietly when the player has signed in before.
	/// </summary>
	void InitGooglePlay()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.WithInvitationDelegate(UIAchivementPopup.invitationDelegate)
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		if (PlayerData.isGPGSAutoLogin)
		{
			MultiplayerController.Instance.TrySilentSignIn();
		}
	}
}
