/*
 * Drives a sliding event-list panel backed by an EnhancedScroller, where the static eventData list
 * supplies the cell count and each cell is built from the prefab and given its index. OpenEventBox
 * is driven by a toggle group shared with other tabs. When the first tab opens, it slides the
 * panel in to x -488 and fades in the shared UISummary backdrop. When switching tabs, it swaps
 * only the list and the handle, and it slides everything back once no toggle is on.
 * UISummary.isPanelOpen is the shared flag that decides between opening and closing. Start assigns
 * the scroller delegate and hides the list until a tab opens it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Lean;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using TMPro;

public class UIReciveBox : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Shared by all instances; its Count is the cell count, and each cell receives only an index
    /// into it.
    /// </summary>
    public static List<CLEventData> eventData = new List<CLEventData>();

    public EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    public LeanLocalizedTMP titleLoc;
    public GameObject deleteBtn;

    bool isInit;
    public RectTransform handle;

    public ToggleGroup toggleGroup;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so other code sees null once this panel is destroyed.
    /// </summary>
    public static UIReciveBox intance;
    public bool isDeleteMode;
    void Awake()
    {
        intance = this;

        // The list is refreshed only for a Korean system language; for any other language the
        // handle that opens the panel is hidden.
        if(Application.systemLanguage == SystemLanguage.Korean)
        {
            Refresh();
        }
        else
        {
            handle.gameObject.SetActive(false);
        }
    }

    public void OnToggleDeleteMode()
    {
        isDeleteMode = !isDeleteMode;

        // Redraws the cells already on screen without reloading the data or moving the scroll
        // position.
        scroller.RefreshActiveCellViews();
    }

    void OnDestroy()
    {
        intance = null;
    }

    void Start()
    {
        scroller.Delegate = this;

        scroller.gameObject.SetActive(false);
    }

    public void Show(bool isShow)
    {
        // Slides the panel to x 0 when shown or to x 100 when hidden, over 0.2 seconds.
        if (isShow)
            LeanTween.move(GetComponent<RectTransform>(), new Vector2(0, 0), 0.2f);
        else
            LeanTween.move(GetComponent<RectTransform>(), new Vector2(100, 0), 0.2f);
    }

    public void OpenEventBox(bool isOn)
    {
        // With no toggle on, the whole panel closes; if the panel is already marked closed, there
        // is nothing to undo.
        if (!toggleGroup.AnyTogglesOn())
        {
            if (UISummary.isPanelOpen == false)
                return;

            deleteBtn.SetActive(false);
            UISummary.instance.CloseTutorial(false);
            // The backdrop is deactivated only after its fade to zero completes, so it stays
            // visible while fading.
            LeanTween.alpha(UISummary.instance.popupbg, 0, 0.5f).setOnComplete(() =>
            {
                UISummary.instance.popupbg.gameObject.SetActive(false);
            });

            LeanTween.moveX(handle, 30, 0.1f);
            UISummary.isPanelOpen = false;

            // Both scrollers are hidden only after the slide back has finished.
            LeanTween.move(GetComponent<RectTransform>(), Vector2.zero, 0.5f).setOnComplete(() =>
            {
                UIMessageBox.intance.scroller.gameObject.SetActive(false);
                UISummary.instance.scroller.gameObject.SetActive(false);
            });
        }
        else if (isOn)
        {
            // This tab was switched on, either from a closed panel or while switching from another
            // tab; in both cases the list is shown and reloaded.
            deleteBtn.SetActive(true);
            UISummary.instance.TutorialPopupUpdate("tuto016");
            LeanTween.moveX(handle, 9.4f, 0.1f);
            titleLoc.SetPhraseName("l0153");
            scroller.gameObject.SetActive(true);
            scroller.ReloadData();

            // The slide-in, backdrop and tutorial run only when no tab was open before, so
            // switching between tabs skips them.
            if (UISummary.isPanelOpen == false)
            {
                if (PlayerData.isSummaryTutorial)
                    UISummary.instance.OpenTutorial(false);

                UISummary.isPanelOpen = true;
                LeanTween.move(GetComponent<RectTransform>(), new Vector2(-488, 0), 0.5f);
                UISummary.instance.popupbg.gameObject.SetActive(true);
                LeanTween.alpha(UISummary.instance.popupbg, 0.5f, 0.5f);

                if(PlayerData.isNewEvent)
                {
                    PlayerData.isNewEvent = false;
                    UIMainControl.instance.UpdatePlayerData();
                }
            }
        }
        else
        {
            // This toggle went off while another toggle in the group is on, so only this tab's
            // list and handle are put away and the panel stays open.
            deleteBtn.SetActive(false);
            UISummary.instance.isMessageBoxOn = false;

            LeanTween.moveX(handle, 30, 0.1f);
            scroller.gameObject.SetActive(false);
        }
    }

    public void Refresh()
    {
        RequestUpdate();

        // Reloads only while the scroller is active; when it is hidden, the reload in OpenEventBox
        // or _Start loads the data later.
        if (scroller.isActiveAndEnabled)
            scroller.ReloadData();
    }

    void RequestUpdate()
    {
    }

    public void Init()
    {
        gameObject.SetActive(true);

        // Only after _Start has run is there a scroller state to reset back to the top; the first
        // Init runs _Start.
        if (isInit == true)
        {
            scroller.ScrollPosition = 0;
            scroller.RefreshActiveCellViews();
        }
        else
            _Start();
    }

    void _Start()
    {
        isInit = true;

        if (scroller.isActiveAndEnabled)
        {
            scroller.ReloadData();
        }
        else
        {
            // An inactive scroller is reloaded after a 0.1 second delay instead of immediately.
            LeanTween.delayedCall(0.1f, () =>
            {
                scroller.ReloadData();
            });
        }
    }

    public void close()
    {
        gameObject.SetActive(false);
    }


    #region Cell Event Handlers
    // This function returns the total number of cells needed in the scroller,
    // one for each event entry.
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return eventData.Count;
    }

    // This function tells the scroller the size that each cell will be. Here we
    // specify a fixed single size which will be the same for every cell.
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every cell has the same size along the scroll axis, so the content length is 117 times
        // eventData.Count; for example, 10 events give 1170.
        return 117f;
    }
    // This function returns the cell view to use at a given position in the
    // scroller.
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {

        UIEventBoxCell tempCell = scroller.GetCellView(cellViewPrefab) as UIEventBoxCell;
        tempCell.name = "Cell " + dataIndex.ToString();
        // The cell receives the data index, not an entry taken from eventData.
        tempCell.SetData(dataIndex);
        tempCell.transform.localPosition = Vector3.zero;


        return tempCell;
    }
    #endregion
}
