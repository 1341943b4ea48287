/*
 * Shows achievements in an EnhancedScroller and acts as its delegate. A list of data indices is
 * re-sorted by each achievement's status and maps each row to its entry in PlayerData. Awake
 * registers the delegate and Start does the first reload. Later Init calls reload only once Start
 * has set isInit.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections.Generic;
using UnityEngine;

public class UIAchievement : MonoBehaviour, IEnhancedScrollerDelegate, IDialog
{
	public EnhancedScroller scroller;
	public EnhancedScrollerCellView cellViewPrefab;
	private bool isInit;

	private List<int> sortedIndices = new List<int>();

	private void Awake()
	{
		scroller.Delegate = this;
		reInitIndices();
	}

	private void reInitIndices()
	{
		sortedIndices.Clear();
		for (int i = 0; GameManager.achivementData.Length > i; ++i)
		{
			sortedIndices.Add(i);
		}
	}
	public void Init()
	{
		gameObject.SetActive(true);
		SortIndices();
		if (isInit)
		{
			scroller.ReloadData();
			scroller.ScrollPosition = 1f;
			scroller.ScrollPosition = 0f;
		}
	}

	private void Start()
	{
		isInit = true;
		// If the scroller is inactive, the reload runs after a 0.1 second delay instead.
		if (scroller.isActiveAndEnabled)
		{
			scroller.ReloadData();
		}
		else
		{
			LeanTween.delayedCall(0.1f,
				()=>
				{
					scroller.ReloadData();
				});
		}
	}
	
	public void SortIndices()
	{
		reInitIndices();
		sortedIndices.Sort(
			(int lhs, int rhs) =>
			{
				bool lhsUnlock = PlayerData.instance.achivementStatus[lhs].isUnLock;
				bool rhsUnlock = PlayerData.instance.achivementStatus[rhs].isUnLock;
				bool lhsAccecpt = PlayerData.instance.achivementStatus[lhs].isAcceptReward;
				bool rhsAccecpt = PlayerData.instance.achivementStatus[rhs].isAcceptReward;

				int lhsValue = lhs.CompareTo(rhs);
				// Status scores are -3 for unlocked and unclaimed, -1 for locked and unclaimed, 1
				// for unlocked and claimed, and 3 for locked and claimed. Ascending order lists
				// them in that order, and ties fall back to index order.
				int lhsStatus = (lhsUnlock ? -1 : 1) + (lhsAccecpt ? 2 : -2);
				int rhsStatus = (rhsUnlock ? -1 : 1) + (rhsAccecpt ? 2 : -2);
				int retValue = lhsStatus.CompareTo(rhsStatus);
				return retValue != 0 ? retValue : lhsValue;
			});
	}

	public void close()
	{
		scroller.ReloadData();
		gameObject.SetActive(false);
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return GameManager.achivementData.Length;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return 136;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		UIAchivementCellView cellView = scroller.GetCellView(cellViewPrefab) as UIAchivementCellView;
		cellView.name = "Cell " + dataIndex.ToString();

		// dataIndex is mapped through sortedIndices, so achivementStatus needs at least as many
		// entries as achivementData.
		cellView.SetData(PlayerData.instance.achivementStatus[sortedIndices[dataIndex]]);
		cellView.transform.localPosition = Vector3.zero;
		return cellView;
	}
}
