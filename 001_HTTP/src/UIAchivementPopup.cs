/*
 * Shows queued notifications one at a time in a single animated popup, covering both unlocked
 * achievements and multiplayer invitations. Producers call AddQueue or OpenCustom statically. A
 * coroutine started in Start polls the queue and plays each entry in turn. Invitation entries are
 * told apart by carrying mpSprite as their icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GooglePlayGames;
using System.Collections.Generic;
using Lean;
public class UIAchivementPopup : MonoBehaviour
{
    public static UIAchivementPopup instance;
    
    public TMPro.TextMeshProUGUI achivementTopTitle;
    public TMPro.TextMeshProUGUI achivementTitle;
    public Image achivementIcon;

    public RectTransform popupRect;
    public Sprite mpSprite;
    public Animator popupAnim;

    /// <summary>
    /// Static, so entries queued while no popup exists wait for the next instance.
    /// completeQueueCount must move in step with the queue, because CheckQueue tests the counter
    /// rather than the queue.
    /// </summary>
    public static Queue<AchivementStatus> completeQueue = new Queue<AchivementStatus>();
    public static int completeQueueCount = 0;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        popupRect.gameObject.SetActive(false);
        StartCoroutine(CheckQueue());
    }

    public static void invitationDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept)
    {
        OpenCustom(invitation.Inviter.DisplayName);
    }

    /// <summary>
    /// Needs a live instance for mpSprite. The nickname is stored in Id because the entry has no
    /// raw data.
    /// </summary>
    public static void OpenCustom(string nickname)
    {
        AchivementStatus a = new AchivementStatus();
        a.Id = nickname;
        a.icon = instance.mpSprite;
        AddQueue(a);
        if (UIMultiplay.intance) UIMultiplay.intance.newInvitation.SetActive(true);
    }
    
    public static void AddQueue(AchivementStatus data)
    {
        completeQueue.Enqueue(data);
        completeQueueCount++;
    }

    private IEnumerator CheckQueue()
    {
        // While the queue is empty it is rechecked every half second. Otherwise entries play back
        // to back, and each waits for the previous one to finish.
        while (Application.isPlaying)
        {
            if (completeQueueCount > 0)
            {
                popupRect.gameObject.SetActive(true);
                yield return StartCoroutine(ShowUnlockAchivement());
            }
            else
            {
                popupRect.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.5f);
            }
            yield return 0;
        }
    }

    IEnumerator ShowUnlockAchivement()
    {
        float viewTime = 1f;

        completeQueueCount--;

        var data = completeQueue.Dequeue();

        achivementIcon.sprite = data.icon;
        // An achievement stays up for 1 second and, if the user is signed in, is reported to the
        // social platform as 100 percent complete. An invitation plays a sound and stays up for 3
        // seconds. Both then wait 0.3 seconds for the close animation.
        if (data.icon != mpSprite)
        {
            achivementTopTitle.text = LeanLocalization.GetTranslationText("achivement_message");
            achivementTitle.text = LeanLocalization.GetTranslationText(data.raw_data.Id + "_t");
            if (Social.localUser.authenticated)
            { 
                Social.ReportProgress(data.raw_data.Google_game_service_key, 100, success => { });
            }
        }
        else
        {
            SoundManager.Instance.PlaySFX("18");
            viewTime = 3f;
            achivementTopTitle.text = string.Format("[{0}] {1}", LeanLocalization.GetTranslationText("l0200"), data.Id);
            achivementTitle.text = LeanLocalization.GetTranslationText("l0190");
        }

        popupAnim.SetTrigger("open");

        yield return new WaitForSeconds(viewTime);

        popupAnim.SetTrigger("close");

        yield return new WaitForSeconds(0.3f);
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
