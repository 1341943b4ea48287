using System;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using Lean;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Facebook, cloud save, the game's server and Google Play, from the main menu as a new user reaches them.
public class SocialTests : IDisposable
{
	// The stand-ins' sign-ins and data as other tests expect them.
	public void Dispose()
	{
		FBStandIn.Reset();
		PlayGamesStandIn.Reset();
	}

	// A fresh device with a Facebook user of its own (the server stand-in is shared by all tests); returns the user's id.
	static string NewDevice(string fbid = null, bool withRequests = true)
	{
		FBStandIn.Reset();
		PlayGamesStandIn.Reset();
		fbid = fbid ?? "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
		FBStandIn.Data["me"]["id"] = fbid;
		if (!withRequests) ((JArray)FBStandIn.Data["apprequests"]).Clear();
		// What a new process starts with: nobody signed in, no request dates (Play.Start resets the statics, not
		// the objects they held).
		PlayerData.localuser = new UserProfile();
		FBDataManager.instance.friendRequest.Clear();
		Play.Start();
		Assert.True(Play.MainMenuReady(20f));
		return fbid;
	}

	// The text of the last active object at that name or "Parent/Name".
	static string Shown(string path)
	{
		string name = path.Split('/').Last(), parent = path.Contains('/') ? path.Split('/')[0] : null;
		var go = Engine.AllObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy && (parent == null || g.transform.parent.name == parent));
		if (go == null) return null;
		var text = go.GetComponent<Text>();
		return text != null ? text.text : go.GetComponent<TMPro.TMP_Text>()?.text;
	}

	static string Phrase(string key) { return LeanLocalization.GetTranslationText(key); }

	// A click that must land.
	static void Click(string name)
	{
		var said = new System.IO.StringWriter();
		GameHost.Output = said;
		GameHost.Execute("click " + name);
		GameHost.Output = System.IO.TextWriter.Null;
		Assert.True(said.ToString() == "", said.ToString());
	}

	// The settings dialog's Facebook button, until the loading popup says done and (on a first log-in) the reward
	// or cloud-save popup is up: the two answers come in either order.
	static void LogIn(bool popup = true)
	{
		if (Shown("FacebookState") == null) Click("BtnSetting");
		Click("ToggleFacebook");
		Assert.True(Play.Until(() => Shown("LoadingMessage") == Phrase("l0032") && (!popup || UICommonPopup.instance.isOpen)));
	}

	// Clear times sent by a friend's device: UpdateHighScore under the friend's id.
	static void PostScoresAs(string fuid, params LevelStatus[] cleared)
	{
		NewDevice();
		PlayerData.localuser.id = fuid;
		foreach (var ls in cleared)
		{
			ls.needUpdate = true;
			ls.mission = new MissionStatus[3];
			PlayerData.instance.levelStatus.Add(ls);
		}
		FacebookManager.UpdateHighScore();
		Assert.True(Play.Until(() => cleared.All(ls => !ls.needUpdate)));
	}

	// --- one test a job

	[Fact]
	public void LoggingInGrantsTheFirstLoginRewardOnce()
	{
		NewDevice();
		int stones = PlayerData.instance.Moonstone;
		LogIn();
		Assert.Equal(string.Format(Phrase("l0127"), Phrase("l0039") + " 3"), Shown("PopupMessage"));
		Assert.Equal(stones + 3, PlayerData.instance.Moonstone);
		Click("BtnOK");
		Click("BtnLoadingOK");

		// Log out (asked first), then in again: no second reward.
		Click("ToggleFacebook");
		Assert.Equal(Phrase("l0044"), Shown("PopupMessage"));
		Click("BtnOK");
		Assert.False(FB.IsLoggedIn);
		LogIn(popup: false);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal(stones + 3, PlayerData.instance.Moonstone);
	}

	[Fact]
	public void ASaveUploadedUnderOneDataFolderIsRestoredUnderAFreshOne()
	{
		string me = NewDevice();
		LogIn();
		Click("BtnOK");
		Click("BtnLoadingOK");
		Click("BtnSettingClose");
		Click("BtnCharacterShop");
		GameHost.Wait(1f);
		Click("BtnCharacter3");
		Assert.Equal(GameManager.DEFAULT_GOLD - 250, PlayerData.instance.Gold);
		// The upload is queued; a request queued after it is answered once it is done.
		bool uploaded = false;
		APIManager.instance.AddRequestQueue(new RequestData { api = APIManager.API_UserGameinfo, data = new System.Collections.Hashtable { { "fuid", me } }, onComplete = r => uploaded = true });
		Assert.True(Play.Until(() => uploaded));

		NewDevice(me);
		Assert.Equal(GameManager.DEFAULT_GOLD, PlayerData.instance.Gold);
		LogIn();
		Assert.Equal(Phrase("l0145"), Shown("PopupMessage"));
		Click("BtnOK");
		Assert.True(Play.Until(() => Application.loadedLevel == 1));
		Assert.True(Play.MainMenuReady(20f));
		Assert.Equal(GameManager.DEFAULT_GOLD - 250, PlayerData.instance.Gold);
		Assert.Contains(3, PlayerData.instance.HaveCharactor);
		Assert.Equal((GameManager.DEFAULT_GOLD - 250).ToString(), Shown("GoldText"));
	}

	[Fact]
	public void AReceivedRequestAddsItsStamps()
	{
		NewDevice();
		Assert.Equal(0, PlayerData.ConsumePost(5));
		LogIn();
		Click("BtnOK");
		Click("BtnLoadingOK");
		Click("BtnSettingClose");
		Assert.True(Play.Until(() => PlayerData.currentRequests.Count == 3));
		Click("MessageBoxHandle");
		GameHost.Wait(1f);
		Assert.Equal(string.Format(Phrase("l0019"), "Ann Friend", 1), Shown("MessageText"));
		Click("BtnReceiveStamp2");
		// Ann's two gifts are one row (the second deleted at once); Ann's and Ben's add a stamp each.
		Assert.Equal(GameManager.MAXIMUM_STAMP - 5 + 2, PlayerData.instance.Post);
		Assert.Equal(new[] { "900004_100001" }, FBStandIn.Data["apprequests"].Select(r => (string)r["id"]));
		Assert.Single(PlayerData.currentRequests);
	}

	[Fact]
	public void AnInviteThrottledInsideItsPeriodIsRefused()
	{
		NewDevice(withRequests: false);
		LogIn();
		Click("BtnOK");
		Click("BtnLoadingOK");
		Click("BtnSettingClose");
		Click("MessageBoxHandle");
		GameHost.Wait(1f);
		Assert.Equal(Phrase("l0138"), Shown("btnFacebook/Text"));
		Click("btnFacebook");
		Assert.True(Play.Until(() => UIInvitePopup.instance.isOpen));
		Click("BtnInviteOK");
		var sent = Assert.Single(FBStandIn.AppRequests);
		Assert.Equal(new[] { "invite_token_1", "invite_token_2" }, sent.To);
		Assert.Equal(Phrase("l0052"), sent.Message);
		Assert.Equal(2, PlayerData.instance.achivementDataLog[(int)ACHIVEMENT_TYPE.ACC_INVITE_COUNT]);

		GameHost.Wait(1f);
		Click("btnFacebook");
		Assert.True(Play.Until(() => UIInvitePopup.instance.isOpen));
		Click("BtnInviteOK");
		Assert.Single(FBStandIn.AppRequests);
		Assert.StartsWith(Phrase("l0148"), Shown("PopupMessage"));
	}

	[Fact]
	public void AScorePostedByUpdateHighScoreComesBackInGetLeaderBoardInfo()
	{
		// Hidden data 0 is saved with chapteridx 1; its summary cell reads board GetLeaderBoard(0 + 1, true).
		PostScoresAs("100003",
			new LevelStatus { chapteridx = -1, levelidx = 0, clearTime = 8.5f, charUID = 3 },
			new LevelStatus { chapteridx = 1, levelidx = -1, clearTime = 31f, charUID = 3 });
		NewDevice();
		LogIn();
		var rank = FBDataManager.instance.GetLeaderBoard(1, false).rankList.Single(r => r.fbid == "100003");
		Assert.Equal(8.5f, rank.score);
		Assert.Equal("3", rank.charid);
		Assert.Equal(31f, FBDataManager.instance.GetLeaderBoard(1, true).rankList.Single(r => r.fbid == "100003").score);
		Assert.DoesNotContain(FBDataManager.instance.GetLeaderBoard(2, true).rankList, r => r.fbid == "100003");
	}

	[Fact]
	public void GoogleSignInUnlocksItsAchievement()
	{
		NewDevice();
		Assert.True(Social.localUser.authenticated); // the quiet sign-in at the start
		Click("BtnSetting");
		Click("BtnSns");
		Assert.False(Social.localUser.authenticated);
		Click("BtnSns");
		Assert.True(Social.localUser.authenticated);
		Assert.True(PlayerData.instance.achivementStatus.Single(a => a.Id == "ach_google").isUnLock);
		Assert.True(Play.Until(() => PlayGamesStandIn.Progress.Any(p => p.Achievement == "gp_google" && p.Progress == 100)));
		Click("BtnSettingClose");
		Click("BtnGoogleLeaderboard");
		Click("BtnGoogleAchievement");
		Assert.Equal(new[] { "leaderboard", "achievements" }, PlayGamesStandIn.UIsShown);
	}

	// --- the rules they rest on

	[Fact]
	public void FriendsProgressPutsThemOnTheStageTheyAreOn()
	{
		PostScoresAs("100004",
			new LevelStatus { chapteridx = -1, levelidx = 0, clearTime = 9f },
			new LevelStatus { chapteridx = -1, levelidx = 1, clearTime = 9f });
		NewDevice();
		LogIn();
		Assert.True(Play.Until(() => FacebookManager.FriendProfressDict.ContainsKey(2)));
		Assert.Equal("Cid Friend", FacebookManager.FriendProfressDict[2].userName);
		Assert.Same(PlayerData.localuser, FacebookManager.FriendProfressDict[0]);
		Assert.StartsWith("Stage 3: locked, Cid Friend", Shown("Stage3/Label"));
	}

	[Fact]
	public void OnlyARequestNewerThanTheLastSeenMarksTheInboxNew()
	{
		NewDevice();
		LogIn();
		Assert.True(Play.Until(() => PlayerData.currentRequests.Count == 3));
		Assert.True(PlayerData.isNewGift);
		PlayerData.isNewGift = false; // as opening the inbox does
		bool fetched = false;
		FacebookManager.GetRequestAll(ok => fetched = ok);
		Assert.True(fetched);
		Assert.False(PlayerData.isNewGift);
	}

	[Fact]
	public void SendingAStampAnswersTheAskerAndAFullStockAsksBeforeReceiving()
	{
		NewDevice();
		LogIn();
		Click("BtnOK");
		Click("BtnLoadingOK");
		Click("BtnSettingClose");
		Assert.True(Play.Until(() => PlayerData.currentRequests.Count == 3));
		Click("MessageBoxHandle");
		GameHost.Wait(1f);
		Click("BtnSendStamp1");
		var sent = Assert.Single(FBStandIn.AppRequests);
		Assert.Equal(new[] { "100004" }, sent.To);
		Assert.Equal("send", sent.Data);
		Assert.DoesNotContain(FBStandIn.Data["apprequests"], r => (string)r["id"] == "900004_100001");

		// Stamps are full: receiving asks first, and declining keeps the gifts.
		GameHost.Wait(1f);
		Click("BtnReceiveStamp1");
		Assert.Equal(Phrase("l0136"), Shown("PopupMessage"));
		Click("BtnClose");
		Assert.Equal(2, PlayerData.currentRequests.Count);
		Assert.Equal(GameManager.MAXIMUM_STAMP, PlayerData.instance.Post);
	}

	[Fact]
	public void ARequestGoesToEveryFriendAndTheThrottleLiftsAfterItsPeriod()
	{
		NewDevice(withRequests: false);
		LogIn();
		Click("BtnOK");
		Click("BtnLoadingOK");
		Click("BtnSettingClose");
		Click("BtnRequest");
		Assert.True(Play.Until(() => UIInvitePopup.instance.isOpen));
		Click("BtnInviteOK");
		var sent = Assert.Single(FBStandIn.AppRequests);
		Assert.Equal(new[] { "100002", "100003", "100004", "invite_token_1", "invite_token_2" }, sent.To.OrderBy(s => s));
		Assert.Equal("request", sent.Data);
		Assert.Equal(0, PlayerData.instance.achivementDataLog[(int)ACHIVEMENT_TYPE.ACC_INVITE_COUNT]);

		var dee = PlayerData.noappfriends.Single(f => f.userName == "Dee Invitable");
		Assert.False(FBDataManager.CanRequest(dee));
		UnbiasedTime.Offset = TimeSpan.FromHours(FBDataManager.REQUEST_INTERVAL_HOURS + 1);
		try { Assert.True(FBDataManager.CanRequest(dee)); }
		finally { UnbiasedTime.Offset = TimeSpan.Zero; }
	}

	[Fact]
	public void DecliningTheCloudSaveKeepsTheDevicesProgressAndGrantsTheReward()
	{
		string me = NewDevice();
		LogIn();
		Click("BtnOK");
		PlayerData.instance.Gold = 5;
		PlayerData.SaveData();
		bool uploaded = false;
		APIManager.instance.AddRequestQueue(new RequestData { api = APIManager.API_UserFBSave, data = new System.Collections.Hashtable { { "fuid", me }, { "data", PlayerData.ConvertSaveData() } }, onComplete = r => uploaded = true });
		Assert.True(Play.Until(() => uploaded));

		NewDevice(me);
		int stones = PlayerData.instance.Moonstone;
		LogIn();
		Assert.Equal(Phrase("l0145"), Shown("PopupMessage"));
		Click("BtnClose");
		Assert.Equal(GameManager.DEFAULT_GOLD, PlayerData.instance.Gold);
		Assert.Equal(stones + 3, PlayerData.instance.Moonstone);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void WithTheServerDownLoggingInStillCompletesAndGrantsTheReward()
	{
		NewDevice();
		int stones = PlayerData.instance.Moonstone;
		APIManager.APIURI = "http://127.0.0.1:" + Server.ClosedPort();
		try { LogIn(); }
		finally { APIManager.APIURI = Server.Uri; }
		Assert.Equal(stones + 3, PlayerData.instance.Moonstone);
		Assert.Equal(2, Application.loadedLevel);
	}
}
