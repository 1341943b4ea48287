/*
 * Runs the bonus box popup: it picks a reward row at random by weight, spins the box icon through
 * the candidates until it stops on that row, then shows the reward and a get button. StartAction
 * starts Open, which for the DailyPostLack type first runs checkDailyLack, a shaking box that
 * waits for a tap on the touch text. The picked row's Id is kept in decisionDataID. The get
 * button's listener, added once in Start, looks that Id up again to grant the reward, save and
 * call Close, which hides the popup and unloads unused assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using System;

using UnityEngine.EventSystems;
using Lean;

public class UIGiftBoxResult : MonoBehaviour
{
	public bonusbox_table bonusboxData;
	public List<GiftBoxReward> rewardlist;
	public GameObject root;

	public GameObject effect;

	public Image popupBG;


	List<bonusbox_tableData> bonusBoxDataList;


	public GameObject dailyRoot;

	public EventTriggerHandle TouchTextEvtTrigHandle;
	public Image box;
	public Image rewardIcon;
	public Sprite[] defaultIcon;
	public Sprite[] icons;
	public TextMeshProUGUI itemName;
	public Button getButton;

	UIGiftBoxType lastType;
	List<bonusbox_tableData> lastDataByType;
	string decisionDataID;

	float actionRate = 0.1f;
	float actionSpeed = 1f;

	void Awake() {
		// The rows are copied once here, and each Open filters this list by type.
		bonusBoxDataList = new List<bonusbox_tableData> (bonusboxData.dataArray);

		dailyRoot.gameObject.SetActive (true);
		TouchTextEvtTrigHandle.GetComponent<TextMeshProUGUI> ().raycastTarget = true;
	}

	IEnumerator Start() {
		getButton.onClick.AddListener (delegate() {
			bonusbox_tableData targetData = bonusBoxDataList.Find(
				delegate(bonusbox_tableData s) {
					return s.Id == decisionDataID;
				});

			// Only the moonstone, gold and stamp reward types grant anything; any other value
			// grants nothing, and the popup is still saved and closed.
			switch(targetData.Rewardtype)
			{
				case "moonstone":
				{
					PlayerData.instance.Moonstone += targetData.Value;
				}
				break;
				case "gold":
				{
					PlayerData.instance.Gold += targetData.Value;
				}
				break;
				case "stamp":
				{
					PlayerData.BuyPost( targetData.Value );
				}
				break;
			}
				
			SoundManager.Instance.PlaySFX("3", 1f);
			PlayerData.SaveData();
			UIMainControl.instance.UpdatePlayerData();
			PlayerData.instance.CheckDailyChanceTime = true;

			// facebook save
			if(Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn) {
				// The converted save data is uploaded only when Facebook is initialized and logged
				// in, and the request's completion callback does nothing.
				Hashtable paramHash = new Hashtable();
				paramHash.Add("fuid", PlayerData.localuser.id);
				paramHash.Add("data", PlayerData.ConvertSaveData());

				RequestData data = new RequestData();
				data.api = APIManager.API_UserFBSave;
				data.data = paramHash;
				data.onComplete = delegate(string r) {
				};
				APIManager.instance.AddRequestQueue(data);
			}

			Close();
		});

		dailyRoot.gameObject.SetActive (false);

		yield return 0;
		TextMeshProUGUI text = TouchTextEvtTrigHandle.GetComponent<TextMeshProUGUI> ();
		Color orgColor = text.color;

		// Pressing the touch text tweens it to red and to 1.3334 times its scale in 0.125 seconds,
		// and releasing tweens it back from wherever it is. Each press or release first cancels
		// the running tween on that object so the two tweens never overlap.
		TouchTextEvtTrigHandle.AddListner (delegate (BaseEventData s) {
			LeanTween.cancel( TouchTextEvtTrigHandle.gameObject);
			LeanTween.value( TouchTextEvtTrigHandle.gameObject, delegate(float norm) {
				text.color = Color.Lerp(orgColor, Color.red, norm);
				TouchTextEvtTrigHandle.transform.localScale = Vector3.Lerp( Vector3.one, Vector3.one + Vector3.one*0.3334f, norm);
			}, 0f, 1f, 0.125f).setEase(LeanTweenType.easeOutQuint);
		}, EventTriggerType.PointerDown );

		TouchTextEvtTrigHandle.AddListner (delegate (BaseEventData s) {
			LeanTween.cancel( TouchTextEvtTrigHandle.gameObject);
			LeanTween.value( TouchTextEvtTrigHandle.gameObject, delegate(float norm) {
				text.color = Color.Lerp(text.color, orgColor, norm);
				TouchTextEvtTrigHandle.transform.localScale = Vector3.Lerp( Vector3.one * TouchTextEvtTrigHandle.transform.localScale.x, Vector3.one, norm);
			}, 0f, 1f, 0.125f).setEase(LeanTweenType.easeOutQuint);
		}, EventTriggerType.PointerUp );
	}

	public void Close(){
		popupBG.enabled = false;

		root.SetActive (false);
		getButton.gameObject.SetActive (false);
		itemName.gameObject.SetActive (false);
		effect.SetActive (false);

		rewardIcon.sprite = null;
		Resources.UnloadUnusedAssets ();
	}

	public void StartAction(UIGiftBoxType type = UIGiftBoxType.General)
	{
		StartCoroutine (Open (type));
	}

	IEnumerator checkDailyLack() {
		SoundManager.Instance.PlaySFX("20", 1f);

		Color bgColor = Color.black;
		bgColor.a = 0.5f;
		popupBG.color = bgColor;

		bool isYieldPhase = false;

		dailyRoot.SetActive( true);
		// The click listener fires once: it sets the flag that ends the wait loop and removes
		// itself.
		TouchTextEvtTrigHandle.AddListner (delegate (BaseEventData s) {
			SoundManager.Instance.PlaySFX("32", 1f);

			isYieldPhase = true;

			TouchTextEvtTrigHandle.RemoveListner(EventTriggerType.PointerClick);
		}, EventTriggerType.PointerClick );


		CanvasGroup dailyRootCG = dailyRoot.GetComponent<CanvasGroup> ();
		dailyRootCG.alpha = 1f;

		Vector3 rotAngles = Vector3.zero;

		// Rocks the box between -2 and +2 degrees, ping-ponging until the tap.
		LeanTween.value (root.gameObject, delegate(float norm) {
			rotAngles.z = -2f + 4f * norm;
			root.transform.localRotation = Quaternion.Euler( rotAngles );
		}, 0f, 1f, 0.3334f).setEase (LeanTweenType.easeShake).setLoopPingPong().setOnComplete( delegate() {});

		while (!isYieldPhase) {
			yield return 0;
		}

		LeanTween.cancel (root.gameObject);

		// Euler angles come back in the range 0 to 360, so a tilt of 358 is read as -2 and the box
		// rotates the short way back to 0.
		float startRot = 180f < root.transform.localRotation.eulerAngles.z ? root.transform.localRotation.eulerAngles.z - 360f : root.transform.localRotation.eulerAngles.z ;
		LeanTween.value (root.gameObject, delegate(float norm) {
			rotAngles.z = Mathf.Lerp( startRot, 0f, norm);
			root.transform.localRotation = Quaternion.Euler( rotAngles );
		}, 0f, 1f, 0.25f);
		// The flag is reused: it is cleared here and set again when the fade finishes, so the
		// coroutine ends only after the text has faded out and the background has darkened from
		// half to full black over one second.
		isYieldPhase = false;

		LeanTween.value (gameObject, delegate(float norm) {
			dailyRootCG.alpha = 1f - norm;
			bgColor.a = 0.5f + norm*0.5f;
			popupBG.color = bgColor;
		}, 0f, 1f, 1f).setEase (LeanTweenType.easeInQuint).setOnComplete( delegate() {
			isYieldPhase = true;
		});
		while (!isYieldPhase) {
			yield return 0;
		}
	}

	IEnumerator Open(UIGiftBoxType type) {
		popupBG.enabled = true;

		Color bgColor = Color.black;
		bgColor.a = 0.003921569f;
		popupBG.color = bgColor;

		yield return new WaitForSeconds( 0.5f);

		lastType = type;

		// The starting icon is picked by the type's integer value, so defaultIcon needs an entry
		// for each type that is used.
		rewardIcon.sprite = defaultIcon[ (int)type ];

		root.SetActive (true);

		root.transform.GetComponent<RectTransform>().localScale = new Vector2( 0.1f, 0.1f);
		// Background music is silenced for the spin and restored four seconds after the reward is
		// shown.
		SoundManager.Instance.SetBGMVolume (0f);
		root.transform.localRotation = Quaternion.identity;
		LeanTween.scale ( root.GetComponent<RectTransform>(), new Vector2(1f,1f), 1f).setEase ( LeanTweenType.easeOutBack );

		if (type == UIGiftBoxType.DailyPostLack) {
			yield return StartCoroutine( checkDailyLack());
		}
		popupBG.color = Color.black;
			
		dailyRoot.SetActive( false);
		// Only rows whose Type is "dailypostlack" (for that type) or "general" (for every other
		// type) take part.
		lastDataByType = bonusBoxDataList.FindAll (
			delegate(bonusbox_tableData s) {
				return s.Type == ( type == UIGiftBoxType.DailyPostLack ? "dailypostlack": "general");
			});

		int listCount = lastDataByType.Count;
		for (int i = 0; listCount > i; ++i) {
			// Each row gets the sprite from icons whose name equals its Image; a row with no match
			// keeps the IconSprite it already had.
			for (int j = 0; j < icons.Length; ++j) {
				if (icons [j].name == lastDataByType [i].Image) {
					lastDataByType [i].IconSprite = icons [j];
					break;
				}
			}
		}

		actionRate = 0.2f;
		actionSpeed = 1f;

		// The winner is chosen before the list is reordered, so its Id is recorded and its index
		// is looked up again afterwards.
		int targetIdx = getListIdxByProb ();
		decisionDataID = lastDataByType [targetIdx].Id;



		lastDataByType.Shuffle ();
		targetIdx = lastDataByType.FindIndex (0, listCount, delegate(bonusbox_tableData s) {
			return s.Id == decisionDataID;
		});
		// Random.Range with ints excludes the upper bound, so the spin runs 5 or 6 full rounds
		// past the winner. For example, with 4 rows, the winner at 2 and 5 rounds, loopIndex is
		// 22, and 22 % 4 lands on 2.
		int loopIndex = targetIdx + UnityEngine.Random.Range (5, 7) * listCount;

		LeanTween.scale ( root.GetComponent<RectTransform>(), new Vector2(1f,1f), 1f).setEase ( LeanTweenType.easeOutBack );

		yield return new WaitForSeconds (1f);

		int listIdx = -1;
		LeanTween.value (gameObject, 0f, loopIndex, UnityEngine.Random.Range(5f, 7f)).setOnUpdate (delegate(float v) {
			// The icon and tick sound change only when the integer row changes, not on every tween
			// update.
			int rowIdx = (int)v % listCount;
			if(listIdx != rowIdx)
			{
				SoundManager.Instance.PlaySFX("8", 1f);
				rewardIcon.sprite = lastDataByType[rowIdx].IconSprite;
				listIdx = rowIdx;
			}
		}).setOnComplete ( delegate () {
			LeanTween.delayedCall(1f, delegate() {
				effect.SetActive( true);
				SoundManager.Instance.PlaySFX("9", 1f);
				LeanTween.scale ( root.GetComponent<RectTransform>(), new Vector2(1.5f,1.5f), 3f).setEase ( LeanTweenType.punch );

				string type_string = string.Empty;
				switch(lastDataByType[targetIdx].Rewardtype){
				case "moonstone":
					{
						type_string = LeanLocalization.GetTranslationText("l0039");
					}
					break;
				case "gold":
					{
						type_string = LeanLocalization.GetTranslationText("l0038");
					}
					break;
				case "stamp":
					{
						type_string = LeanLocalization.GetTranslationText("l0040");
					}
					break;
				}

				getButton.gameObject.SetActive( true);
				itemName.gameObject.SetActive( true);
				itemName.text = string.Format( LeanLocalization.GetTranslationText("l0127"), type_string + " " +lastDataByType[targetIdx].Value );

				LeanTween.delayedCall(4f, delegate() {
					SoundManager.Instance.SetBGMVolume (1f);
				});
			});
		}).setEase( LeanTweenType.easeOutQuad);
	}

	/// <summary>
	/// Weighted pick: it totals the Probability of all rows, then walks the cumulative shares until
	/// the random value falls below one. With weights 1 and 3, r = 0.5 passes 0.25 and stops at
	/// 1.0, returning 1. The final return covers r left above the last share by float rounding, and
	/// gives -1 for an empty list.
	/// </summary>
	int getListIdxByProb() {
		float r = UnityEngine.Random.value;
		int count = lastDataByType.Count;

		int totalProb = 0;
		for (int i = 0; count > i; ++i) {
			totalProb += lastDataByType [i].Probability;
		}

		float endProb = 0f;
		for (int i = 0; count > i; ++i) {
			endProb += lastDataByType [i].Probability / ( float)totalProb;
			if (r < endProb)
				return i;
		}
		return count - 1;
	}
}
