/*
 * Wraps the Facebook SDK and the game server for login, logout, photo sharing, friend lists, app
 * requests, friend progress, the friend leaderboard and cloud saves, all as static methods over
 * static state. The usual entry is LoginAndGetInfo, which runs Init if needed, then Login, then
 * GetBaseInfo. GetBaseInfo fills PlayerData.localuser and PlayerData.friends, starts
 * FriendProgressUpdate, may offer a cloud restore through GetGameData and RestartGame, and
 * finishes through GetLeaderBoardInfo. Graph and server requests answer through callbacks, so
 * callers must wait for the Action<bool> result rather than the return. Results land in
 * PlayerData, FBDataManager and FriendProfressDict, which the world map reads.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Facebook.Unity;
using Ionic.Zlib;
using System.Collections.Generic;
using System.Collections;

public class FacebookManager
{
	public static bool FBLoginComplete = false;
	/// <summary>
	/// Guards GetTaggableFriends so only one invitable_friends request is in flight; callers
	/// arriving meanwhile wait in GetTaggableFriendCallbacks and are all answered by that single
	/// response.
	/// </summary>
	static bool isGetTaggableFriendsRunning = false;
	static Queue<System.Action<bool>> GetTaggableFriendCallbacks = new Queue<System.Action<bool>>();
	/// <summary>
	/// Earliest time FriendProgressUpdate will query the server again; before it, the method
	/// rebuilds FriendProfressDict from cached openLevel values. Starting at now lets the first
	/// call reach the server, and a cloud restore resets it to now to force a refresh.
	/// </summary>
	static DateTime nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
	static List<string> progressFriendList = new List<string>();

	/// <summary>
	/// Maps an open level index to the one profile drawn at that level; later writes at the same
	/// level overwrite earlier ones, and the local user is written last so it wins its own level.
	/// </summary>
	public static Dictionary<int, UserProfile> FriendProfressDict = new Dictionary<int, UserProfile>();

	//강제복구시
	public static void Init(System.Action callback)
	{
		// If the SDK is not yet initialized the callback waits for FB.Init to finish; otherwise it
		// runs at once, before FB.ActivateApp.
		if (!FB.IsInitialized)
		{
			FB.Init(() => {
				if (callback != null)
				{
					callback();
				}
			});
		}
		else
		{
			if (callback != null)
				callback();
			FB.ActivateApp();
		}
	}


	public static void Logout(System.Action<bool> onCompleteLogout = null)
	{
		// When not logged in nothing happens and onCompleteLogout is never called. Otherwise a
		// confirm popup decides, onCompleteLogout gets the user's answer, and the popup is closed
		// either way.
		if (FB.IsLoggedIn)
		{
			UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText("l0044"), (bool isok) => {
				if (isok)
				{
					// Saving before the profile is replaced keeps the logged-in progress on disk.
					PlayerData.SaveData();
					ValuePotionManager.TrackEvent("Facebook", "Login", "Logout", 0);

					FB.LogOut();

					// 페이스북 로그아웃
					PlayerData.localuser = new UserProfile();
					// The fresh local profile gets an open level clamped to the last stage index;
					// with maxStageData 50 and openLevelCount 60 it becomes 49.
					PlayerData.localuser.openLevel = Mathf.Min(PlayerData.instance.openLevelCount, GameManager.maxStageData - 1);
					PlayerData.friends = new List<UserProfile>();
					PlayerData.noappfriends = new List<UserProfile>();
					// The progress map is reset to hold only the local user, so no friends appear
					// on it after logout.
					FriendProfressDict.Clear();
					int updateIndex = Mathf.Min(GameManager.maxStageData - 1, PlayerData.instance.openLevelCount);
					FriendProfressDict[updateIndex] = PlayerData.localuser;
				}

				if (onCompleteLogout != null)
					onCompleteLogout(isok);
				UICommonPopup.Close();
			});
		}
	}

	// 페이스북 로그인후 숨김 상태시 -ON             show / hide (https://developers.facebook.com/blog/post/2013/03/20/hacking-with-games-sdk-for-unity/)
	public static void OnHide(bool isHide)
	{
		// Opens the loading popup whatever value isHide holds.
		UILoadingPopup.Open(Lean.LeanLocalization.GetTranslationText("l0031"));
	}
	/// <summary>
	/// 풀 로그인 과정, 로그인이 없으면 로그인, 정보를 받아 옴
	/// </summary>
	/// <param name="onComplete"></param>
	public static void LoginAndGetInfo(Action<bool> onComplete = null)
	{
		// The loading popup opened here is ended by SetComplete in each branch, with a success or
		// failure message. The branches cover: ready and logged in (fetch info only), ready but
		// logged out (login then fetch), and not initialized (init, login, fetch).
		UILoadingPopup.Open(Lean.LeanLocalization.GetTranslationText("l0031"));
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			// Passing true for isLogin lets GetBaseInfo grant the first-login reward through
			// _CheckFirstLoginFacebook.
			GetBaseInfo((success) =>
			{
				if (onComplete != null)
					onComplete(success);

				if (success)
				{
					UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0032"));
				}
				else
				{
					UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0033"), false);
				}
			}, true);
		}
		else if (FB.IsInitialized && !FB.IsLoggedIn)
		{
			Login((bool success) =>
			{
				if (success) GetBaseInfo((successinfo) =>
				{
					if (onComplete != null)
						onComplete(successinfo);
					if (successinfo)
					{
						UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0032"));
					}
					else
					{
						UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0033"), false);
					}
				}, true);
				else
				{
					// A failed or cancelled login skips GetBaseInfo entirely.
					UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0033"), false);
					if (onComplete != null)
						onComplete(false);
				}
			});
		}
		else if (!FB.IsInitialized && !FB.IsLoggedIn)
		{

			Init(() =>
			{
				Login((bool success) =>
				{
					if (success) GetBaseInfo((successinfo) =>
					{
						if (onComplete != null)
							onComplete(successinfo);
						if (successinfo)
						{
							UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0032"));
						}
						else
						{
							UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0033"), false);
						}
					}, true);
					else
					{
						if (onComplete != null)
							onComplete(false);
						UILoadingPopup.SetComplete(Lean.LeanLocalization.GetTranslationText("l0033"), false);
					}
				});
			});
		}
	}


	/// <summary>
	/// 컨텐츠와 함께 스크린샷을 보낸다. 보낸다는 내용과 함께 
	/// </summary>
	/// <param name="form"></param>
	/// <param name="descText"></param>
	public static void ShareSShotWithContents(WWWForm form, string descText, System.Action<bool> onComplete)
	{
		// Three chained Graph calls: upload the form's photo without a story, read the uploaded
		// photo's images to get a hosted URL, then post a feed entry with that picture and
		// descText. An error or cancel at any step ends the chain with onComplete(false);
		// onComplete is called without a null check, so it must be supplied.
		FB.API("/me/photos?aid=JumpingWorld&no_story=true&caption=%23jumpingworld", HttpMethod.POST, (IGraphResult r) => {
			if (string.IsNullOrEmpty(r.Error) && !r.Cancelled)
			{
				string id = (string)r.ResultDictionary["id"];

				FB.API("/" + id + "?fields=images", HttpMethod.GET, (IGraphResult r2) => {
					if (string.IsNullOrEmpty(r2.Error) && !r2.Cancelled)
					{
						IList<object> images = r2.ResultDictionary["images"] as IList<object>;
						// The first entry of the images list supplies the picture URL.
						string pic_url = ((IDictionary<string, object>)images[0])["source"] as string;

						string apiPath = "/me/feed?";
						Dictionary<string, string> query = new Dictionary<string, string>();
						query.Add("link", "https://apps.facebook.com/jumpingworld");
						query.Add("picture", pic_url);
						query.Add("name", Lean.LeanLocalization.GetTranslationText("l0001"));
						query.Add("caption", "#jumpingworld");
						query.Add("description", descText);

						// The query dictionary is sent as the POST parameters of the feed call.
						FB.API(apiPath, HttpMethod.POST, (r3) =>
						{
							if (string.IsNullOrEmpty(r3.Error) && !r3.Cancelled)
							{
								onComplete(true);
							}
							else
							{
								onComplete(false);
							}
						}, query);

					}
					else
					{
						onComplete(false);
					}
				}, null);
			}
			else
			{
				onComplete(false);
			}
		}, form);
	}


	/// <summary>
	/// 그냥 로그인 ( 로그인 아이디 얻어옴) 게임이다보니 퍼블리싱 퍼미션도 추가함
	/// </summary>
	public static void Login(Action<bool> onComplete = null)
	{
		// Asks for read permissions first, then, only if the granted token lacks publish_actions,
		// runs a second login for that publish permission. Tracking and the login achievement run
		// only on the path through the publish login; a token that already had publish_actions
		// returns true without them.
		var permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("user_friends");

		FB.LogInWithReadPermissions(permissions, (ILoginResult result) => {
			if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
			{
				//퍼블리시액션 처리
				bool hasPublishActions = false;
				// Scans the current token's permission list for publish_actions.
				foreach (var p in AccessToken.CurrentAccessToken.Permissions)
				{
					if (p == "publish_actions")
					{
						hasPublishActions = true;
						break;
					}
				}
				if (!hasPublishActions)
				{
					var permissionsPublish = new List<string>();
					permissionsPublish.Add("publish_actions");
					FB.LogInWithPublishPermissions(permissionsPublish, (ILoginResult r2) => {
						if (string.IsNullOrEmpty(r2.Error) && !r2.Cancelled)
						{
							ValuePotionManager.TrackEvent("Facebook", "Login", "Login", 0);
							PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_FACEBOOK);
							PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_FACEBOOK);
							if (onComplete != null)
								onComplete(true);
						}
						else
						{
							if (onComplete != null)
								onComplete(false);
						}
					});
				}
				else
				{
					if (onComplete != null)
						onComplete(true);
				}

			}
			else
			{
				if (onComplete != null)
					onComplete(false);
			}
		});

	}

	/// <summary>
	/// 하이스코어 포스팅.. 사용하지 않는 기능인데 남겨놓음
	/// </summary>
	/// <param name="score"></param>
	public static void PostScore(int score)
	{
		if (FB.IsLoggedIn)
		{
			var parms = new Dictionary<string, string>();
			parms.Add("score", score.ToString());
			// The null callback means the outcome of the score post is never observed.
			FB.API("/me/scores", HttpMethod.POST, null, parms);
		}
	}

	public static void RefreshFBLoginRewardIconActive()
	{
		// The login reward icons show only while neither the SDK session nor the saved flag marks
		// a Facebook login. The branch picks the UI that exists: the in-game rank icon, the
		// main-menu icons when no intro is present or the main scene is loaded, and otherwise the
		// intro icon.
		if (Application.loadedLevel == (int)SCENE_INDEX.INGAME)
		{
			bool active = !FB.IsLoggedIn && !PlayerData.instance.IsFacebookLogin;
			GameManager.instance.RankFBLoginRewardIcon.SetActive(active);
		}
		else if (null == UIIntro.instance || Application.loadedLevel == (int)SCENE_INDEX.MAIN)
		{
			bool active = !FB.IsLoggedIn && !PlayerData.instance.IsFacebookLogin;
			// On the main branch the icons are touched only if UIMainControl exists.
			if (null != UIMainControl.instance)
			{
				UIMainControl.instance.ShopFBLoginRewardIcon.SetActive(active);
				UIMainControl.instance.MsgBoxFBLoginRewardIcon.SetActive(active);
				UIMainControl.instance.RankFBLoginRewardIcon.SetActive(active);
				UIMainControl.instance.SettingFBLoginRewardIcon.SetActive(active);
				UIMainControl.instance.UpdatePlayerData();
			}
		}
		else
		{
			bool active = !FB.IsLoggedIn && !PlayerData.instance.IsFacebookLogin;
			UIIntro.instance.FBLoginRewardIcon.SetActive(active);
		}
	}

	private static void _CheckFirstLoginFacebook(Action onPopupClose = null)
	{
		// The first time, sets the flag, adds 3 Moonstone, saves, and shows a popup whose close
		// runs onPopupClose; later calls run onPopupClose at once. Setting and saving the flag
		// before the popup keeps the reward from being granted twice.
		if (!PlayerData.instance.IsFacebookLogin)
		{
			PlayerData.instance.IsFacebookLogin = true;
			PlayerData.instance.Moonstone += 3;
			PlayerData.SaveData();

			RefreshFBLoginRewardIconActive();

			// The popup text fills a localized template with the reward label followed by the
			// amount 3.
			UICommonPopup.Open(string.Format(Lean.LeanLocalization.GetTranslationText("l0127"),
				string.Format("{0} {1}", Lean.LeanLocalization.GetTranslationText("l0039"), 3)),
				(ok) => {
					UICommonPopup.Close();
					if (onPopupClose != null) onPopupClose();
				});
		}
		else
		{
			if (onPopupClose != null) onPopupClose();
		}
	}

	/// <summary>
	/// 정보 받아옴, 닉네임, 아바타
	/// </summary>
	/// <param name="onComplete"></param>
	public static void GetBaseInfo(Action<bool> onComplete = null, bool isLogin = false)
	{
		var param = new Dictionary<string, string>();
		// One /me call returns id, name, first_name, picture, and up to 200 friends with their
		// picture and name.
		param.Add("fields", "picture,friends.limit(200){picture,name},name,first_name");

		FB.API("/me", HttpMethod.GET, (IGraphResult result) => {
			if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
			{
				// Any missing key or wrong cast in the response lands in the catch, which logs out
				// and reports false.
				try
				{
					UserProfile local = new UserProfile();

					// 페이스 북의 고유 아이디을 써야함
					local.id = (string)result.ResultDictionary["id"];

					// 게임에서 쓸 이름을 넣어줌, 초기값은 페이스북 이름
					local.userName = (string)result.ResultDictionary["name"];

					Dictionary<string, object> pic = (Dictionary<string, object>)result.ResultDictionary["picture"];
					bool IsSilhouette = (bool)((Dictionary<string, object>)pic["data"])["is_silhouette"];
					// A silhouette picture yields a null URL, and the hash becomes -1 here instead
					// of a real hash.
					string imageURL = IsSilhouette ? null : (string)((Dictionary<string, object>)pic["data"])["url"];
					local.imageURL = imageURL;
					// 이미지 해시같은 경우는 파일 이름으로 들어가니까 패쓰를 나타내는 문자가 버그를 일으키지 않도록 해시만 따온다.
					local.imageURLhash = IsSilhouette ? -1 : imageURL.GetHashCode();

					// The local profile is replaced before friends are read, so everything after
					// this uses the new id.
					PlayerData.localuser = local;

					// The friend list is rebuilt from scratch on each call; without a friends key
					// it stays empty.
					PlayerData.friends = new List<UserProfile>();
					List<string> friendList = new List<string>();
					if (result.ResultDictionary.ContainsKey("friends"))
					{

						Dictionary<string, object> friends = (Dictionary<string, object>)result.ResultDictionary["friends"];
						List<object> friendData = (List<object>)friends["data"];

						foreach (var fd in friendData)
						{
							Dictionary<string, object> f = (Dictionary<string, object>)fd;
							friendList.Add((string)f["id"]);

							Dictionary<string, object> pic2 = (Dictionary<string, object>)f["picture"];
							IsSilhouette = (bool)((Dictionary<string, object>)pic2["data"])["is_silhouette"];
							imageURL = IsSilhouette ? null : (string)((Dictionary<string, object>)pic2["data"])["url"];

							PlayerData.friends.Add(new UserProfile
							{
								id = (string)f["id"],
								userName = (string)f["name"],
								imageURL = imageURL,
								// 이미지 해시같은 경우는 파일 이름으로 들어가니까 패쓰를 나타내는 문자가 버그를 일으키지 않도록 해시만 따온다.
								imageURLhash = IsSilhouette ? 0 : imageURL.GetHashCode(),
							});
						}
					}

					if (PlayerData.friends.Count > 0)
					{
						// The local id is appended so the progress request covers the player too;
						// FriendProgressUpdate skips it when reading the reply. With no friends,
						// no progress request is sent.
						friendList.Add(PlayerData.localuser.id);
						FriendProgressUpdate(friendList.ToArray());
					}

					//서버로 개인 플레이정보를 보내기전 마지막으로 서버에 보낸 사람의 아이디를 검사하여.
					//로컬의 아이디와 틀릴경우에는 서버 정보를 받아옴!
					//같다면 개인정보를 서버에 보내지 않고,
					//다르다면 로컬정보를 다시 서버에서 얻어옴.
					if (PlayerData.instance.lastFBUID != PlayerData.localuser.id || PlayerData.instance.lastFBUID == string.Empty)
					{
						// GetGameData runs alongside GetLeaderBoardInfo below, so onComplete can
						// fire before the cloud-restore popup is answered.
						GetGameData((success, gamedata) =>
						{
							if (success)
							{
								string message = string.Empty;
								if (PlayerData.instance.lastFBUID != PlayerData.localuser.id)
								{
									message = "l0145"; //페이스북ID가 다릅니다. \n클라우드 이어하기를 할까요?
								}
								else
								{
									message = "l0144"; //클라우드에 게임데이터가 있습니다.\n이어하기를 할까요? 
								}

								UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText(message),
									(isOk) =>
									{
										if (isOk)
										{
											// Resetting nextFriendProgressUpdate makes the first
											// FriendProgressUpdate after the restart query the
											// server rather than the cached list.
											nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
											// The cloud string is written through SaveFromCloud,
											// then loaded and saved locally before the intro scene
											// is reloaded.
											PlayerData.SaveFromCloud(gamedata);
											PlayerData.LoadData();        //불러오고,
											PlayerData.SaveData();        //다시 로컬에 저장하여 동기화함.
											if (isLogin)
											{
												_CheckFirstLoginFacebook(() => {
													RestartGame();
												});
											}
											else
											{
												RestartGame();
											}
						
										}
										else
										{
											//한번도 로그인 한적 없으면... 닫기
											if (PlayerData.instance.lastFBUID == string.Empty)
											{
												UICommonPopup.Close();
												if (isLogin)
												{
													_CheckFirstLoginFacebook();
												}
											}
											else //원래 로그인 한적 있으면.. 로그아웃 하고 다시 처음부터 해야 함
											{
												PlayerData.DeleteSaveData();    //로컬의 데이터를 날린다.

												PlayerData.LoadData();
												if (isLogin)
												{
													_CheckFirstLoginFacebook(() => {
														nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
														RestartGame();
													});
												}
												else
												{
													nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
													RestartGame();
												}
											}
										}

									});
							}
							else
							{
								//한번도 로그인 한적 없으면... 닫기
								if (PlayerData.instance.lastFBUID == string.Empty)
								{
									if (isLogin)
									{
										_CheckFirstLoginFacebook();
									}
								}
								else //원래 로그인 한적 있으면.. 로그아웃 하고 다시 처음부터 해야 함
								{
									// Reached when a stored id exists and GetGameData returned no
									// data; the local save is deleted and reloaded before
									// restarting.
									PlayerData.DeleteSaveData();    //로컬의 데이터를 날린다.

									PlayerData.LoadData();
									if (isLogin)
									{
										_CheckFirstLoginFacebook(() => {
											nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
											RestartGame();
										});
									}
									else
									{
										nextFriendProgressUpdate = UnbiasedTime.Instance.Now();
										RestartGame();
									}
								}
							}
						});
					}
					else
					{
						// Same account as last time: no cloud check, only the first-login reward
						// check.
						if (isLogin)
						{
							_CheckFirstLoginFacebook();
						}
					}

					// GetLeaderBoardInfo calls back true on each of its paths, so onComplete(true)
					// follows whenever the /me call succeeded and parsed.
					GetLeaderBoardInfo(success =>
					{
						if (success)
						{
							if (onComplete != null) onComplete(true);
						}
						else
						{
							if (onComplete != null) onComplete(false);
						}
					});
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					//잘못된 정보는 로그아웃
					FB.LogOut();

					if (onComplete != null)
						onComplete(false);
				}
			}
			else
			{
				// 1. 취소를 누르거나,  => 로그아웃
				// 2. 오류
				// 3. 페이스북 세션끊김
				FB.LogOut();

				if (onComplete != null)
					onComplete(false);
			}
		}, param);

	}

	private static void RestartGame()
	{
		// Destroys the current EventSystem, the intro's camera, canvas and root objects if
		// present, and the SingletonObject instance's object, then loads the intro scene so the
		// game rebuilds from freshly loaded PlayerData. lastUnlockLevelID is set to -1 before the
		// reload.
		if (EventSystem.current != null)
			GameObject.Destroy(EventSystem.current.gameObject);

		if (UIIntro.instance)
		{
			GameObject.Destroy(UIIntro.instance.GOCamera);
			GameObject.Destroy(UIIntro.instance.GOCanvas);
			GameObject.Destroy(UIIntro.instance.GOIntro);
		}

		GameObject.Destroy(SingletonObject.instance.gameObject);
		GameManager.lastUnlockLevelID = -1;
		Application.LoadLevel((int)SCENE_INDEX.INTRO);
	}

	/// <summary>
	/// 친구 리더보드 정보 받아옴.
	/// </summary>
	/// <param name="onComplete"></param>
	public static void GetLeaderBoardInfo(Action<bool> onComplete = null)
	{
		// With no friends, no server request is made and the callback gets true.
		if (PlayerData.friends.Count == 0)
		{
			if (onComplete != null)
				onComplete(true);
			return;
		}
		List<string> friends = new List<string>();
		PlayerData.friends.ForEach((f) =>
		{
			friends.Add(f.id);
		});

		//////페이스북 게임정보에서 친구닉네임, 친구사진, 해금스테이지 정보를 얻는다.
		Hashtable V_Param1 = new Hashtable();
		V_Param1.Add("fuids", friends.ToArray());

		// Sends all friend ids to the game server; every reply, including null and parse errors,
		// ends in onComplete(true), so callers cannot tell a failed fetch from a successful one.
		APIManager.instance.StartCoroutine(APIManager.RequestCo(APIManager.API_UserFriendsFBGetStage, V_Param1, (string r) =>
		{
			if (r == null)
			{
				if (onComplete != null)
					onComplete(true);
				return;
			}
			try
			{
				Hashtable V_Data = (Hashtable)JSON.JsonDecode(r);

				V_Data = (Hashtable)V_Data["RESDATA"];

				ArrayList V_Friends = (ArrayList)V_Data["friends"];

				int index = 0;

				foreach (var field in V_Friends)
				{
					RankData rank = new RankData();
					// index rises before use, so ranks are 1-based in the order the server lists
					// friends: the first entry gets rank 1.
					index++;
					string fbid = ((Hashtable)field)["fuid"].ToString();
					string etc = ((Hashtable)field)["etc"].ToString();
					int stage = int.Parse(((Hashtable)field)["stage"].ToString());
					int hiddenstage = int.Parse(((Hashtable)field)["hiddenstage"].ToString());
					// A positive hiddenstage selects the hidden-mode board keyed by that value;
					// otherwise the normal stage number keys it, matching the fields
					// UpdateHighScore sends.
					bool ishiddenmode = hiddenstage > 0;
					string score = ((Hashtable)field)["score"].ToString();
					float scoreFloat = 99f;
					float.TryParse(score, out scoreFloat);

					if (ishiddenmode)
					{
						rank = FBDataManager.instance.GetRank(hiddenstage, fbid, ishiddenmode);
					}
					else
					{
						rank = FBDataManager.instance.GetRank(stage, fbid, ishiddenmode);
					}

					// The fields are written into the object GetRank returns, which FBDataManager
					// then sorts and saves below.
					rank.fbid = fbid;
					rank.rank = index;
					rank.score = scoreFloat;
					rank.charid = etc;
				}

				// The player's own pending scores are queued before the board is sorted and saved.
				UpdateHighScore();
				FBDataManager.instance.UpdateSortRank();
				FBDataManager.SaveData();

				if (onComplete != null)
					onComplete(true);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				if (onComplete != null)
					onComplete(true);
			}
		}, null));
	}

	public static void GetTaggableFriends(Action<bool> onComplete = null)
	{
		// 비동기 콜백을 쌓는다
		if (onComplete != null)
			GetTaggableFriendCallbacks.Enqueue(onComplete);

		if (isGetTaggableFriendsRunning)
			return;

		isGetTaggableFriendsRunning = true;

		// 자신을 도울 의사가 있는 사람들( 초대한 기록이 없는 사람들 - apprequests 로 체크 가능할듯 ) + 이미 앱 (appfriends 로 체크 가능)

		string apiPath = "me/invitable_friends?limit=200";

		FB.API(apiPath, HttpMethod.GET, (IGraphResult result) =>
		{
			// The running flag is cleared before callbacks run, so a callback may start a new
			// fetch; its own callback, queued during the drain, is answered by this same loop.
			isGetTaggableFriendsRunning = false;
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
			{
				while (GetTaggableFriendCallbacks.Count > 0)
				{
					System.Action<bool> callback = GetTaggableFriendCallbacks.Dequeue();
					if (callback != null)
						callback(false);
				}
			}
			else
			{
				// noappfriends is replaced only on success; on failure the previous list stays.
				PlayerData.noappfriends.Clear();

				List<object> invidata = (List<object>)result.ResultDictionary["data"];
				foreach (var invitable in invidata)
				{
					Dictionary<string, object> inv = (Dictionary<string, object>)invitable;

					Dictionary<string, object> pic = (Dictionary<string, object>)inv["picture"];
					bool IsSilhouette = (bool)((Dictionary<string, object>)pic["data"])["is_silhouette"];
					string imageURL = IsSilhouette ? null : (string)((Dictionary<string, object>)pic["data"])["url"];
					// Silhouette pictures get hash 0 and a null URL.
					int hash = IsSilhouette ? 0 : imageURL.GetHashCode();

					UserProfile matchingFriend;
					if (!IsSilhouette)
					{
						matchingFriend = PlayerData.friends.Find((friend) =>
						{
							return friend.imageURLhash == hash;
						});
					}

					// Each invitable entry is added with selected and isAppFriend set to false.
					PlayerData.noappfriends.Add(new UserProfile
					{
						id = (string)inv["id"],
						userName = (string)inv["name"],
						imageURL = imageURL,
						imageURLhash = hash,
						selected = false,
						isAppFriend = false,
					});
				}

				while (GetTaggableFriendCallbacks.Count > 0)
				{
					System.Action<bool> callback = GetTaggableFriendCallbacks.Dequeue();
					if (callback != null)
						callback(true);
				}

			}

		});
	}

	public static void GetRequestAll(System.Action<bool> onComplete = null)
	{
		// When not logged in, false is returned at once without a request.
		if (FB.IsLoggedIn)
		{
			FB.API("me/apprequests", HttpMethod.GET, (IGraphResult result) =>
			{
				if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
				{
					if (onComplete != null)
						onComplete(false);
				}
				else
				{
					// currentRequests is cleared and refilled; only requests from known app
					// friends that carry a data field are kept.
					PlayerData.currentRequests.Clear();
					var apprequests = (List<object>)result.ResultDictionary["data"];

					foreach (var invitable in apprequests)
					{
						Dictionary<string, object> inv = (Dictionary<string, object>)invitable;
						Dictionary<string, object> from = (Dictionary<string, object>)inv["from"];
						System.DateTime createTime;
						if (!System.DateTime.TryParse((string)inv["created_time"], out createTime))
						{
							// An unparsable created_time falls back to a fixed early date, so such
							// a request rarely moves lastRequestDate.
							createTime = new DateTime(1999, 01, 01);
						}

						UserProfile matchingFriend = PlayerData.friends.Find((f) =>
						{
							return f.id == (string)from["id"];
						});

						if (matchingFriend != null && inv.ContainsKey("data"))
						{
							FBRequest fbrequest = new FBRequest();
							fbrequest.req_id = (string)inv["id"];
							fbrequest.data = (string)inv["data"];
							fbrequest.from = matchingFriend;
							fbrequest.createTime = createTime;

							PlayerData.currentRequests.Add(fbrequest);
							//최근 업데이트보다 새로운 업데이트가 있으면 뉴가 됨.
							if (PlayerData.lastRequestDate < createTime)
							{
								PlayerData.lastRequestDate = createTime;
								PlayerData.isNewGift = true;
							}

						}


					}

					if (onComplete != null)
						onComplete(true);
				}
			}, null);
		}
		else
		{
			if (onComplete != null)
				onComplete(false);
		}
	}

	public static void FriendProgressUpdate(string[] fuids)
	{
		if (FB.IsLoggedIn == false)        //로그인이 되지 않았으면 하지 않음.
			return;

		// Within the five-minute window set after a successful fetch, no request is sent; the map
		// is rebuilt from cached openLevel values and the world map icons refresh. This path runs
		// even when fuids is null.
		if (nextFriendProgressUpdate > UnbiasedTime.Instance.Now())
		{
			FriendProfressDict.Clear();
			PlayerData.friends.ForEach(user =>
			{
				if (user.openLevel > -1)
					FriendProfressDict[user.openLevel] = user;
			});


			int updateIndex = Mathf.Min(GameManager.maxStageData - 1, PlayerData.instance.openLevelCount);
			FriendProfressDict[updateIndex] = PlayerData.localuser;

			if (WorldMapController.instance)
				WorldMapController.instance.worldmap.UpdateActiveLevelIcon();
			return;
		}

		// Outside the window, a null list returns without touching the map.
		if (fuids == null)
		{
			return;
		}

		// The map is cleared before the request; if the reply is null it stays empty until the
		// next call.
		FriendProfressDict.Clear();

		Hashtable V_Param1 = new Hashtable();
		V_Param1.Add("fuids", fuids);
		// fuid carries the player's own id alongside the list.
		V_Param1.Add("fuid", PlayerData.localuser.id);

		APIManager.instance.StartCoroutine(APIManager.RequestCo(APIManager.API_UserFriendsFBGetProgress, V_Param1, (string r) =>
		{
			if (r == null)
			{
				return;
			}
			// Only a non-null reply pushes the next update five minutes ahead; a null reply leaves
			// the time as is, so the next call retries.
			nextFriendProgressUpdate = UnbiasedTime.Instance.Now().AddMinutes(5);
			Hashtable V_Data = (Hashtable)JSON.JsonDecode(r);

			V_Data = (Hashtable)V_Data["RESDATA"];

			ArrayList V_Friends = (ArrayList)V_Data["friends"];

			foreach (var field in V_Friends)
			{
				string fuid = ((Hashtable)field)["fuid"].ToString();

				if (fuid == PlayerData.localuser.id)
					continue;

				UserProfile user = PlayerData.friends.Find(p => p.id == fuid);

				if (user != null)
				{
					// ss is shifted down by one: ss 3 gives openLevel 2, and ss 0 gives -1, which
					// is kept off the map.
					user.openLevel = (int)((Hashtable)field)["ss"] - 1;

					if (user.openLevel > -1)
						FriendProfressDict[user.openLevel] = user;
				}
			}
			// The local user's level is clamped to the last stage index and written last,
			// overriding any friend at that level.
			int updateIndex = Mathf.Min(GameManager.maxStageData - 1, PlayerData.instance.openLevelCount);
			FriendProfressDict[updateIndex] = PlayerData.localuser;

			if (WorldMapController.instance)
				WorldMapController.instance.worldmap.UpdateActiveLevelIcon();
		}, null));
	}

	public static void GetGameData(Action<bool, string> callback)
	{
		// Calls back true with the cloud string only when RESDATA holds a non-empty gamedata; a
		// null reply, a missing key or an empty string all give false with null.
		Hashtable V_Param1 = new Hashtable();
		V_Param1.Add("fuid", PlayerData.localuser.id);

		APIManager.instance.StartCoroutine(APIManager.RequestCo(APIManager.API_UserGameinfo, V_Param1, (string tr) =>
		{
			if (tr == null)
			{
				if (callback != null)
					callback(false, null);
				return;
			}
			bool hasData = false;
			Hashtable V_Data = (Hashtable)JSON.JsonDecode(tr);

			V_Data = (Hashtable)V_Data["RESDATA"];
			string gamedata = null;
			if (V_Data.ContainsKey("gamedata"))
			{
				gamedata = (string)V_Data["gamedata"];

				if (!string.IsNullOrEmpty(gamedata))
				{
					hasData = true;
				}
				else
				{
					hasData = false;
				}
			}

			if (hasData)
			{
				if (callback != null)
					callback(true, gamedata);

			}
			else
			{
				if (callback != null)
					callback(false, null);
			}

		}, null));
	}

	public static void UpdateHighScore()
	{
		// Queues one rank upload per level status flagged needUpdate. The flag clears only when
		// that request's onComplete runs, so a level still pending is queued again if this runs
		// before the reply.
		var levelStatusList = PlayerData.instance.levelStatus;
		int levelStatusListCount = levelStatusList.Count;

		for (int i = 0; i < levelStatusListCount; i++)
		{

			LevelStatus levelstat = levelStatusList[i];

			if (levelstat.needUpdate == false)
				continue;
			int stage = 0;
			int hiddenStage = 0;

			// Exactly one of stage and hiddenStage is nonzero, and both are sent 1-based.
			// A hidden stage's chapteridx is already 1-based: chapteridx 2 gives hiddenstage 2
			// and stage 0. The leaderboard reader uses hiddenstage > 0 to tell the two apart.
			if (levelstat.chapteridx > -1)
			{
				hiddenStage = levelstat.chapteridx;
			}
			else
			{
				stage = levelstat.levelidx + 1;
			}

			// Sends the player id, stage or hiddenstage, clear time as score and charUID as etc,
			// the same fields GetLeaderBoardInfo reads back for friends.
			Hashtable V_HighScore = new Hashtable();
			V_HighScore.Add("fuid", PlayerData.localuser.id);
			V_HighScore.Add("stage", stage);
			V_HighScore.Add("hiddenstage", hiddenStage);
			V_HighScore.Add("score", levelstat.clearTime);
			V_HighScore.Add("etc", levelstat.charUID);
			RequestData V_Request = new RequestData();
			V_Request.api = APIManager.API_UserRankFBAdd;
			V_Request.data = V_HighScore;
			V_Request.onComplete = (string r) =>
			{
				// The lambda captures this iteration's levelstat, so each reply clears its own
				// entry.
				levelstat.needUpdate = false;
			};

			APIManager.instance.AddRequestQueue(V_Request);
		}

	}
}
