/*
 * Shows one hidden-stage entry in the summary scroller: its title, its star progress, its lock
 * state and up to four leaderboard pictures. SetData stores the index and redraws through
 * RefreshCellView, which the scroller may also call on recycled cells, so each refresh first
 * clears the old click listeners and pictures. Unlock checks compare the static
 * UISummary.ObtainStarCount with Unlock_value from this component's own hiddenDataRaw field.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Widgets;

public class UISummaryCellView : EnhancedScrollerCellView
{
    public hidden_table hiddenDataRaw;
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textStar;
    public UnityEngine.UI.Image[] userPics;

    public GameObject btnLock;
    public GameObject btnHiddenPlay;
    public GameObject bg;
    public GameObject bg_lock;

    /// <summary>
    /// Index into hiddenDataRaw.dataArray; the title and the leaderboard request both use this
    /// index plus one.
    /// </summary>
    int currentData;
    public void SetData(int data)
    {
        currentData = data;
        RefreshCellView();
    }
    public override void RefreshCellView()
    {
        // this function is called by the scroller when it wants to refresh the data
        // inside the cell view.  Here you can set what each element of your UI should
        // display for the data model represented by this cell.
        btnHiddenPlay.GetComponent<Button>().onClick.RemoveAllListeners();
        // The handler reads currentData at click time, so a recycled cell opens the stage it shows
        // now; currentLevelIdx is set to -1 before the READY dialog opens.
        btnHiddenPlay.GetComponent<Button>().onClick.AddListener(()=> {
            GameManager.currentDataIdx = currentData;
            GameManager.currentLevelIdx = -1;
            UIMainControl.instance.OpenDialog((int)DialogIndex.READY);
        });        
        textTitle.text = Lean.LeanLocalization.GetTranslationText("l0134")+" "+(currentData + 1).ToString();
        textStar.text = string.Format("{0}/{1}", UISummary.ObtainStarCount, hiddenDataRaw.dataArray[currentData].Unlock_value);

        // Entry 0 always shows the open background; any later entry shows it once the stars meet
        // the previous entry's Unlock_value. For example, with 30 stars and a previous threshold
        // of 25, the entry looks open even if its own threshold of 40 keeps play locked.
        if (currentData == 0)
        {
            bg.SetActive(true);
            bg_lock.SetActive(false);
        }
        else
        {
            if (UISummary.ObtainStarCount >= hiddenDataRaw.dataArray[Mathf.Max(0, currentData - 1)].Unlock_value)
            {
                bg.SetActive(true);
                bg_lock.SetActive(false);
            }
            else
            {
                bg.SetActive(false);
                bg_lock.SetActive(true);
            }
        }

        // The play button, unlike the background, depends on this entry's own threshold.
        if (UISummary.ObtainStarCount >= hiddenDataRaw.dataArray[currentData].Unlock_value)
        {
            btnHiddenPlay.SetActive(true);
            btnLock.SetActive(false);
        }
        else
        {
            btnHiddenPlay.SetActive(false);
            btnLock.SetActive(true);
        }

        // Pictures are hidden first so slots from the cell's previous use do not stay visible when
        // fewer ranks come back.
        foreach (Image item in userPics)
        {
            item.enabled = false;
        }
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            int i = 0;
            LeaderBoard leaderBoard = FBDataManager.instance.GetLeaderBoard(currentData + 1, true);
            foreach (var item in leaderBoard.rankList)
            {
                // Stops after four ranks, filling slots 0 to 3 in rank order; userPics needs at
                // least as many images as the ranks shown.
                if (i == 4)
                {
                    break;
                }
                UserProfile userProfile = null;
                
                if (item.fbid == PlayerData.localuser.id)
                {
                    userProfile = PlayerData.localuser;
                }
                else
                {
                    userProfile = PlayerData.friends.Find(fbf =>
                    {
                        if (fbf.id == item.fbid)
                        {
                            return true;
                        }
                        return false;
                    });
                }

                // A rank that matches neither the local user nor a friend still takes a slot, with
                // a picture requested for a null URL.
                if (userProfile != null)
                {
                    userPics[i].enabled = true;
                    userPics[i].sprite = WebImageCache.GetSprite(userProfile.imageURL, ref userPics[i]);                                                            
                }
                else
                {
                    userPics[i].enabled = true;
                    userPics[i].sprite = WebImageCache.GetSprite(null, ref userPics[i]);
                }
                i++;
            }
        }
    }

    public void OnClick()
    {
        // Jumps the world map to index times 20, the same 20-stage chapter size that UISummary
        // uses when it sums stars.
        WorldMapController.instance.worldmap.MoveTo(currentData*20);
    }
}
