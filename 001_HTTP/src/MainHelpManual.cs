/*
 * Popup that shows PresentBox only when the system language is Korean and keeps AcceptBtn disabled
 * for WaitAcceptBtn seconds. Once enabled, clicking the button destroys the popup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Assertions;

public class MainHelpManual : MonoBehaviour {

	public GameObject FreemoonstoneBox;
	public GameObject PresentBox;
	public Button AcceptBtn;

	public float WaitAcceptBtn = 3f;

	void Awake () {

		if (Application.systemLanguage == SystemLanguage.Korean) {			
			PresentBox.SetActive (true);
		} else {
			PresentBox.SetActive (false);
		}

		AcceptBtn.interactable = false;
		AcceptBtn.onClick.AddListener (() => {
			DestroyGO();
		});
	}

	//팝업 삭제
	public void DestroyGO(){
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Start runs after Awake, so this re-enables the button that Awake disabled.
	/// </summary>
	IEnumerator Start(){
		yield return new WaitForSeconds (WaitAcceptBtn);
		AcceptBtn.interactable = true;
	}
}
