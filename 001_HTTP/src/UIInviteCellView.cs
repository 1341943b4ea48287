using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;

/// <summary>
/// One row of the friend picker, holding two friends (the second slot hides in the last row of an
/// odd list). A toggle selects its friend; a friend asked too recently cannot be selected.
/// </summary>
public class UIInviteCellView : EnhancedScrollerCellView
{
	public GameObject[] slots;
	public Image[] userPics;
	public TextMeshProUGUI[] userNames;
	public Toggle[] toggles;

	private UserProfile[] currentData = new UserProfile[2];

	void Awake()
	{
		for (int i = 0; i < toggles.Length; i++)
		{
			// A copy of the loop index for the listener.
			int idx = i;
			toggles[i].onValueChanged.AddListener((bool isOn) =>
			{
				if (currentData[idx] != null)
					currentData[idx].selected = isOn;
			});
		}
	}

	public void SetData(UserProfile user1, UserProfile user2)
	{
		currentData[0] = user1;
		currentData[1] = user2;
		RefreshCellView();
	}

	public override void RefreshCellView()
	{
		for (int i = 0; i < currentData.Length; i++)
		{
			UserProfile user = currentData[i];
			if (user == null)
			{
				slots[i].SetActive(false);
				continue;
			}

			slots[i].SetActive(true);
			userNames[i].text = user.userName;
			userPics[i].sprite = WebImageCache.GetSprite(user.imageURL, ref userPics[i]);
		}
		UpdateToggle();
	}

	/// <summary>
	/// Shows each friend's selected flag on its toggle; the flag is changed elsewhere (select all).
	/// </summary>
	public void UpdateToggle()
	{
		for (int i = 0; i < currentData.Length; i++)
		{
			UserProfile user = currentData[i];
			if (user == null)
				continue;

			toggles[i].interactable = FBDataManager.CanRequest(user);
			toggles[i].isOn = user.selected;
		}
	}
}
