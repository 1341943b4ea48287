/*
 * Persistent app-wide object that handles the Back/Escape key, cheat detection and local reminder
 * notifications. Awake stores the instance, keeps the object across scenes and subscribes
 * ClosePopupNotPossible to the Android plugin event, which OnDestroy unsubscribes. Each Escape
 * release in Update closes the topmost open UI in a fixed priority order, falling back to a pause
 * toggle, the main menu or a quit prompt. Going to background or quitting schedules three
 * repeating notifications, and coming back to the foreground cancels them.
 */
using UnityEngine;
using Lean;
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine.Events;

public class SingletonObject : MonoBehaviour
{
	public static SingletonObject instance;
	void Awake()
	{
		instance = this;

		DontDestroyOnLoad( gameObject );

		DirectTapPluginAndroid.isQuitOnShowNotPossible += ClosePopupNotPossible;


    }

    void Start() {
        ObscuredCheatingDetector.StartDetection(OnCheating);
    }

    /// <summary>
    /// Called by the detector started in Start; it wipes the player's save before quitting.
    /// </summary>
    public void OnCheating() {
        PlayerData.DeleteSaveData();
        Application.Quit();
    }

    /// <summary>
    /// Shows the quit prompt, where OK quits and cancel closes it, and always returns false to the
    /// plugin event.
    /// </summary>
    public bool ClosePopupNotPossible(int cause)
    {
	    UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText("l0041"), delegate (bool isOk)
        {
	        if( isOk ) Application.Quit();
	        else UICommonPopup.Close( false );
        });

		return false;
    }

    void OnDestroy()
    {
    	DirectTapPluginAndroid.isQuitOnShowNotPossible -= ClosePopupNotPossible;
	    instance = null;
	}

	void Update()
	{
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			// EventSystem의 현재이벤트가 null인경우 리턴
			if( UnityEngine.EventSystems.EventSystem.current == null ) return;

			// The summary panel, common popup, invite popup and loading popup are checked first,
			// in that order, so only one thing closes per key press.
			if (UISummary.isPanelOpen)
			{
				UISummary.instance.OnClose();
			}
			else if( UICommonPopup.instance.isOpen )
			{
				UICommonPopup.Close( true );
			}
			else if( UIInvitePopup.instance.isOpen )
			{
				UIInvitePopup.Close();
			}
			else if ( UILoadingPopup.instance.isOpen )
			{
				UILoadingPopup.Close();
			}
			else if( UIMainControl.instance )
			{
				if( UIMainControl.instance.currentDialogs != null )
				{
					// While the multiplay UI is open, a dialog closes only if canClose allows it;
					// with no dialog open, Escape does nothing in that state.
					if (UIMultiplay.isOpen)
					{
						if( UIMultiplay.intance.canClose )
						{
							UIMainControl.instance.CloseDialog();
						}
					}
					else
					{
						UIMainControl.instance.CloseDialog();
					}

				}
				else if ( UIMultiplay.isOpen )
				{
				}
				else if ( Application.platform == RuntimePlatform.Android && Application.isEditor == false )
				{
					var finishScreen = new DirectTapPluginAndroid.FinishScreen();
					finishScreen.SetUseListener(true).SetNoWait(false).Show();
				}
				else
				{
					UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText("l0041"), delegate (bool isOk)
					{
						if (isOk) Application.Quit();
						else UICommonPopup.Close(false);
					});
				}
			}
			else if( GameManager.instance )
			{
				// Outside multiplay, Escape hides dialogs[3] if it is active, else toggles pause
				// during a game, else goes to the main menu when lastCurrDialogIDx is 0 or 2. In
				// multiplay it asks first and leaves only on OK.
				if (!GameManager.instance.isMultiPlayGame)
				{
					if (GameManager.instance.dialogs[3].activeInHierarchy)
					{
						GameManager.instance.dialogs[3].SetActive(false);
					}
					else if (GameManager.instance.isGameStarted)
					{
						if (GameManager.instance.isGamePause)
							GameManager.instance.OnPause(false);
						else
						{
							GameManager.instance.OnPause(true);
						}
					}
					else if (GameManager.instance.lastCurrDialogIDx == 0)
					{
						GameManager.instance.GotoMainMenu();
					}
					else if (GameManager.instance.lastCurrDialogIDx == 2)
					{
						GameManager.instance.GotoMainMenu();
					}
				}
				else
				{
					UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText("l0041"), delegate (bool isOK)
					{
						if (isOK)
						{
							GameManager.instance.GotoMainMenu();
						}
						// The popup is closed whether or not OK was chosen.
						UICommonPopup.Close(false);
					});
				}
			}
		}
	}

	public void OnApplicationPause(bool pause) {

        // Resuming cancels ids 1 to 3 so they do not fire while the app is in use.
        if (!pause)
        {
            LocalNotification.CancelNotification(1);
            LocalNotification.CancelNotification(2);
            LocalNotification.CancelNotification(3);
        }
        else {
            // Ids 1 to 3 get 3, 6 and 9 days plus a common 9 days, converted to whole seconds (3
            // days is 259200), with the title key l0001 and their own text keys.
            LocalNotification.SendRepeatingNotification(1,  (int)System.TimeSpan.FromDays(3).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0163"), Color.white);
            LocalNotification.SendRepeatingNotification(2,  (int)System.TimeSpan.FromDays(6).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0164"), Color.white);
            LocalNotification.SendRepeatingNotification(3,  (int)System.TimeSpan.FromDays(9).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0165"), Color.white);
        }
    }

    public void OnApplicationQuit() {
        // Quitting schedules the same three notifications as pausing, since no resume follows to
        // cancel them.
        LocalNotification.SendRepeatingNotification(1,  (int)System.TimeSpan.FromDays(3).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0163"), Color.white);
        LocalNotification.SendRepeatingNotification(2,  (int)System.TimeSpan.FromDays(6).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0164"), Color.white);
        LocalNotification.SendRepeatingNotification(3,  (int)System.TimeSpan.FromDays(9).TotalSeconds, (int)System.TimeSpan.FromDays(9).TotalSeconds, Lean.LeanLocalization.GetTranslationText("l0001"), Lean.LeanLocalization.GetTranslationText("l0165"), Color.white);
    }
}
