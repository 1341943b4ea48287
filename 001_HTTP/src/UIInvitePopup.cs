/*
 * Drives a Facebook friend-picker popup with two modes: Request, which lists app friends and
 * non-app friends together on tab 0 or app friends only on tab 1, and Invite, which lists only
 * non-app friends. Open fetches taggable friends, rebuilds the combined list, resets the tab,
 * preselects everybody and reloads the scroller. The scroller then pulls two profiles per row
 * through the delegate methods at the end. The OK button gathers up to 50 selected profiles that
 * FBDataManager.CanRequest accepts and hands their ids to RequestFriend or InviteFriend, which
 * send an FB.AppRequest and stamp each recipient with the current time before saving. Every static
 * entry point reaches the popup through the static instance set in Awake.
 */
#pragma warning disable 0168
using UnityEngine;
using UnityEngine.UI;
using Lean;
using EnhancedUI.EnhancedScroller;
using UnityEngine.EventSystems;
using EventDelegate = UnityEngine.EventSystems.EventTrigger.TriggerEvent;
using TMPro;
using Facebook.Unity;
using System.Collections.Generic;

public class UIInvitePopup : MonoBehaviour, IEnhancedScrollerDelegate
{
    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;

    public TextMeshProUGUI title;

    public EventTrigger toggleTab;
    public Toggle selectAll;

    public Button btnOK;
    public Button btnClose;

    public TextMeshProUGUI btnOKTitle;
    public GameObject[] tab;
    /// <summary>
    /// 0 shows currentFriendListAll and 1 shows PlayerData.friends; only Request mode ever leaves
    /// tab 0, and GetNumberOfCells, GetCellView, OnSelectAllInternal and the OK handler all branch
    /// on this value.
    /// </summary>
    private int currentTab;

    public Animator popupAnim;

    public REQUEST_TYPE currType;
    public static UIInvitePopup instance;
    public static List<UserProfile> currentList;
    public bool isOpen;
    /// <summary>
    /// Set at the end of Start; Open uses it to choose between an immediate scroller reload and one
    /// delayed by 0.1 seconds.
    /// </summary>
    private bool isInit = false;
    private bool isSelectdAll;
    /// <summary>
    /// Holds PlayerData.friends followed by PlayerData.noappfriends and is rebuilt after each
    /// successful friend fetch, so app friends come first on tab 0.
    /// </summary>
    private List<UserProfile> currentFriendListAll;
    /// <summary>
    /// True from Open until the friend fetch answers or Close runs; a second Open in that window
    /// returns at once.
    /// </summary>
    private bool waiting;

