using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;

/// <summary>
/// Scroller cell for one event box entry. Cells are recycled, so every refresh rewrites all
/// visible state from UIReciveBox.eventData.
/// </summary>
public class UIEventBoxCell : EnhancedScrollerCellView
{
	public TextMeshProUGUI textTitle;
	public TextMeshProUGUI textDesc;
	public TextMeshProUGUI textDate;
	public Image image;
	public Button btnLink;
	public Button btnDelete;

	/// <summary>
	/// Index into UIReciveBox.eventData; it goes stale once a row is removed and is reset by
	/// SetData when the scroller reloads.
	/// </summary>
	private int currentData;

	void Awake()
	{
		btnLink.onClick.AddListener(OnClick);
		btnDelete.onClick.AddListener(OnDelete);
	}

	public void SetData(int data)
	{
		currentData = data;
		RefreshCellView();
	}

	public override void RefreshCellView()
	{
		CLEventData data = UIReciveBox.eventData[currentData];

		textTitle.text = data.title;
		textDesc.text = data.desc;
		textDate.text = data.date.ToString("yyyy.MM.dd");
		image.sprite = WebImageCache.GetSprite(data.imageURL, ref image);

		btnLink.interactable = !string.IsNullOrEmpty(data.linkURL);
		// The delete button shows only while the box is in delete mode.
		btnDelete.gameObject.SetActive(UIReciveBox.intance != null && UIReciveBox.intance.isDeleteMode);
	}

	public void OnClick()
	{
		CLEventData data = UIReciveBox.eventData[currentData];
		if (!string.IsNullOrEmpty(data.linkURL))
		{
			SoundManager.Instance.PlaySFX("3");
			Application.OpenURL(data.linkURL);
		}
	}

	public void OnDelete()
	{
		SoundManager.Instance.PlaySFX("4");
		UIReciveBox.eventData.RemoveAt(currentData);

		// Removing a row shifts the later indexes, so every cell is rebound.
		if (UIReciveBox.intance != null)
			UIReciveBox.intance.scroller.ReloadData();
	}
}
