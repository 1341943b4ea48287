/*
 * Holds one player's save state as a single static instance and persists it with BinaryFormatter
 * to a "savedata" file under the persistent data path, while device-wide flags and dates live in
 * PlayerPrefs. Counters are held at runtime in NonSerialized anti-cheat Obscured wrappers, each
 * paired with a plain private field, and only the plain field is written. SaveData copies wrappers
 * into plain fields before serializing, and LoadData copies them back in its finally block, so a
 * new counter needs both copies. LoadData must run before the instance is used: it builds a fresh
 * default save on any read failure, renumbers old map data, and then raises kEVENT_LOADPLAYERDATA.
 * Stamps regenerate in whole intervals counted from LastPostUseTime through UpdatePostTime, which
 * ConsumePost calls before spending.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.Serialization.Formatters.Binary;

using System.Collections.Generic;
using WEvent;
using WJsonData;
using WJson;
using LitJson;
using Facebook.Unity;
using BiasedUtility;

/// <summary>
/// BinaryFormatter fills fields on load without running the constructor or field initializers, so a
/// field missing from an older save comes back null or zero; LoadData's finally block repairs the
/// lists that can be null.
/// </summary>
[Serializable]
public class PlayerData
{
	/// <summary>
	/// Raised on globalEventSystem at the end of every LoadData call, both when the file was read
	/// and when a fresh save was built.
	/// </summary>
	public const string kEVENT_LOADPLAYERDATA = "kEVENT_LOADPLAYERDATA";
	/// <summary>
	/// Set true only when LoadData builds a fresh save after failing to read the file.
	/// </summary>
	public bool isFirstData = false;

	public string playerID;

	/// <summary>
	/// Disk copy of Moonstone. It holds the live value only between SaveData's copy and LoadData's
	/// restore, so code should read the property. The same applies to the other plain fields paired
	/// with wrappers below.
	/// </summary>
	private int moonstone;

	[NonSerialized]
	private ObscuredInt _moonstone;
	public int Moonstone{
		get{ return _moonstone;}
		set{ _moonstone = value;}
	}

	private int gold;

	[NonSerialized]
	private ObscuredInt _gold;
	public int Gold{
		get{ return _gold;}
		set{ _gold = value;}
	}

	private int post;

	[NonSerialized]
	private ObscuredInt _post;
	public int Post{
		get{ return _post;}
		set{ _post = value;}
	}

	private int hiddenKey;

	[NonSerialized]
	private ObscuredInt _hiddenKey;
	public int HiddenKey{
		get{ return _hiddenKey;}
		set{ _hiddenKey = value;}
	}
	/// <summary>
	/// The initializer applies only to new PlayerData(); a loaded save keeps its stored value, and
	/// LoadData's fallback sets 3 explicitly.
	/// </summary>
	private int hiddenKeyShowCount = 3;
	[NonSerialized]
	private ObscuredInt _hiddenKeyShowCount;
	public int HiddenKeyShowCount{
		get{ return _hiddenKeyShowCount;}
		set{ _hiddenKeyShowCount = value;}
	}

	private int currentHiddenKeyLevel = -1;
	[NonSerialized]
	private ObscuredInt _currentHiddenKeyLevel;
	public int CurrentHiddenKeyLevel{
		get{ return _currentHiddenKeyLevel;}
		set{ _currentHiddenKeyLevel = value;}
	}
	/// <summary>
	/// Holds normal levels (levelidx 0 and up) and also hidden-chapter entries with levelidx -1,
	/// which GetHiddenLevelStatus finds here.
	/// </summary>
	public List<LevelStatus> levelStatus = new List<LevelStatus>();
	public List<LevelStatus> hiddenlevelStatus = new List<LevelStatus>();
	public int lastPlayedLevel = 0;
	/// <summary>
	/// Recomputed from levelStatusCount on every load, and compared with stage unlock values in
	/// CharactorUnlockCheck.
	/// </summary>
	public int openLevelCount = 0;

	private long premiumPostEndTime;

	[NonSerialized]
	private ObscuredLong _premiumPostEndTime;
	/// <summary>
	/// Tick count from UnbiasedTime. While now is at or before it, ConsumePost takes no stamps;
	/// LoadData resets a past value to 0.
	/// </summary>
	public long PremiumPostEndTime{
		get{ return _premiumPostEndTime;}
		set{ _premiumPostEndTime = value;}
	}

	private bool isFacebookLogin;

	[NonSerialized]
	private ObscuredBool _isFacebookLogin;
	public bool IsFacebookLogin{
		get{ return _isFacebookLogin; }
		set{ _isFacebookLogin = value; }
	}

	private bool isSharedAtRank;

	[NonSerialized]
	private ObscuredBool _isSharedAtRank;
	public bool IsSharedAtRank{
		get{ return _isSharedAtRank; }
		set{ _isSharedAtRank = value; }
	}

	private bool isSharedAtBeatFriend;

	[NonSerialized]
	private ObscuredBool _isSharedAtBeatFriend;
	public bool IsSharedAtBeatFriend{
		get{ return _isSharedAtBeatFriend; }
		set{ _isSharedAtBeatFriend = value; }
	}

	public List<AchivementStatus> achivementStatus = new List<AchivementStatus>();
	/// <summary>
	/// CheckAchivement loops this many entries of achivementStatus rather than the list's Count, so
	/// the two must agree.
	/// </summary>
	public int achivementStatusCount = 0;
	/// <summary>
	/// Indexed by (int)ACHIVEMENT_TYPE; a slot must already exist for every type used, since the
	/// List indexer throws on an index past the end.
	/// </summary>
	public List<int> achivementDataLog = new List<int> ();

	/// <summary>
	/// Runtime character lists; SaveData copies them into the private int lists below, and LoadData
	/// rebuilds them from those lists.
	/// </summary>
	[NonSerialized]
	public List<ObscuredInt> HaveCharactor = new List<ObscuredInt>();
	[NonSerialized]
	public List<ObscuredInt> UnlockCharactor = new List<ObscuredInt>();
	/// <summary>
	/// LoadData replaces any negative value with GameManager.DEFAULT_CHARACTER.
	/// </summary>
	public int currentCharUID = -1;

	private List<int> haveCharactor = new List<int>();
	private List<int> unlockCharactor = new List<int>();

	public List<OneTimeMoonStone> oneTimeMoonstones = new List<OneTimeMoonStone>();

	public bool isEffectSoundON = true;
	public bool isMusicSoundON = true;

	private long lastPostUseTime;

	[NonSerialized]
	private ObscuredLong _lastPostUseTime;
	/// <summary>
	/// Regeneration reference point in ticks. UpdatePostTime advances it by whole charge intervals,
	/// and ConsumePost resets it to now when a spend leaves stamps one below the maximum.
	/// </summary>
	public long LastPostUseTime{
		get{ return _lastPostUseTime;}
		set{ _lastPostUseTime = value;}
	}

	/// <summary>
	/// Compared with GameManager.DATAVER by UpgradeMapData; fresh saves start at DATAVER, so they
	/// are never renumbered.
	/// </summary>
	public int AppDataVer;

	public List<JWArgument> jwargument;

	/// <summary>
	/// Set by LoadData once the save file has been opened.
	/// </summary>
	public static bool isLoaded = false;

	/// <summary>
	/// LoadData replaces this object with the deserialized one, so references to the old instance
	/// held across a load go stale.
	/// </summary>
	public static PlayerData instance = new PlayerData ();

	/// <summary>
	/// A missing key is written as 1 and read as true, so this flag and the two after it default to
	/// on. Flags read with GetInt(key, 0) default to off without writing anything.
	/// </summary>
	public static bool isSummaryTutorial{
		get
		{
			if(PlayerPrefs.HasKey("SUMMARYTUTORIAL"))
			{
				return PlayerPrefs.GetInt("SUMMARYTUTORIAL") == 1;
			}
			else
			{
				PlayerPrefs.SetInt("SUMMARYTUTORIAL",1);
				return true;
			}
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("SUMMARYTUTORIAL", v);
		}
	}

	public static bool isAllowPush{
		get
		{
			if(PlayerPrefs.HasKey("ALLOWPUSH"))
			{
				return PlayerPrefs.GetInt("ALLOWPUSH") == 1;
			}
			else
			{
				PlayerPrefs.SetInt("ALLOWPUSH",1);
				return true;
			}
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("ALLOWPUSH", v);
		}
	}

	public static bool isGPGSAutoLogin{
		get
		{
			if(PlayerPrefs.HasKey("GPGSAUTOLOGIN"))
			{
				return PlayerPrefs.GetInt("GPGSAUTOLOGIN") == 1;
			}
			else
			{
				PlayerPrefs.SetInt("GPGSAUTOLOGIN",1);
				return true;
			}
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("GPGSAUTOLOGIN", v);
		}
	}

	/// <summary>
	/// Stored as a DateTime.ToBinary string; with no record, the getter returns 20 minutes before
	/// the current UnbiasedTime.
	/// </summary>
	public static DateTime lastAdViewTime{
		get{
			if(PlayerPrefs.HasKey("LASTADVIEW")){
				return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LASTADVIEW")));
			}
			else{
				return UnbiasedTime.Instance.Now().AddMinutes(-20);
			}
		}
		set{
			PlayerPrefs.SetString("LASTADVIEW", value.ToBinary().ToString());
		}
	}

	private long checkDailyChanceTime;

	[NonSerialized]
	private ObscuredLong _checkDailyChanceTime;
	/// <summary>
	/// The getter is true when today's date is later than the stored date. A raw 0 reads as
	/// DateTime.MinValue, so a fresh save reads true. Setting true stamps today, making the getter
	/// false until the date changes; setting false does nothing.
	/// </summary>
	public bool CheckDailyChanceTime{
		get{ return DateTime.Today > DateTime.FromBinary(_checkDailyChanceTime); }
		set{
			if(value)
				_checkDailyChanceTime = DateTime.Today.ToBinary();
		}
	}

	/// <summary>
	/// Raw ToBinary value, used by SaveData and LoadData to move the field without the date
	/// comparison.
	/// </summary>
	public long CheckDailyChanceTimeAsRaw{
		get{return _checkDailyChanceTime;}
		set{_checkDailyChanceTime = value;}
	}

	public static bool isEveryPlay{
		get
		{
			return PlayerPrefs.GetInt("EVERYPLAY",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("EVERYPLAY", v);
		}
	}

	public static bool isViewYouTube{
		get
		{
			return PlayerPrefs.GetInt("VIEWYOUTUBE",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("VIEWYOUTUBE", v);
		}
	}

	public static bool isViewRating{
		get
		{
			return PlayerPrefs.GetInt("VIEWRATING",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("VIEWRATING", v);
		}
	}

	public static bool isNewAchivement{
		get
		{
			return PlayerPrefs.GetInt("NEWACHIVEMENT",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("NEWACHIVEMENT", v);
		}
	}

	public static bool userAgreement{
		get{
			return PlayerPrefs.GetInt("USERAGREEMENT",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("USERAGREEMENT", v);
		}
	}
	public static bool isNewCharacter{
		get{
			return PlayerPrefs.GetInt("NEWCHARACTER",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("NEWCHARACTER", v);
		}
	}
	public static bool IsUsePreOrderCoupon{
		get{
			return PlayerPrefs.GetInt("ISUSEPREORDERCOUPON",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("ISUSEPREORDERCOUPON", v);
		}
	}
	/// <summary>
	/// Static alias for lastOpenHiddenStage on whatever object is currently the instance.
	/// </summary>
	public static int lastOpenChapter{get{return instance.lastOpenHiddenStage;} set{instance.lastOpenHiddenStage = value;}}
	public int lastOpenHiddenStage = -1;
	public static bool isNewChapter{
		get{
			return PlayerPrefs.GetInt("NEWHIDDEN",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("NEWHIDDEN", v);
		}
	}
	public static bool isNewGift{
		get{
			return PlayerPrefs.GetInt("NEWGIFT",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("NEWGIFT", v);
		}
	}
	public static bool isNewEvent{
		get{
			return PlayerPrefs.GetInt("NEWEVENT",0) == 1;
		}
		set{
			int v = value == true ? 1: 0;
			PlayerPrefs.SetInt("NEWEVENT", v);
		}
	}

	/// <summary>
	/// With no stored value, a fixed early date from the code is returned, so any check against a
	/// recent date sees it as long past.
	/// </summary>
	public static DateTime lastRequestDate{
		get{
			if(PlayerPrefs.HasKey("LASTREQUEST")){
				return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LASTREQUEST")));
			}
			else{
				return new DateTime(2000,1,1);
			}
		}
		set{
			PlayerPrefs.SetString("LASTREQUEST", value.ToBinary().ToString());
		}
	}

	public static DateTime lastStartInviteDate{
		get{
			if(PlayerPrefs.HasKey("LASTSTARTINVITE")){
				return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LASTSTARTINVITE")));
			}
			else{
				return new DateTime(2000,1,1);
			}
		}
		set{
			PlayerPrefs.SetString("LASTSTARTINVITE", value.ToBinary().ToString());
		}
	}

	public static WEventSystem<String> globalEventSystem = new WEventSystem<String>();

	/// <summary>
	/// Static members are not written by BinaryFormatter; of the leaderboard data, only
	/// FBlocalLeaderboard goes into the save.
	/// </summary>
	public static Dictionary<string ,LeaderBoard> leaderBoardDict = new Dictionary<string, LeaderBoard>();
	/// <summary>
	/// OptionalField lets saves without this field still deserialize; in that case the field is
	/// null after loading, because initializers do not run.
	/// </summary>
	[OptionalField(VersionAdded = 2)]
	public List<LeaderBoard> FBlocalLeaderboard = new List<LeaderBoard>();

	public static List<UserProfile> friends = new List<UserProfile>();
	public static List<UserProfile> noappfriends = new List<UserProfile>();

	public static List<FBRequest> currentRequests = new List<FBRequest>();
	
	public static UserProfile localuser = new UserProfile();

	public static PPrefsDataWorldmapCharBounus DataWorldmapCharBounus = new PPrefsDataWorldmapCharBounus();
	/// <summary>
	/// Rows are indexed by (int)ITEM_TYPE, so types used must be below 3, with five tiers each.
	/// GetShopItemIndex reads it. All entries start at zero.
	/// </summary>
	public static int[,] ShopItemAmountByType = new int[3,5];
	/// <summary>
	/// Counts entries in the static instance's levelStatus with levelidx above -1, which leaves
	/// hidden entries out; for levelidx values {0, 1, 2, -1} it returns 3.
	/// </summary>
	public int levelStatusCount{
		get{
			int rtValue = 0;

			instance.levelStatus.ForEach((ls) =>{if(ls.levelidx > -1) rtValue++;});
			return rtValue;
		}
	}

	public string FBUID = string.Empty;	//For 이어하기. 계정
	/// <summary>
	/// SaveData copies the logged-in Facebook user id here before each save; otherwise the previous
	/// value is kept.
	/// </summary>
	public string lastFBUID = string.Empty;


	/// <summary>
	/// The static instance initializer runs this on first use of the class, so the environment
	/// variable is set before SaveData or LoadData create a BinaryFormatter.
	/// </summary>
	private PlayerData () {
		Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
	}

	/// <summary>
	/// True only when one record matches stage, object and hidden flag, so the same ids in a hidden
	/// stage count separately.
	/// </summary>
	public bool CheckEarnOneTimeMoonStone(int levelIdx, int objID, bool isHidden = false)
	{
		return (null != oneTimeMoonstones.Find( ms => ms.isHidden == isHidden && ms.stageID == levelIdx && ms.objID == objID));
	}

	/// <summary>
	/// Appends without looking for an existing match, so adding twice stores two records.
	/// </summary>
	public void AddOneTimeMoonStone(int levelIdx, int objID, bool isHidden = false)
	{
		OneTimeMoonStone ms = new OneTimeMoonStone();
		ms.stageID = levelIdx;
		ms.objID = objID;
		ms.isHidden = isHidden;
		oneTimeMoonstones.Add( ms );
	}

	/// <summary>
	/// Searches the static instance, not this object, and returns the first entry with that
	/// levelidx, or null.
	/// </summary>
	public LevelStatus GetLevelStatus(int levelIndex)
	{
		return instance.levelStatus.Find( (ls) => {return ls.levelidx == levelIndex;});

	}
	/// <summary>
	/// Hidden entries carry levelidx -1 and a chapteridx one higher than the chapter index, so
	/// chapter 0 looks for chapteridx 1.
	/// </summary>
	public LevelStatus GetHiddenLevelStatus(int chapterIdx)
	{
		return instance.levelStatus.Find(ls => ls.levelidx == -1 && ls.chapteridx == chapterIdx + 1);
	}


	/// <summary>
	/// Adds a character to UnlockCharactor only when it is stage-unlocked, not owned, not already
	/// unlocked, and openLevelCount + 1 &gt;= unlockValue. For example, 4 open levels unlock a
	/// character with unlockValue 5. It raises the isNewCharacter flag, does not save, and returns
	/// whether anything was added.
	/// </summary>
	public static bool CharactorUnlockCheck() {
		bool isNew = false;
		Item.ItemDataBase.ForEach((item) => {
			if (item is CharacterItem) {
				CharacterItem c = item as CharacterItem;

				if (c.unlockType != UNLOCK_TYPE.SHOP) {
					if (!instance.HaveCharactor.Exists((uid) => {return uid == item.uid;})) {
						if (!instance.UnlockCharactor.Exists((uid) => {return uid == item.uid;})) {
							if (c.unlockType == UNLOCK_TYPE.STAGE) {								
								if (instance.openLevelCount + 1 >= c.unlockValue) {
									instance.UnlockCharactor.Add(item.uid);
									isNewCharacter = true;
									isNew = true;
								}
							}								
						}
					}
				}
			}
		});
		return isNew;
	}

	/// <summary>
	/// Returns 0 on success, including a count of 0 and active premium time (both take nothing),
	/// and 1 when stamps fall short after crediting regeneration.
	/// </summary>
	public static int ConsumePost(int count = 1){
		if (count == 0)
			return 0;
		// During premium time, neither the stamp count nor the regeneration clock is touched.
		if (instance.PremiumPostEndTime >= UnbiasedTime.Instance.Now().Ticks)
			return 0;
		// Stamps regenerated since the last use are credited first, so they count toward this
		// spend.
		UpdatePostTime();
		if (instance.Post < count)
			return 1;
		instance.Post -= count;
		// When a spend leaves stamps one below the maximum (for example, from full to max minus
		// 1), the clock restarts, so the next stamp arrives a full interval after this spend.
		if (instance.Post < GameManager.MAXIMUM_STAMP && instance.Post == GameManager.MAXIMUM_STAMP - 1)
			instance.LastPostUseTime = UnbiasedTime.Instance.Now().Ticks;
		return 0;
	}

	/// <summary>
	/// Only adds while below the maximum and clamps to 0..MAXIMUM_STAMP. With a maximum of 5, Post
	/// 3 plus 4 gives 5 and true; Post 5 returns false with no change.
	/// </summary>
	public static bool BuyPost(int count){
		if (instance.Post < GameManager.MAXIMUM_STAMP) {
			instance.Post = Mathf.Clamp (instance.Post + count, 0, GameManager.MAXIMUM_STAMP);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Return codes: 99 means a cash purchase whose outcome is reported through callback; 1 means
	/// gold is short, 3 moonstone is short, 4 the stamp pack overflows, 2 stamps are short, and 0
	/// means success.
	/// </summary>
	public static int BuyItem(Item item, Action<PayData> callback){
		if (item.type == ItemType.GOLD) {
			// The attempt is tracked before any check, so failed purchases are logged too.
			ValuePotionManager.TrackEvent ("Shop", "Gold", item.qty + " Buy", 0);
		} else if (item.type == ItemType.POST) {
			ValuePotionManager.TrackEvent ("Shop", "Stamp", item.qty + " Buy", 0);
		} else if (item.type == ItemType.MOONSTONE) {
			ValuePotionManager.TrackEvent ("Shop", "Moonstone", item.priceCashText + " Buy", 0);
		} else if (item.type == ItemType.CHARACTER) {
			ValuePotionManager.TrackEvent ("Shop", "Booto", "Booto" + item.uid + " Buy", 0);
		} else if (item.type == ItemType.PREMIUMPOST) {
			ValuePotionManager.TrackEvent ("Shop", "Stamp", item.qty + "Sec Buy", 0);
		}

		// On a non-null payData, qty moonstones are credited whatever the item type and the save
		// is written; the callback is also invoked when payData is null.
		if (item.priceCash > 0f) {
			MarketManager.BuyProduct(item.id,(payData) => {
				if (payData != null) {
					instance.Moonstone += item.qty;
					SaveData ();
				}
				callback(payData);
			});
			return 99;
		}
		// Gold and moonstone are only checked here. Because ConsumePost is the first deduction,
		// the gold and moonstone subtractions after it cannot go below zero.
		if (instance.Gold - (int)item.priceGold < 0)
			return 1;
		if (instance.Moonstone - (int)item.priceMoonstone < 0)
			return 3;
		// A stamp pack that does not fit under the maximum is refused before anything is paid.
		if (item.type == ItemType.POST && instance.Post + item.qty > GameManager.MAXIMUM_STAMP)
			return 4;
		if (ConsumePost ((int)item.pricePost) != 0)
			return 2;
		instance.Moonstone -= (int)item.priceMoonstone;
		instance.Gold -= (int)item.priceGold; 
		if (item.type == ItemType.GOLD) {
			instance.Gold += item.qty;
			ValuePotionManager.TrackEvent ("Shop", "Gold", item.qty + " Success", 0);
		} else if (item.type == ItemType.POST) {
			BuyPost (item.qty);
			ValuePotionManager.TrackEvent ("Shop", "Stamp", item.qty + " Success", 0);
		} else if (item.type == ItemType.MOONSTONE) {
			instance.Moonstone += item.qty;
			ValuePotionManager.TrackEvent ("Shop", "Moonstone", item.priceCashText + " Success", 0);
		} else if (item.type == ItemType.CHARACTER) {
			CharacterItem c = (CharacterItem)item;
			instance.HaveCharactor.Add (c.uid);
			ValuePotionManager.TrackEvent ("Shop", "Booto", "Booto" + item.uid + " Success", 0);
		} else if (item.type == ItemType.PREMIUMPOST) {
			// Refills stamps, then extends premium time: an expired end becomes now plus qty
			// seconds, and an active one gains qty seconds, so 10 minutes left plus 3600 gives 70.
			long currentTics = UnbiasedTime.Instance.Now().Ticks;
			if (instance.Post < GameManager.MAXIMUM_STAMP) {
				BuyPost (GameManager.MAXIMUM_STAMP);
			}
			if (instance.PremiumPostEndTime < currentTics) {
				instance.PremiumPostEndTime = currentTics + TimeSpan.FromSeconds (item.qty).Ticks;
			} else {
				instance.PremiumPostEndTime += TimeSpan.FromSeconds (item.qty).Ticks;
			}
			ValuePotionManager.TrackEvent ("Shop", "Stamp", item.qty + "Sec Success", 0);
		}
		SaveData ();
		return 0;
	}

	/// <summary>
	/// Credits whole elapsed intervals and carries the remainder. With a 300 s interval and 750 s
	/// elapsed, 2 stamps are added and the clock moves 600 s, keeping 150 s. It saves and returns
	/// true only when at least one interval passed.
	/// </summary>
	public static bool UpdatePostTime(){
		long now = UnbiasedTime.Instance.Now().Ticks;
		if (now - instance.LastPostUseTime >= (TimeSpan.TicksPerSecond * GameManager.STAMP_CHARGE_SECOND)) {
			long charged = (now - instance.LastPostUseTime) / (TimeSpan.TicksPerSecond * GameManager.STAMP_CHARGE_SECOND);
			BuyPost (Mathf.Min ((int)charged, GameManager.MAXIMUM_STAMP));
			instance.LastPostUseTime += charged * (TimeSpan.TicksPerSecond * GameManager.STAMP_CHARGE_SECOND);
			SaveData ();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Computed as missing stamps times the interval, minus the time since the clock point. Two
	/// missing stamps at 300 s with 100 s elapsed give 500 s in ticks. It can be zero or negative
	/// before UpdatePostTime credits stamps.
	/// </summary>
	public static long GetStampFullLeftTicks(){
		if (instance.Post < GameManager.MAXIMUM_STAMP) {
			long now = UnbiasedTime.Instance.Now().Ticks;
			long leftTics = (GameManager.MAXIMUM_STAMP - instance.Post) * (TimeSpan.TicksPerSecond * GameManager.STAMP_CHARGE_SECOND) - (now - instance.LastPostUseTime);
			return leftTics;
		}
		return 0;
	}

	/// <summary>
	/// Produces a Base64 string of the zlib-compressed save file; a missing file throws from
	/// File.ReadAllBytes and is not caught here.
	/// </summary>
	public static string ConvertSaveData() {
		byte[] data = File.ReadAllBytes(Application.persistentDataPath + "/savedata");
		data = Ionic.Zlib.ZlibStream.CompressBuffer(data);
		return Convert.ToBase64String(data);
	}
	/// <summary>
	/// The next LoadData then fails to open the file and builds a fresh default save.
	/// </summary>
	public static void DeleteSaveData() {
		File.Delete(Application.persistentDataPath + "/savedata");
	}

	/// <summary>
	/// Reverses ConvertSaveData and overwrites the file without touching instance, so LoadData must
	/// run to use it. A SaveData before that overwrites it with the current instance.
	/// </summary>
	public static void SaveFromCloud(string data) {
		byte[] buffer = Convert.FromBase64String(data);
		buffer = Ionic.Zlib.ZlibStream.UncompressBuffer(buffer);
		File.WriteAllBytes(Application.persistentDataPath + "/savedata", buffer);
	}

	public static void SaveData() {
		try {
			if (FB.IsLoggedIn && !string.IsNullOrEmpty(localuser.id))
			{				
				instance.lastFBUID = localuser.id;
			}

			// Only plain fields are serialized, so every wrapper value is copied down first.
			instance.currentHiddenKeyLevel = instance.CurrentHiddenKeyLevel;
			instance.gold = instance.Gold;
			instance.hiddenKey = instance.HiddenKey;

			instance.hiddenKeyShowCount = instance.HiddenKeyShowCount;

			instance.lastPostUseTime = instance.LastPostUseTime;
			instance.moonstone = instance.Moonstone;

			instance.post = instance.Post;
			instance.premiumPostEndTime = instance.PremiumPostEndTime;

			instance.checkDailyChanceTime = instance.CheckDailyChanceTimeAsRaw;

			instance.isSharedAtRank = instance.IsSharedAtRank;
			instance.isSharedAtBeatFriend = instance.IsSharedAtBeatFriend;

			instance.isFacebookLogin = instance.IsFacebookLogin;

			// Rebuilt on every save, so entries removed from the runtime lists do not linger on
			// disk.
			instance.haveCharactor = new List<int>();
			foreach (int currHaveChar in instance.HaveCharactor)
			{
				instance.haveCharactor.Add(currHaveChar);
			}
			instance.unlockCharactor = new List<int>();
			foreach (int currUnlockChar in instance.UnlockCharactor)
			{
				instance.unlockCharactor.Add(currUnlockChar);
			}

			// Written beside the save and then moved over it, so a failed write leaves the last save whole.
			string path = Application.persistentDataPath + "/savedata";
			using (FileStream file = new FileStream(path + ".tmp", FileMode.Create))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(file, instance); 
			}
			File.Move(path + ".tmp", path, true);
		} catch (Exception e)
		{
			// Exceptions are logged and swallowed, so callers get no sign that a save failed.
			Debug.LogException(e);
		}
	}

	public static void LoadData() {
		try
		{
			// Any failure here or in UpgradeMapData, such as a missing file or unreadable data,
			// falls through to the default save.
			using (FileStream file = new FileStream(Application.persistentDataPath + "/savedata", FileMode.Open))
			{
				isLoaded = true;
				BinaryFormatter bf = new BinaryFormatter();
				// as yields null for a different type; the next line then throws and the default
				// save is built.
				instance = bf.Deserialize(file) as PlayerData;

				// Normal levels stored with chapteridx 0 get -1, matching the entries
				// UpgradeMapData creates.
				instance.levelStatus.ForEach(lv => {if(lv.chapteridx == 0 && lv.levelidx > -1) lv.chapteridx = -1;});
				UpgradeMapData();
			}
		}
		catch (Exception)
		{
			instance = new PlayerData ();
			instance.isFirstData = true;
			instance.playerID = SystemInfo.deviceUniqueIdentifier;
			// Both copies are set because the finally block copies plain fields into wrappers;
			// setting only the wrapper would reset it to the plain default.
			instance.Moonstone = instance.moonstone = GameManager.DEFAULT_MOONSTONE;
			instance.Gold = instance.gold = GameManager.DEFAULT_GOLD;
			instance.Post = instance.post = GameManager.DEFAULT_STAMP;
			instance.HiddenKey = instance.hiddenKey = GameManager.DEFAULT_HIDDENKEY;
			instance.CurrentHiddenKeyLevel = instance.currentHiddenKeyLevel = -1;
			instance.HiddenKeyShowCount = instance.hiddenKeyShowCount = 3;
			instance.IsSharedAtRank = false;
			instance.IsSharedAtBeatFriend = false;
			instance.isFacebookLogin = false;
			instance.currentCharUID = GameManager.DEFAULT_CHARACTER;

			instance.haveCharactor.Add (GameManager.DEFAULT_CHARACTER);
			instance.unlockCharactor = new List<int> ();

			// Only wrappers are set here; SaveData below copies them into plain fields, so the
			// finally block restores the same values.
			instance.LastPostUseTime = UnbiasedTime.Instance.Now().Ticks;
			instance.PremiumPostEndTime = 0;
			instance.CheckDailyChanceTimeAsRaw = 0;
			instance.AppDataVer = GameManager.DATAVER;
			// Writes the new save at once, so the next start loads it instead of rebuilding.
			SaveData();		
		}
		finally
		{
			// Runs after both paths and moves plain values into the wrappers.
			instance.CurrentHiddenKeyLevel = instance.currentHiddenKeyLevel;
			instance.Gold = instance.gold;
			instance.HiddenKey = instance.hiddenKey;

			instance.HiddenKeyShowCount = instance.hiddenKeyShowCount;

			instance.LastPostUseTime = instance.lastPostUseTime;
			instance.Moonstone = instance.moonstone;

			instance.Post = instance.post;
			instance.PremiumPostEndTime = instance.premiumPostEndTime;

			instance.CheckDailyChanceTimeAsRaw = instance.checkDailyChanceTime;

			instance.IsSharedAtRank = instance.isSharedAtRank;
			instance.IsSharedAtBeatFriend = instance.isSharedAtBeatFriend;

			instance.IsFacebookLogin = instance.isFacebookLogin;

			// Older saves can lack these lists, and deserialization leaves them null.
			if (instance.oneTimeMoonstones == null) {
				instance.oneTimeMoonstones = new List<OneTimeMoonStone> ();
			}

			if (instance.currentCharUID < 0)
				instance.currentCharUID = GameManager.DEFAULT_CHARACTER;

			// Guarantees the default character is always owned after a load.
			if (instance.haveCharactor.FindIndex ((chIdx) => {
				return chIdx == GameManager.DEFAULT_CHARACTER;
			}) < 0) {
				instance.haveCharactor.Add (GameManager.DEFAULT_CHARACTER);
			}

			// Clears an expired premium end so it reads as none.
			if (instance.PremiumPostEndTime < UnbiasedTime.Instance.Now().Ticks) {
				instance.PremiumPostEndTime = 0;
			}

			if(instance.levelStatus == null)
			{
				instance.levelStatus = new List<LevelStatus>();
			}
			if(instance.hiddenlevelStatus == null)
			{
				instance.hiddenlevelStatus = new List<LevelStatus>();
			}
			if(instance.achivementStatus == null)
			{
				instance.achivementStatus = new List<AchivementStatus>();
			}
			if(null == instance.achivementDataLog)
			{
				instance.achivementDataLog = new List<int>();
			}

			instance.openLevelCount = instance.levelStatusCount;

			instance.lastPlayedLevel = Mathf.Max(instance.lastPlayedLevel,0);
			// Runtime lists are rebuilt from the plain lists, which hold the loaded or default
			// characters.
			instance.HaveCharactor = new List<ObscuredInt>();
			instance.UnlockCharactor = new List<ObscuredInt>();
			foreach (int currHaveChar in instance.haveCharactor)
			{
				instance.HaveCharactor.Add(currHaveChar);
			}
			foreach (int currUnlockChar in instance.unlockCharactor)
			{
				instance.UnlockCharactor.Add(currUnlockChar);
			}
		}
		globalEventSystem.TriggerEvent (kEVENT_LOADPLAYERDATA);
	}

	/// <summary>
	/// Runs at most once per save: it renumbers levelStatus entries to the current map layout and
	/// stamps AppDataVer.
	/// </summary>
	public static void UpgradeMapData() {
		if(instance.AppDataVer >= GameManager.DATAVER)
			return;
		// Maps old map numbers to new ones, both 1-based; the level index is the number minus 1,
		// so old map 1 (levelidx 0) becomes levelidx 2.
		var newMapByOld = new Dictionary<int, int> {
			{ 1, 3},
			{ 2, 4},
			{ 3, 7},
			{ 4, 9},
			{ 5, 10},
			{ 7, 18},
			{ 8, 19},
			{ 9, 20},
			{ 6, 22},
			{ 10, 25},
			{ 11, 26},
			{ 13, 27},
			{ 14, 28},
			{ 15, 29},
			{ 12, 30},
			{ 16, 33},
			{ 17, 34},
			{ 18, 35},
			{ 19, 36},
			{ 20, 37},
			{ 21, 41},
			{ 22, 42},
			{ 23, 43},
			{ 24, 44},
			{ 25, 45},
			{ 26, 46},
			{ 27, 47},
			{ 28, 48},
			{ 29, 49},
			{ 30, 50},
			{ 31, 51},
			{ 32, 52},
			{ 33, 53},
			{ 34, 54},
			{ 35, 55},
			{ 36, 56},
			{ 37, 57},
			{ 38, 58},
			{ 39, 59},
			{ 40, 60},
			{ 41, 61},
			{ 42, 62},
			{ 43, 63},
			{ 44, 64},
			{ 45, 65},
			{ 46, 66},
			{ 47, 67},
			{ 48, 68},
			{ 49, 69},
			{ 50, 70},
			{ 51, 71},
			{ 52, 72},
			{ 53, 73},
			{ 54, 74},
			{ 55, 75},
			{ 56, 76},
			{ 57, 77},
			{ 58, 78},
			{ 59, 79},
			{ 60, 80},
			{ 61, 81},
			{ 62, 82},
			{ 63, 83},
			{ 64, 84},
			{ 65, 85},
			{ 66, 86},
			{ 67, 87},
			{ 68, 88},
			{ 69, 89},
			{ 70, 90},
			{ 71, 91},
			{ 72, 92},
			{ 73, 93},
			{ 74, 94},
			{ 75, 95},
			{ 76, 96},
			{ 77, 97},
			{ 78, 98},
			{ 79, 99},
			{ 80, 100},
			{ 81, 101},
			{ 82, 102},
			{ 83, 103},
			{ 84, 104},
			{ 85, 105},
			{ 86, 106},
			{ 87, 107},
			{ 88, 108},
			{ 89, 109},
			{ 90, 110},
			{ 91, 111},
			{ 92, 112},
			{ 93, 113},
			{ 94, 114},
			{ 95, 115},
			{ 96, 116},
			{ 97, 117},
			{ 98, 118},
			{ 99, 119},
			{ 100, 120},
			{ 101, 121},
			{ 102, 122},
			{ 103, 123},
			{ 104, 124},
			{ 105, 125},
			{ 106, 126},
			{ 107, 127},
			{ 108, 128},
			{ 109, 129},
			{ 110, 130},
			{ 111, 131},
			{ 112, 132},
			{ 113, 133},
			{ 114, 134},
			{ 115, 135},
			{ 116, 136},
			{ 117, 137},
			{ 118, 138},
			{ 119, 139},
			{ 120, 140},
			{ 121, 141},
			{ 122, 142},
			{ 123, 143},
			{ 124, 144},
			{ 125, 145},
			{ 126, 146},
			{ 127, 147},
			{ 128, 148},
			{ 129, 149},
			{ 130, 150},
			{ 131, 151},
			{ 132, 152},
			{ 133, 153},
			{ 134, 154},
			{ 135, 155},
			{ 136, 156},
			{ 137, 157},
			{ 138, 158},
			{ 139, 159},
			{ 140, 160},
			{ 141, 161},
			{ 142, 162},
			{ 143, 163},
			{ 144, 164},
			{ 145, 165}
		};
		// GetLevelStatus returns the first entry at an index. In this order, each moved entry gets
		// an index above every old index still to be looked up, so nothing is moved twice.
		// Handling old 1 before old 3 would move levelidx 0 to 2 and then again to 6.
		var order = new List<int> {145,144,143,142,141,140,139,138,137,136,135,134,133,132,131,130,129,128,127,126,125,124,123,122,121,120,119,118,117,116,115,114,113,112,111,110,109,108,107,106,105,104,103,102,101,100,99,98,97,96,95,94,93,92,91,90,89,88,87,86,85,84,83,82,81,80,79,78,77,76,75,74,73,72,71,70,69,68,67,66,65,64,63,62,61,60,59,58,57,56,55,54,53,52,51,50,49,48,47,46,45,44,43,42,41,40,39,38,37,36,35,34,33,32,31,30,29,28,27,26,25,24,23,22,21,20,19,18,17,16,12,15,14,13,11,10,6,9,8,7,5,4,3,2,1};
		// Highest new index seen; it stays 0 when no old entry exists.
		int maxIndex = 0;
		foreach(int map in order) {
			LevelStatus ls = instance.GetLevelStatus(map - 1);
			if(ls != null) {
				if (maxIndex < newMapByOld[map] - 1)
					maxIndex = newMapByOld[map] - 1;
				ls.levelidx = newMapByOld[map] - 1;
				ls.needUpdate = true;
			}
		}
		// Fills every missing index up to maxIndex with an unlocked entry that has placeholder
		// times and its first mission cleared. With no old entries, only index 0 is created.
		for (int i = 0; i <= maxIndex; i++) {
			LevelStatus ls = instance.GetLevelStatus (i);
			if (ls == null) {
				ls = new LevelStatus ();
				ls.chapteridx = -1;
				ls.levelidx = i;
				ls.clearTime = 999.99f;
				ls.lastTime = 999.99f;
				ls.isUnLock = true;
				ls.needUpdate = true;
				ls.mission = new MissionStatus[] { new MissionStatus { isClear = true }, new MissionStatus { isClear = false }, new MissionStatus { isClear = false } };
				instance.levelStatus.Add (ls);
			}
		}
		instance.lastPlayedLevel = maxIndex;

		// Stamping the version makes later loads return early.
		instance.AppDataVer = GameManager.DATAVER;
	}

	public static void increaseAchivementLog(ACHIVEMENT_TYPE achivementType, int addCount = 1)
	{
		// Adds to the slot for that type; CheckAchivement then compares the slot with targets.
		instance.achivementDataLog[(int)achivementType] = instance.achivementDataLog[(int)achivementType] + addCount;
	}
	public static void setAchivementLog(ACHIVEMENT_TYPE achivementType, int setValue)
	{
		instance.achivementDataLog[(int)achivementType] = setValue;
	}
	/// <summary>
	/// Unlocks each locked entry of this type whose Target is at or below the logged count, queues
	/// its popup, raises the flag and refreshes the main UI if present. Rewards are left to
	/// RewardAchivement.
	/// </summary>
	public static void CheckAchivement(ACHIVEMENT_TYPE achivementType)
	{
		for(int i=0; i<instance.achivementStatusCount ;i++)
		{
			if(instance.achivementStatus[i].raw_data.Achivement_type == achivementType)
			{
				if(!instance.achivementStatus[i].isUnLock)
				{
					if(instance.achivementStatus[i].raw_data.Target <= instance.achivementDataLog[(int)achivementType])
					{
						instance.achivementStatus[i].isUnLock = true;
						UIAchivementPopup.AddQueue(instance.achivementStatus[i]);
						isNewAchivement = true;
						if(UIMainControl.instance != null)
						{
							UIMainControl.instance.UpdatePlayerData();
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Grants the reward once: locked or already rewarded entries return false. Stamps go through
	/// BuyPost, so they are capped at the maximum and dropped when full. Nothing is saved here.
	/// </summary>
	public static bool RewardAchivement(AchivementStatus achivement)
	{
		if(achivement.isUnLock && !achivement.isAcceptReward)
		{
			BuyPost(achivement.raw_data.Stamp);
			instance.Gold = instance.Gold + achivement.raw_data.Gold;
			instance.Moonstone = instance.Moonstone + achivement.raw_data.Stone;
			achivement.isAcceptReward = true;
			return true;
		}
		return false;
	}

		
	/// <summary>
	/// With no stored value, the system language name is stored and returned.
	/// </summary>
	public static string LANGUAGE{
		get{
			if (PlayerPrefs.HasKey ("LANGUAGE")) {
				return PlayerPrefs.GetString ("LANGUAGE");
			} else {
				string lan = Application.systemLanguage.ToString();
				PlayerPrefs.SetString ("LANGUAGE", lan);
				return lan;
			}
		}
		set{ PlayerPrefs.SetString("LANGUAGE", value);}
	}


	public class PPrefsDataWorldmapCharBounus{
		/// <summary>
		/// Keyed per character with a fixed prefix. A missing key is stored as "0", which reads as
		/// DateTime.MinValue; values are ToBinary strings.
		/// </summary>
		public DateTime this[ObscuredInt uid]{
			get{
				string key = "PPREFSDATAWORLDMAPCHARBOUNUS" + uid;
				if (!PlayerPrefs.HasKey(key)){
					PlayerPrefs.SetString(key, 0.ToString());
				}
				return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(key)));
			}
			set{
				string key = "PPREFSDATAWORLDMAPCHARBOUNUS" + uid;
				PlayerPrefs.SetString(key, value.ToBinary().ToString());
			}
		}
	}

	/// <summary>
	/// Returns the first of five tiers whose amount is at least the requested amount, for example 1
	/// for 300 against {100, 500, …}. It returns 4 when no tier reaches the amount or the type is
	/// not handled.
	/// </summary>
	public int GetShopItemIndex(ITEM_TYPE type, int amount){
		switch(type){
			case ITEM_TYPE.GOLD:
				for(int i = 0 ; i < 5 ; i++ ){
					if(PlayerData.ShopItemAmountByType[(int)ITEM_TYPE.GOLD,i] >= amount)
						return i;
				}
				break;
			case ITEM_TYPE.STONE:
				for(int i = 0 ; i < 5 ; i++ ){
					if(PlayerData.ShopItemAmountByType[(int)ITEM_TYPE.STONE,i] >= amount)
						return i;
				}
				break;
			case ITEM_TYPE.STAMP:
				for(int i = 0 ; i < 5 ; i++ ){
					if(PlayerData.ShopItemAmountByType[(int)ITEM_TYPE.STAMP,i] >= amount)
						return i;
				}
				break;
		}
		return 4;
	}
}