    private void Awake()
    {
        // Static members such as Open and Close reach the popup only through this field, and
        // OnDestroy clears it again.
        instance = this;
        scroller.Delegate = this;
        currentFriendListAll = new List<UserProfile>();

        var onToggleTab = new EventTrigger.TriggerEvent();
        var toggleTabEntry = new EventTrigger.Entry();

        toggleTabEntry.eventID = EventTriggerType.PointerDown;
        toggleTabEntry.callback = onToggleTab;
        // A pointer press on toggleTab flips between the two tabs, but only in Request mode and
        // only if no other handler has already marked the event used. The reload is needed because
        // both the row count and the row contents are read from currentTab.
        onToggleTab.AddListener((e) =>
        {
            if (!e.used && instance.currType == REQUEST_TYPE.Request)
            {
                if (currentTab == 0)
                {
                    tab[0].SetActive(false);
                    tab[1].SetActive(true);
                    currentTab = 1;
                    instance.scroller.ReloadData();
                }
                else
                {
                    tab[0].SetActive(true);
                    tab[1].SetActive(false);
                    currentTab = 0;
                    instance.scroller.ReloadData();
                }
            }
        });
        toggleTab.triggers.Add(toggleTabEntry);
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Rebuilds currentFriendListAll the same way Open does, but leaves the list untouched when the
    /// fetch fails and does not reload the scroller.
    /// </summary>
    void GetDataUpdate()
    {
        FacebookManager.GetTaggableFriends((success) =>
        {
            if (success)
            {
                currentFriendListAll.Clear();
                currentFriendListAll.AddRange(PlayerData.friends);
                currentFriendListAll.AddRange(PlayerData.noappfriends);
            }
        });
    }

    private void Start()
    {
        // OnSelectAll ignores changes that did not come from clicking this toggle, so when Open
        // sets isOn from code the selection is not applied here; Open calls OnSelectAllInternal
        // itself instead.
        selectAll.onValueChanged.AddListener(OnSelectAll);
        btnClose.onClick.AddListener(Close);
        btnOK.onClick.AddListener(() => {
            // In Request mode, app friends are taken from the combined list on either tab. Non-app
            // friends are taken only while tab 0 is showing, because tab 1 lists app friends
            // alone.
            if (instance.currType == REQUEST_TYPE.Request)
            {
                var selectedfriend = new List<string>();
                var selectedfriendProfile = new List<UserProfile>();
                int max = 0;

                foreach (var friend in currentFriendListAll)
                {
                    if (friend.selected)
                    {
                        if (friend.isAppFriend)
                        {
                            if (FBDataManager.CanRequest(friend))
                            {
                                selectedfriendProfile.Add(friend);
                                selectedfriend.Add(friend.id);
                                
                                // Pre-increment counts this friend before the test, so the loop
                                // stops right after the 50th accepted friend; unselected friends
                                // and those CanRequest rejects are not counted.
                                if (++max >= 50) break;
                            }
                            
                        }
                        else
                        {
                            if (currentTab == 0)
                            {
                                if (FBDataManager.CanRequest(friend))
                                {
                                    selectedfriendProfile.Add(friend);
                                    selectedfriend.Add(friend.id);
                                    
                                    if (++max >= 50) break;
                                }
                            }
                        }

                    }
                }

                if (selectedfriend.Count > 0)
                {
                    RequestFriend(selectedfriend,selectedfriendProfile);
                }
                else
                {
                    // Shown when no selected friend passed the checks; the second localized line
                    // follows a blank line inside a rich-text size tag, so it renders smaller.
                    var txt = Lean.LeanLocalization.GetTranslationText("l0148") + "\n\n<size=19>" + Lean.LeanLocalization.GetTranslationText("l0149") + "</size>";
                    UICommonPopup.Open(txt);
                }
            }
            else
            {
                // Invite mode reads PlayerData.noappfriends directly rather than the combined list
                // and applies the same limit: max is raised before the test, so the loop again
                // stops after the 50th accepted friend.
                var selectedfriendProfile = new List<UserProfile>();
                var selectedfriend = new List<string>();
                int max = 0;

                foreach (var friend in PlayerData.noappfriends)
                {
                    if (friend.selected)
                    {
                        if (FBDataManager.CanRequest(friend))
                        {
                            max += 1;
                            selectedfriendProfile.Add(friend);
                            selectedfriend.Add(friend.id);
                            if (max >= 50) break; // lim
                        }

                    }
                }

                if (selectedfriend.Count > 0)
                {
                    InviteFriend(selectedfriend);
                }
                else
                {
                    var txt = Lean.LeanLocalization.GetTranslationText("l0148") + "\n\n<size=19>" + Lean.LeanLocalization.GetTranslationText("l0149") + "</size>";
                    UICommonPopup.Open(txt);
                }
            }

        });
        isInit = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the request to the given ids. When the dialog was neither cancelled nor returned an
    /// error, it records a FriendRequest for every profile, all sharing one timestamp, then saves
    /// and tracks the event. Non-app friends are stamped under userName and app friends under id.
    /// The popup closes whether or not the request went through.
    /// </summary>
    public static void RequestFriend(List<string> selectedfriend, List<UserProfile> selectedfriendProfile)
    {
        FB.AppRequest(
            Lean.LeanLocalization.GetTranslationText("l0048"),
            selectedfriend,
            null,
            null,
            0,
            "request",
            Lean.LeanLocalization.GetTranslationText("l0047"),
            delegate (Facebook.Unity.IAppRequestResult result)
            {
                if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
                {
                    var currentTime = UnbiasedTime.Instance.Now();
                    //Stamp Request
                    foreach (var friend in selectedfriendProfile)
                    {
                        if (!friend.isAppFriend)
                        {
                            FBDataManager.instance.friendRequest.Add(new FriendRequest() { fbid = friend.userName, requestDate = currentTime });
                        }
                        else
                        {
                            FBDataManager.instance.friendRequest.Add(new FriendRequest() { fbid = friend.id, requestDate = currentTime });
                        }
                    }
                    FBDataManager.SaveData();
                    ValuePotionManager.TrackEvent("Facebook", "Request", "StampRequest", 0);
                }

                UIInvitePopup.Close();
            });
    }

    /// <summary>
    /// Works like RequestFriend, but stamps every recipient under the id string it was sent to and
    /// closes the popup only on success; after a cancel or an error the popup stays open.
    /// </summary>
    public static void InviteFriend(List<string> selectedfriend)
    {
        FB.AppRequest(
            Lean.LeanLocalization.GetTranslationText("l0052"),
            selectedfriend,
            null,
            null,
            0,
            null,
            Lean.LeanLocalization.GetTranslationText("l0051"),
            delegate (Facebook.Unity.IAppRequestResult result)
            {
                if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
                {
                    var currentTime = UnbiasedTime.Instance.Now();
                    //Stamp Request
                    foreach (var friend in selectedfriend)
                    {
                        FBDataManager.instance.friendRequest.Add(new FriendRequest() { fbid = friend, requestDate = currentTime });
                    }
                    FBDataManager.SaveData();
                    ValuePotionManager.TrackEvent("Facebook", "Request", "Invite", 0);

                    // The achievement log grows by the number of recipients before the check runs;
                    // inviting 7 friends adds 7 to ACC_INVITE_COUNT.
                    PlayerData.increaseAchivementLog(ACHIVEMENT_TYPE.ACC_INVITE_COUNT, selectedfriend.Count);
                    PlayerData.CheckAchivement(ACHIVEMENT_TYPE.ACC_INVITE_COUNT);
                    Close();
                }
            });
    }

    /// <summary>
    /// The waiting flag blocks a second Open until the friend fetch answers. Without a popup
    /// instance nothing opens.
    /// </summary>
    public static void Open(REQUEST_TYPE popupType = REQUEST_TYPE.Invite)
    {
        if (instance == null) return;
        if (instance.waiting) return;
        instance.waiting = true;
        // currType is set before the fetch starts, so the callback and any tab press during the
        // wait already see the new mode.
        instance.currType = popupType;
        FBDataManager.SortFriendByReqDate();
        FacebookManager.GetTaggableFriends((success) =>
        {
            // Cleared before the success test, so after a failed fetch the popup stays hidden and
            // a later Open can try again.
            instance.waiting = false;
            if (success)
            {
                instance.currentFriendListAll.Clear();
                instance.currentFriendListAll.AddRange(PlayerData.friends);
                instance.currentFriendListAll.AddRange(PlayerData.noappfriends);

                // The two branches differ only in whether toggleTab reacts to presses, whether the
                // "friend" child of tab[0] is visible and which localized label the OK button
                // gets. Both reset to tab 0 because currentTab keeps its value between openings.
                if (instance.currType == REQUEST_TYPE.Request)
                {
                    instance.toggleTab.enabled = true;
                    instance.tab[0].SetActive(true);
                    instance.tab[1].SetActive(false);
                    instance.tab[0].transform.Find("friend").gameObject.SetActive(true);
                    instance.currentTab = 0;

                    instance.gameObject.SetActive(true);
                    instance.btnOKTitle.text = Lean.LeanLocalization.GetTranslationText("l0008"); 
                    instance.isOpen = true;
                    instance.popupAnim.SetTrigger("open");

                    // default: all selected
                    instance.selectAll.isOn = true;
                    // Called directly because OnSelectAll filters out the isOn change above; this
                    // selects every profile of the current mode and refreshes the visible cells.
                    instance.OnSelectAllInternal(true);

                    if (instance.isInit)
                    {
                        instance.scroller.ReloadData();
                    }
                    else
                    {
                        // Before Start has set isInit, the reload is postponed 0.1 seconds through
                        // LeanTween instead of running in this frame.
                        LeanTween.delayedCall(0.1f, () => instance.scroller.ReloadData());
                    }
                }
                else
                {
                    instance.toggleTab.enabled = false;
                    instance.tab[0].SetActive(true);
                    instance.tab[1].SetActive(false);
                    instance.tab[0].transform.Find("friend").gameObject.SetActive(false);
                    instance.currentTab = 0;

                    instance.gameObject.SetActive(true);
                    instance.btnOKTitle.text = Lean.LeanLocalization.GetTranslationText("l0028");
                    instance.isOpen = true;
                    instance.popupAnim.SetTrigger("open");

                    // default: all selected
                    instance.selectAll.isOn = true;
                    instance.OnSelectAllInternal(true);

                    if (instance.isInit)
                    {
                        instance.scroller.ReloadData();
                    }
                    else
                    {
                        LeanTween.delayedCall(0.1f, () => instance.scroller.ReloadData());
                    }
                }
            }
        });
    }

    /// <summary>
    /// Leaves the object active and only fires the "close" animator trigger. Only non-app friends
    /// lose their selection here; app friends keep their selected flags until the next
    /// OnSelectAllInternal call.
    /// </summary>
    public static void Close()
    {
        if (instance != null)
        {
            instance.waiting = false;
            instance.isOpen = false;
            instance.popupAnim.SetTrigger("close");

            PlayerData.noappfriends.ForEach(noappfriend => 
            {
                noappfriend.selected = false;
            });
        }
    }

    public void OnSelectAll(bool isOn)
    {
        // Returns unless the event system's selected object is this toggle, that is, unless the
        // change came from the user clicking it.
        if (EventSystem.current.currentSelectedGameObject != selectAll.gameObject)
            return;

        OnSelectAllInternal(isOn);
    }

    /// <summary>
    /// Applies isOn to the list the current view draws from: the combined list on Request tab 0,
    /// PlayerData.friends on Request tab 1, and PlayerData.noappfriends in Invite mode. Profiles
    /// outside that list keep their flags.
    /// </summary>
    public void OnSelectAllInternal(bool isOn)
    {
        if (instance.currType == REQUEST_TYPE.Request)
        {
            if (currentTab == 0)
            {
                currentFriendListAll.ForEach(friends => friends.selected = isOn);

            }
            else
            {
                PlayerData.friends.ForEach(friends => friends.selected = isOn);
            }
        }
        else
        {
            PlayerData.noappfriends.ForEach(noappfriend => noappfriend.selected = isOn);
        }

        // Only cells that GetComponentsInChildren finds and that are flagged active redraw their
        // toggles.
        var cells = GetComponentsInChildren<UIInviteCellView>();
        foreach (var cell in cells)
        {
            if (cell.active)
                cell.UpdateToggle();
        }
    }

    void OnEnable()
    {
        // The reload runs only if the scroller itself is active and enabled at this point.
        if (scroller.isActiveAndEnabled)
        {
            scroller.ReloadData();
        }
    }

    #region EnhancedScrollerDelegate Implementation
    /// <summary>
    /// Two profiles share one row, so the row count rounds up: 5 profiles give CeilToInt(2.5) = 3
    /// rows, and 0 profiles give 0 rows.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        int count = 0;
        if (instance.currType == REQUEST_TYPE.Request)
        {
            if (currentTab == 0)
            {
                count = currentFriendListAll.Count;
            }
            else
            {
                count = PlayerData.friends.Count;
            }
        }
        else
        {
            count = PlayerData.noappfriends.Count;
        }
        return Mathf.CeilToInt(count / 2f);
    }

    /// <summary>
    /// Every row has the same fixed height of 92 units.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 92f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(cellViewPrefab) as UIInviteCellView;

        cellView.name = "Cell " + dataIndex.ToString();

        // Row dataIndex shows profiles 2*dataIndex and 2*dataIndex+1. With 5 profiles, row 2 gets
        // profile 4 on the left and null for the missing right-hand slot.
        var id = dataIndex * 2;
        if (instance.currType == REQUEST_TYPE.Request)
        {
            if (currentTab == 0)
            {
                UserProfile item1 = currentFriendListAll[id];
                UserProfile item2 = currentFriendListAll.Count > id + 1 ? currentFriendListAll[id + 1] : null;
                cellView.SetData(item1, item2);
            }
            else
            {
                UserProfile item1 = PlayerData.friends[id];
                UserProfile item2 = PlayerData.friends.Count > id + 1 ? PlayerData.friends[id + 1] : null;
                cellView.SetData(item1, item2);
            }
        }
        else
        {
            UserProfile item1 = PlayerData.noappfriends[id];
            UserProfile item2 = PlayerData.noappfriends.Count > id + 1 ? PlayerData.noappfriends[id + 1] : null;
            cellView.SetData(item1, item2);
        }

        cellView.transform.localPosition = Vector3.zero;

        return cellView;
    }
    #endregion
}
