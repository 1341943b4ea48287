/*
 * Shows a modal loading popup. Open displays a message with a spinner and disabled buttons;
 * SetComplete later swaps the spinner for the result and enables the buttons; Close or
 * CloseNoCheck plays the close animation. Everything goes through the static instance, so the
 * popup's Awake must have run before any of these calls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILoadingPopup : MonoBehaviour
{
    public static UILoadingPopup instance;

    public TextMeshProUGUI message;
    public Button btnOK;
    public Button btnClose;

    public GameObject loadingImg;
    public GameObject completeImg;


    public Animator popupanim;

    public bool isOpen;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        instance.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Each call adds fresh OK and close listeners, and only Close or CloseNoCheck removes them.
    /// With onCompleteOK, both buttons report to it (true for OK, false for close) and the popup
    /// stays up until the caller closes it; without it, both buttons close the popup.
    /// </summary>
    public static void Open(string message, System.Action<bool> onCompleteOK = null)
    {
        instance.gameObject.SetActive(true);
        instance.isOpen = true;
        instance.popupanim.SetTrigger("open");
        instance.message.text = message;
        instance.btnOK.interactable = false;
        instance.btnClose.interactable = false;
        instance.loadingImg.SetActive(true);
        instance.completeImg.SetActive(false);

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

    public static void SetComplete(string message, bool isSuccess = true)
    {
        instance.btnOK.interactable = true;
        instance.btnClose.interactable = true;
        instance.message.text = message;
        instance.loadingImg.SetActive(false);
        // The completion image appears only on success; on failure neither image shows.
        instance.completeImg.SetActive(isSuccess);
    }

    public static void Close()
    {
        // Until SetComplete makes the close button interactable, this call does nothing while
        // loading is shown; CloseNoCheck closes regardless.
        if (instance.btnClose.interactable)
        {
            instance.isOpen = false;
            instance.btnClose.onClick.RemoveAllListeners();
            instance.btnOK.onClick.RemoveAllListeners();
            instance.popupanim.SetTrigger("close");
        }
    }
    public static void CloseNoCheck()
    {
        instance.isOpen = false;
        instance.btnClose.onClick.RemoveAllListeners();
        instance.btnOK.onClick.RemoveAllListeners();
        instance.popupanim.SetTrigger("close");
    }

}
