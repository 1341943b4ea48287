using UnityEngine;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine.UI;
using System;

/// <summary>
/// Side panel listing the hidden chapters through the EnhancedScroller, which calls back into this
/// class as its delegate.
/// </summary>
public class UISummary : MonoBehaviour,IEnhancedScrollerDelegate {

    public hidden_table hiddenDataRaw;
    public EnhancedUI.EnhancedScroller.EnhancedScroller scroller;
    public EnhancedScrollerCellView cellViewPrefab;
    public Lean.LeanLocalizedTMP titleLoc;
    public RectTransform handle;
    public ToggleGroup toggleGroup;

    // for tutorial,
    public RectTransform popupbg;
    public RectTransform tutorial;
    public TextMeshProUGUI tutorialText;
    public RectTransform tutorialPosition;

    // 하단 별갯수 칩터별 저장, 파라미터사용 않함
    static public int[] ChapterStat;
    static public int ObtainStarCount;

    bool isInit = false;
    public static UISummary instance;

    public static bool isPanelOpen = false;
    public bool isSummaryOn = false;
    public bool isMessageBoxOn = false;
    public bool isTutorialOpen = false;

    void Awake()
    {
        // Single live panel; OnDestroy clears it so other code never reaches a destroyed panel
        // through instance.
        instance = this;
        
    }

    private void OnDestroy()
    {
        instance = null;
    }
    void Start () {
        // The delegate has to be set before ReloadData, since reloading asks it for the cell count
        // and the cells.
        scroller.Delegate = this;
        SummaryUpdate();
        scroller.ReloadData();
        // The list stays hidden until the summary toggle turns on in OpenSummary.
        scroller.gameObject.SetActive(false);
    }

    public void OpenTutorial(bool fromGUI=false)
    {
        if (!isTutorialOpen)
        {
            isTutorialOpen = true;
            // The tutorial starts at zero scale on the anchor, then grows and moves at the same
            // time.
            tutorial.localScale = Vector3.zero;
            tutorial.position = tutorialPosition.position;
            tutorial.gameObject.SetActive(true);
            // The text is marked dirty again when the scale tween ends, so it rebuilds at full
            // size.
            tutorialText.SetAllDirty();
            LeanTween.scale(tutorial, Vector3.one, 0.3f)
                .setOnComplete(()=> {
                    tutorialText.SetAllDirty();
                });

            LeanTween.move(tutorial, new Vector3(-285, 6, 0), 0.3f)
                .setOnComplete(()=> {

                });
            if (fromGUI)
            {
                // Only a GUI call changes isSummaryTutorial, which OpenSummary reads to decide
                // whether to open the tutorial by itself.
                PlayerData.isSummaryTutorial = true;
            }
        }        
    }
    public void CloseTutorial(bool fromGUI = false)
    {
        if (isTutorialOpen)
        {
            isTutorialOpen = false;
            LeanTween.scale(tutorial, Vector3.zero, 0.2f);
            LeanTween.move(tutorial.gameObject, tutorialPosition.position, 0.3f)
                .setOnComplete(()=> {
                    // Deactivated only after the move ends, so the shrink stays visible.
                    tutorial.gameObject.SetActive(false);
                });
            if (fromGUI)
            {
                PlayerData.isSummaryTutorial = false;
            }
        }        
    }
    public void TutorialPopupUpdate(string key)
    {
        tutorialText.text= Lean.LeanLocalization.GetTranslationText(key);        
    }

    public void Show(bool isShow)
    {
        if (isShow)
        {            
            // Tweens still running on this object are cancelled first, so a quick show after a
            // hide never plays both moves at once.
            LeanTween.cancel(this.gameObject);
			LeanTween.move(this.GetComponent<RectTransform>(), new Vector2(0, 0), 0.2f); 
		}
        else
        {
            // Hiding also closes the tutorial and turns off every toggle in the group.
            OnClose();
            LeanTween.cancel(this.gameObject);
            LeanTween.move(this.GetComponent<RectTransform>(), new Vector2(100, 0), 0.2f);
        }
    }

    public void OnClose()
    {
        CloseTutorial(false);
        toggleGroup.SetAllTogglesOff();
    }
        

    public void OpenSummary(bool isOn)
    {
        // Switching from one toggle to another still leaves one on, so the whole panel closes only
        // when the last toggle goes off.
        if (!toggleGroup.AnyTogglesOn())
        {            
            if(isPanelOpen)
            {
                CloseTutorial(false);
                LeanTween.alpha(popupbg, 0, 0.5f).setOnComplete(()=> {
                    popupbg.gameObject.SetActive(false);
                });
                LeanTween.moveX(handle, 30, 0.1f);
                isPanelOpen = false;
                LeanTween.move(this.GetComponent<RectTransform>(), Vector2.zero, 0.5f)
                    .setOnComplete(()=> {
                        // Both lists are hidden only once the panel has finished sliding back.
                        UIMessageBox.intance.scroller.gameObject.SetActive(false);
                        instance.scroller.gameObject.SetActive(false);
                    });
            }            
            return;
        }

        if (isOn)
        {
            isSummaryOn = true;

            TutorialPopupUpdate("tuto013");
            LeanTween.moveX(handle, 9.4f, 0.1f);
            titleLoc.SetPhraseName("l0062");
            scroller.gameObject.SetActive(true);
            scroller.ReloadData();
            // Opening the list clears the new hidden stage marker.
            UIMainControl.instance.newHiddenStage.enabled = false;

            
            // The slide-in and background fade run only on the first open; switching tabs while
            // open leaves the panel where it is.
            if (!isPanelOpen)
            {     
                if (PlayerData.isSummaryTutorial)
                {
                    OpenTutorial();
                }
                                
                isPanelOpen = true;
                LeanTween.move(this.GetComponent<RectTransform>(), new Vector2(-488, 0), 0.5f);
                popupbg.gameObject.SetActive(true);
                LeanTween.alpha(popupbg, 0.5f, 0.5f);
                // The new chapter flag is cleared once the player has seen the panel, then the
                // main UI refreshes.
                if (PlayerData.isNewChapter)
                {
                    PlayerData.isNewChapter = false;
                    UIMainControl.instance.UpdatePlayerData();
                }
            }                        
        }
        else
        {
            isSummaryOn = false;
            LeanTween.moveX(handle, 30, 0.1f);
            scroller.gameObject.SetActive(false);

        }

    }

