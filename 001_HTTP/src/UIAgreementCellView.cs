/*
 * Scroller cell that shows one message string. SetData stores the message and redraws, so a later
 * RefreshCellView from the scroller reuses the stored text.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;

public class UIAgreementCellView : EnhancedScrollerCellView
{
	public Text contentText;

	private string currentMsg;
    public void SetData(string msg)
	{
		currentMsg = msg;
		this.RefreshCellView();
	}
	public override void RefreshCellView()
	{
		this.transform.localPosition = Vector3.zero;
		this.transform.localScale = Vector3.one;

		this.contentText.fontSize = 24;
		this.contentText.text = currentMsg;
	}
	
}
