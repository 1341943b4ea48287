/*
 * Shows the Google Play Games buttons and opens their screens. Awake shows or hides the buttons by
 * platform. On Android, Update keeps checking the signed-in state while the intro is not showing,
 * and when that state changes it swaps the login button for the multiplay, achievements and
 * leaderboard buttons. Each button handler signs in first when needed and continues only on
 * success, recording Google Play login achievement progress and setting the auto-login flag.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.SocialPlatforms.GameCenter;

using UnityEngine.EventSystems;
using HighlightingSystem;

public class UIGoogle : MonoBehaviour {
	public Button achivement;
	public Button leaderboard;
	public Button login;

	public Button gamecenter;

	public Button multiplay;

	private GameObject goMultiplay;
	private GameObject goAchivement;
	private GameObject goLeaderboard;
	private GameObject goLogin;
	private GameObject goGameCenter;
	/// <summary>
	/// This is set only on Android, so the polling in Update runs there alone.
	/// </summary>
	bool isAndroid;
	bool laststate;

	void Awake() {
		goAchivement = achivement.gameObject;
		goLeaderboard = leaderboard.gameObject;
		goLogin = login.gameObject;
		goMultiplay = multiplay.gameObject;
		goGameCenter = gamecenter.gameObject;
		if (Application.platform == RuntimePlatform.Android) {
			goAchivement.SetActive (true);
			goLeaderboard.SetActive (true);
			goLogin.SetActive (true);
			goMultiplay.SetActive (true);
			goGameCenter.SetActive (false);
			isAndroid = true;
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			goAchivement.SetActive (false);
			goLeaderboard.SetActive (false);
			goLogin.SetActive (false);
			goGameCenter.SetActive (true);
		} else {
			goAchivement.SetActive (false);
			goLeaderboard.SetActive (false);
			goLogin.SetActive (false);
			goGameCenter.SetActive (false);
		}
	}

	// Use this for initialization
	void Start () {
		CheckButton (true);
	}

	// Update is called once per frame
	void Update () {
		if (UIMainControl.instance.isShowIntro == false && isAndroid == true) {
			CheckButton ();
		}
	}
	
	void CheckButton(bool isFirst = false){
		// Buttons are changed only when the authenticated state differs from the last one seen, or
		// when isFirst forces the first pass; laststate starts false.
		if (laststate != Social.localUser.authenticated || isFirst == true) {
			if (Social.localUser.authenticated == true) {
				goMultiplay.SetActive (true);
				goAchivement.SetActive (true);
				goLeaderboard.SetActive (true);
				goLogin.SetActive (false);
			} else {
				goMultiplay.SetActive (false);
				goAchivement.SetActive (false);
				goLeaderboard.SetActive (false);
				goLogin.SetActive (true);
			}
			laststate = Social.localUser.authenticated;
		}
	}

	public void OnMultiPlay(){
		// An unauthenticated user is signed in through the Play Games user. The multiplay dialog
		// opens only if that succeeds, and a failure does nothing.
		if (Social.localUser.authenticated == false) {
			((PlayGamesLocalUser)Social.localUser).Authenticate ((bool success) => {
				if (success == true) {
					PlayerData.isGPGSAutoLogin = true;
					PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);

					UIMainControl.instance.OpenDialog((int)DialogIndex.MULTIPLAY);
				}
			});
		} else {
			UIMainControl.instance.OpenDialog((int)DialogIndex.MULTIPLAY);
		}
	}

	public void OnLeaderboard(){
		// Follows the same sign-in path as multiplay; on success it sends login and leaderboard
		// analytics events before the leaderboard UI opens, while a user already signed in sends
		// only the leaderboard event.
		if(Social.localUser.authenticated == false){
			((PlayGamesLocalUser)Social.localUser).Authenticate((bool success) => {
				if (success == true) {
					PlayerData.isGPGSAutoLogin = true;
					PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);

					ValuePotionManager.TrackEvent ("Google", "Login", "Login", 0d);
					ValuePotionManager.TrackEvent ("Google", "Games", "Leaderboard", 0d);
					Social.ShowLeaderboardUI();
				}
			});
		}else{
			ValuePotionManager.TrackEvent ("Google", "Games", "Leaderboard", 0d);
			Social.ShowLeaderboardUI();
		}
	}

	public void OnAchivement(){
		// Mirrors the leaderboard flow, tagging the achievements screen as "Rank" in analytics.
		if(Social.localUser.authenticated == false){
			((PlayGamesLocalUser)Social.localUser).Authenticate((bool success) => {
				if (success == true) {
					PlayerData.isGPGSAutoLogin = true;
					PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);

					ValuePotionManager.TrackEvent ("Google", "Login", "Login", 0d);
					ValuePotionManager.TrackEvent ("Google", "Games", "Rank", 0d);
					Social.ShowAchievementsUI();
				}
			});
		}else{
			ValuePotionManager.TrackEvent ("Google", "Games", "Rank", 0d);
			Social.ShowAchievementsUI();
		}
	}

	public void OnLogin(){
		// Only signs in; success updates the same flags and achievement log as the other handlers.
		if (Social.localUser.authenticated == false) {
			((PlayGamesLocalUser)Social.localUser).Authenticate ((bool success) => {
				if (success == true) {
					PlayerData.isGPGSAutoLogin = true;
					PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY, 1);
					PlayerData.CheckAchivement(ACHIVEMENT_TYPE.LOGIN_GOOGLEPLAY);
				}
			});
		}
	}

	public void OnGameCenter(){
	}
}