    /// <summary>
    /// Rebuilds stars per chapter and the total, then finds the last hidden chapter whose threshold
    /// is met. Chapters are 20 stages each: stage 45 is chapter 2, and a highest stage of 99 gives
    /// 5 chapter slots.
    /// </summary>
    public void SummaryUpdate()
    {
        int maxStage = 0;
        GameManager.stageData.ForEach(sd => {
            if (maxStage < sd.stageIdx)
            {
                maxStage = sd.stageIdx;
            }
        });

        int maxChapter = maxStage / 20;
        ChapterStat = new int[maxChapter+1];
        ObtainStarCount = 0;
        PlayerData.instance.levelStatus.ForEach(ls => {
            // Entries with a negative level index add no stars.
            if (ls.levelidx > -1)
            {
                int tempchapter = ls.levelidx / 20;
                int tempstar = 0;
                // One star per cleared mission, so each level gives 0 to 3. Every level needs at
                // least three missions.
                tempstar += (ls.mission[0].isClear == false) ? 0 : 1;
                tempstar += (ls.mission[1].isClear == false) ? 0 : 1;
                tempstar += (ls.mission[2].isClear == false) ? 0 : 1;
                ObtainStarCount += tempstar;
                // A level past the highest stage in stageData has no chapter slot. Its stars are
                // dropped here but are already in ObtainStarCount.
                try
                {
                    ChapterStat[tempchapter] += tempstar;                    
                }
                catch (Exception) { }
            }
        });

        // 숨겨진챕터 계산
        bool dataChanged = false;
        // -1 means no hidden chapter is unlocked. The chapter open before is kept to tell a new one.
        int prevOpenChapter = PlayerData.lastOpenChapter;
        PlayerData.lastOpenChapter = -1;
        // Runs before the loop reads Unlock_value.
        GameManager.CalcRequireStarHiddenStage(hiddenDataRaw);
        for (int i = 0; i < hiddenDataRaw.dataArray.Length; i++)
        {
            // The loop does not stop at the first unmet threshold: a newly met chapter stops it,
            // otherwise the highest index that is met wins.
            if (hiddenDataRaw.dataArray[i].Unlock_value <= ObtainStarCount)
            {
                PlayerData.lastOpenChapter = i;

                // new Chapter
                if (prevOpenChapter < i)
                {
                    dataChanged = true;
                    PlayerData.isNewChapter = true;
                    break;
                }
            }
        }

        // Mirrored into GameManager.
        GameManager.lastOpendHiddenStageIdx = PlayerData.lastOpenChapter;
        if (dataChanged)
        {
            PlayerData.SaveData();
        }
    }

    public void Init()
    {        
        gameObject.SetActive(true);

        // The scroll resets to the top only after _Start has set isInit.
        if (isInit)
        {
            scroller.ScrollPosition = 0;            
            scroller.RefreshActiveCellViews();            
        }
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

    #region EnhancedScroller Handlers
    /// <summary>
    /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
    /// </summary>
    /// <param name="scroller">The scroller that is requesting the data size</param>
    /// <returns>The number of cells</returns>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // One row per hidden chapter.
        return hiddenDataRaw.dataArray.Length;
    }

    /// <summary>
    /// This returns the size of the cell (height or width) that will be displayed. This is also used in Tweener calculations
    /// for jumping to a cell and E.g scrolling to a cell, so it makes sense that all the cells have the same size, but it doesn't
    /// have to be that way as long as what you return for this value is the actual size for the cell at the dataIndex.
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell size</param>
    /// <param name="dataIndex">The index of the cell that we want the view's size (height or width)</param>
    /// <returns></returns>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row gets the same size.
        return 92;
    }

    /// <summary>
    /// Gets the cell to be displayed. You can have numerous cell types, allowing variable cell sizes
    /// </summary>
    /// <param name="scroller">The scroller requesting the cell</param>
    /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
    /// <param name="cellIndex">The index of the list. This will likey be different from the dataIndex if the scroller is looping</param>
    /// <returns>The cell for the scroller to use</returns>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {        
        // first, we get a cell from the scroller by passing a prefab.
        // If the scroller finds one it can recycle it will do so, otherwise
        // it will create a new cell.
        UISummaryCellView cellView = scroller.GetCellView(cellViewPrefab) as UISummaryCellView;       
        cellView.name = "Cell " + dataIndex.ToString();

        // Rows are in reverse order. With 5 chapters, row 0 shows chapter 4 and row 4 shows
        // chapter 0.
        cellView.SetData(hiddenDataRaw.dataArray.Length - dataIndex-1);
        // A recycled cell may keep an old offset, so it is reset.
        cellView.transform.localPosition = new Vector3(0, 0, 0);
        // return the cell to the scroller
        return cellView;
    }
    #endregion
}
