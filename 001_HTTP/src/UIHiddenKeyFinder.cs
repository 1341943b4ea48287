/*
 * A side indicator that slides in when the current hidden key level's map position is off screen
 * on its side, and slides out when it is on screen; tapping it moves the world map to that level.
 * A negative level means nothing is checked or moved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using TMPro;
using HighlightingSystem;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class UIHiddenKeyFinder : MonoBehaviour, IPointerDownHandler {
	public bool isLeft;
	public bool isShowing;
	float hideDirection;
	float yposition;
	
	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		if(PlayerData.instance.CurrentHiddenKeyLevel > -1){
			WorldMapController.instance.worldmap.MoveTo( PlayerData.instance.CurrentHiddenKeyLevel );
		}
	}

	void Awake(){
		if(Application.systemLanguage == SystemLanguage.Korean){
			yposition = -130f;
		}else{
			yposition = -10;
		}
	}
	
	// Use this for initialization
	IEnumerator Start () {
		hideDirection = isLeft ? -1f : 1f;
		
		// This is half the view width in world units, computed once, and map positions are
		// compared against it after subtracting the map offset.
		float cameraSize = Camera.main.orthographicSize * Camera.main.aspect;
		// Waits for the main menu to be ready before reading the world map.
		while (UIMainControl.instance.isReadyMainMenuControl == false) {
			yield return 0;
		}
		while (true) {
			if(PlayerData.instance.CurrentHiddenKeyLevel > -1){
				Vector3 pos = WorldMapController.instance.worldmap.levelPositionList[PlayerData.instance.CurrentHiddenKeyLevel];
				float checkPos = pos.x - WorldMapController.instance.worldmap.offset;
				if(checkPos < cameraSize && checkPos > -cameraSize){
					if(isShowing == true){
						Hide();
					}
				}else if(isLeft && checkPos < -cameraSize){
					if(isShowing == false){
						Show();
					}
				}else if(!isLeft && checkPos > cameraSize){
					if(isShowing == false){
						Show();
					}
				}
			}
			yield return 0;
		}
	}
	
	void Show(){		
		isShowing = true;
		LeanTween.cancel (gameObject);
		LeanTween.move (gameObject.GetComponent<RectTransform> (), new Vector3 (0f , yposition, 0f), 0.3f);
	}
	void Hide(){		
		isShowing = false;
		LeanTween.cancel (gameObject);
		// The hidden position is 130 units off to the indicator's side, for example -130 for the
		// left one.
		LeanTween.move (gameObject.GetComponent<RectTransform> (), new Vector3 (( hideDirection * 130f), yposition, 0f), 0.3f);
	}
}
