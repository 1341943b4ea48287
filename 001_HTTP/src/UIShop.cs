using System;
using UnityEngine;
using Lean;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

/// <summary>
/// Shop list; the data comes from Init(items) and each cell is a CharacterItem.
/// </summary>
public class UIShop : MonoBehaviour, IEnhancedScrollerDelegate
{
    public UIShopCharacterItem itemPrefab;
    public RectTransform itemRoot;

    public EnhancedScroller scroller;

    Item[] characterItem;

    int itemCount;

    bool initComplete;

    public static UIShop instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Start()
    {
        scroller.Delegate = this;
        // Runs once; items given to Init after this are reloaded by Init itself.
        scroller.ReloadData();

        initComplete = true;
    }

    private void OnEnable()
    {
        if (initComplete)
        {
            // Moving to 1 and back to 0 makes the scroller take the position change and go to the
            // top.
            scroller.ScrollPosition = 1;
            scroller.ScrollPosition = 0;

            scroller.RefreshActiveCellViews();
        }
    }

    public void Init(Item[] items)
    {
        characterItem = items;
        // The count is cached here, so the item array must not change size without calling Init
        // again.
        itemCount = items.Length;
        if (initComplete)
            scroller.ReloadData();
    }

    void MakeItem(Item item)
    {
    }

    void MakeItem(CharacterItem item)
    {
    }

    #region Cell Event Handlers

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return itemCount;
    }

    // This function tells the scroller the size that each cell will be. Here we
    // specify a fixed single size which will be the same for every cell.
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 230f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        UIShopCharacterItem tempCell = scroller.GetCellView(itemPrefab) as UIShopCharacterItem;
        tempCell.name = "Cell " + dataIndex.ToString();
        // Every entry must really be a CharacterItem, or this cast throws.
        tempCell.SetData((CharacterItem)characterItem[dataIndex]);
        tempCell.transform.localPosition = Vector3.zero;

        return tempCell;
    }

    #endregion
}
