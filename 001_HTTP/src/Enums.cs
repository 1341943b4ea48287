/// <summary>
/// Kind of a shop entry in Item.ItemDataBase. Items are built at start from the tables and never
/// saved, so the order of these values is free.
/// </summary>
public enum ItemType
{
	GOLD,
	HEART,
	POST,
	MOONSTONE,
	CHARACTER,
	PREMIUMPOST,
}

/// <summary>
/// shop_table Item_type. Saved by number in the table, and the value indexes the first dimension
/// of PlayerData.ShopItemAmountByType[3,5], so GOLD, STONE and STAMP must stay 0, 1 and 2.
/// </summary>
public enum ITEM_TYPE
{
	GOLD = 0,
	STONE = 1,
	STAMP = 2,
}

/// <summary>
/// Currency a shop or character entry is paid with. Saved by number in the shop and character
/// tables.
/// </summary>
public enum COST_TYPE
{
	CASH = 0,
	GOLD = 1,
	STONE = 2,
	STAMP = 3,
}

/// <summary>
/// How a character is unlocked: SHOP (0) can be bought at once, STAGE needs openLevelCount + 1 to
/// reach its unlock value.
/// </summary>
public enum UNLOCK_TYPE
{
	SHOP = 0,
	STAGE = 1,
}

/// <summary>
/// shop_table Reward_type: NORMAL gives Reward stamps, PREMIUM gives Reward days of unlimited
/// stamps. Saved by number in the table.
/// </summary>
public enum REWARD_TYPE
{
	NORMAL = 0,
	PREMIUM = 1,
}

/// <summary>
/// What an achievement counts. The value indexes PlayerData.achivementDataLog (23 slots) and is
/// saved by number in the achievement table, so every value stays below 23 and keeps its number.
/// </summary>
public enum ACHIVEMENT_TYPE
{
	STAGE_CLEAR = 0,
	STAGE_PERFECT_CLEAR = 1,
	LOGIN_FACEBOOK = 2,
	LOGIN_GOOGLEPLAY = 3,
	ACC_INVITE_COUNT = 4,
	ACC_SPRING_COUNT = 5,
	ACC_GLASSTILE_COUNT = 6,
	LANGUAGE_CHANGE = 7,
}

/// <summary>
/// What a stage mission judges at the clear. Saved by number in the mission tables and in the
/// save (MissionStatus), so the numbers stay. CLEAR: reach the post box; TIME: clear within Value
/// seconds; COIN, LETTER, MOONSTONE: collect them all (the counts TileMapData keeps).
/// </summary>
public enum MISSION_TYPE
{
	CLEAR = 0,
	TIME = 1,
	COIN = 2,
	LETTER = 3,
	MOONSTONE = 4,
}

/// <summary>
/// Cause of a death, set by number on the tiles that kill.
/// </summary>
public enum DEAD_TYPE
{
	THORN = 0,
	FALL = 1,
	BULLET = 2,
	BOMB = 3,
	ELECTRIC = 4,
}

/// <summary>
/// Mode of the friend popup: Request asks friends for stamps, Invite asks friends without the game.
/// </summary>
public enum REQUEST_TYPE
{
	Request,
	Invite,
}

/// <summary>
/// Gift box kinds; the value indexes UIGiftBoxResult.defaultIcon.
/// </summary>
public enum UIGiftBoxType
{
	General = 0,
	DailyPostLack = 1,
}

/// <summary>
/// Room events that MultiplayerController reports to the lobby.
/// </summary>
public enum MultiplayState
{
	ON_LEFT_ROOM,
	ON_SETUPPROGRESS,
	ON_CONNECTED_ROOM,
	ON_CONNECT_ERROR,
	ON_JOIN_OPPONENT,
	ON_LEFT_OPPONENT,
}

/// <summary>
/// Scene build indexes: 0 splash, 1 intro, 2 main menu, 3 in-game.
/// </summary>
public enum SCENE_INDEX
{
	SPLASH = 0,
	INTRO = 1,
	MAIN = 2,
	INGAME = 3,
}

/// <summary>
/// Index of a dialog in UIMainControl.dialogs, for OpenDialog.
/// </summary>
public enum DialogIndex
{
	READY = 0,
	SHOP = 1,
	GOLDSHOP = 2,
	POSTSHOP = 3,
	PICK_BOOTO_SHOP = 4,
	COMPLETE = 5,
	MORE_GAME = 6,
	COUPON = 7,
	NEW_CHARACTER = 8,
	MULTIPLAY = 9,
	SETTING = 10,
}
