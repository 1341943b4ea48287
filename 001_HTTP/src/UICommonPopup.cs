/*
 * Drives one shared popup with two layouts: popup_1 with an OK button, and popup_2 with OK and
 * share buttons. Both use btnClose and one Animator. Awake stores the instance that every static
 * method uses, and Start hides the object. Open or Open2 fills in the text, plays the "open"
 * trigger and adds button listeners. Close removes those listeners, plays "close" and drops the
 * stored callback. VARewardPopup credits rewards, saves, and then shows the result through Open.
 */
using Lean;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class UICommonPopup : MonoBehaviour
{
	public static UICommonPopup instance;

	public GameObject popup_1;
	public Text message;
	public Button btnOK;
	public Button btnClose;

	public GameObject popup_2;
	public Text message2;
	public Button btnOK2;
	public Button btnShare;

	public Animator popupanim;

	public bool isOpen = false;

	private System.Action<bool> CompleteCallback;

	private void Awake()
	{
		instance = this;
		btnShare.onClick.AddListener(() => 
			{
				SoundManager.Instance.PlaySFX("3");
				shareText("점핑월드", "점핑월드 하고 문상 받아가자! https://play.google.com/store/apps/details?id=com.example.jumpingworld");
			});
	}

	public static void shareText(string subject, string body) 
	{
		// Builds an ACTION_SEND text/plain intent with subject and text extras, then starts it
		// from Unity's current activity through a "Share Via" chooser, using the Android Java
		// bridge.
		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
		
		intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject> ("setType", "text/plain");
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), subject);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), body);
		
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Via");
		currentActivity.Call ("startActivity", chooser);
	}


	public static void Open(string message, System.Action<bool> onCompleteOK = null)
	{
		instance.CompleteCallback = onCompleteOK;

		instance.popup_1.SetActive(true);
		instance.popup_2.SetActive(false);
		instance.gameObject.SetActive(true);
		instance.isOpen = true;
		instance.popupanim.SetTrigger("open");
		instance.message.text = message;
		// With a callback, the buttons only report true or false and leave closing to the caller.
		// Without one, either button closes the popup. Listeners keep adding up until Close
		// removes them.
		if (onCompleteOK != null)
		{
			instance.btnOK.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("3");
					onCompleteOK(true);
				});
			instance.btnClose.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("4");
					onCompleteOK(false);
				});
		}
		else
		{
			instance.btnOK.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("3");
					Close();
				});
			instance.btnClose.onClick.AddListener(() =>
				{
					SoundManager.Instance.PlaySFX("4");
					Close();
				});
		}
	}

	public static void Open2(string message, System.Action<bool> onCompleteOK = null)
	{
		// Same flow as Open, but popup_2 is shown and btnOK2 takes the place of btnOK; btnClose is
		// shared.
		instance.CompleteCallback = onCompleteOK;

		instance.popup_1.SetActive(false);
		instance.popup_2.SetActive(true);
		instance.gameObject.SetActive(true);
		instance.isOpen = true;
		instance.popupanim.SetTrigger("open");
		instance.message2.text = message;
		if (onCompleteOK != null)
		{
			instance.btnOK2.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("3");
					onCompleteOK(true);
				});
			instance.btnClose.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("4");
					onCompleteOK(false);
				});
		}
		else
		{
			instance.btnOK2.onClick.AddListener(() =>
				{
					SoundManager.Instance.PlaySFX("3");
					Close();
				});
			instance.btnClose.onClick.AddListener(() => 
				{
					SoundManager.Instance.PlaySFX("4");
					Close();
				});
		}
	}

	public static void Close(bool cancleCallback = false)
	{
		// When asked to cancel and a callback is stored, only that callback runs, with false, and
		// the method returns, leaving the closing to it.
		if (cancleCallback && instance.CompleteCallback != null)
		{
			instance.CompleteCallback(false);
			return;
		}

		instance.isOpen = false;
		instance.btnClose.onClick.RemoveAllListeners();
		instance.btnOK.onClick.RemoveAllListeners();
		instance.btnOK2.onClick.RemoveAllListeners();
		instance.popupanim.SetTrigger("close");
		instance.CompleteCallback = null;
	}

	public static void VARewardPopup(string placement, Dictionary<string, object>[] rewards)
	{
		string output = string.Empty;
		string item = string.Empty;
		int quantity = 0;
		for (int i=0;i< rewards.Length;i++)
		{
			if (rewards[i]["name"].ToString() == "MoonStone")
			{
				item = LeanLocalization.GetTranslationText("l0039");
				quantity = int.Parse(rewards[i]["quantity"].ToString());
				PlayerData.instance.Moonstone += quantity;
			}
			else if (rewards[i]["name"].ToString() == "Gold")
			{
				item = LeanLocalization.GetTranslationText("l0038");
				quantity = int.Parse(rewards[i]["quantity"].ToString());
				PlayerData.instance.Gold += quantity;
			}

			// Entries are joined with ", " after the first one. Two rewards of 5 and 100 give "A
			// 5, B 100", where A and B are the translated names. So output is empty only when
			// rewards has no entries.
			output = string.Format("{0}{1}{2} {3}", output, i == 0 ? string.Empty : ", ", item, quantity);
		}

		if (!string.IsNullOrEmpty(output))
		{
			PlayerData.SaveData();
			UICommonPopup.Open(string.Format(LeanLocalization.GetTranslationText("l0127"), output), (ok) =>
			{
				// Closes the popup, then refreshes whichever display exists, checking the main UI
				// before GameManager.
				UICommonPopup.Close();

				if (UIMainControl.instance)
				{
					UIMainControl.instance.UpdatePlayerData();
				}
				else if(GameManager.instance)
				{
					GameManager.instance.UpdateGoldText();
				}
			});
		}
	}

	void Start()
	{
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		instance = null;
	}
}
