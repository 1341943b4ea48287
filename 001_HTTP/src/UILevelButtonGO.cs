/*
 * Draws one level node on a sprite-based map and lets a friend's avatar on that node open the
 * friend-request popup. UpdateLevelIcon works out the lock state and star count from PlayerData,
 * then shows a friend's or the local user's picture and the hidden-key marker. A static field
 * remembers which node's request button is showing, so only one stays visible at a time. OnDespawn
 * returns the road attached to this node to LeanPool.
 */
using Lean;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;


public class UILevelButtonGO : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Shared by every node; any node's OnDestroy clears it.
    /// </summary>
    public static UILevelButtonGO currentShowRequestButtonObj;
    public int levelID;
    public SpriteRenderer[] stars;
    public SpriteRenderer bg;
    public SpriteRenderer lvl_lock;
    public TextMesh txtLevel;

    public Sprite[] spr_star;
    public Sprite[] spr_bg;
    public RoadMaker nextRoad;
    public Animator unlock;

    public bool isLock;

    public GameObject userPicFrame;
    public SpriteRenderer userPic;
    public Sprite userDefPic;
    public UserProfile currUser;
    public GameObject requestButton;
    public GameObject hiddenKeyGO;
    public Transform trans;

    void Awake()
    {
        trans = GetComponent<Transform>();
        userPicFrame.SetActive(false);
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        currentShowRequestButtonObj = null;
    }

    void Update()
    {

    }

    public void ShowUserPic(UserProfile user)
    {
        currUser = user;
        userPicFrame.SetActive(true);

        WebImageCache.GetSprite(user.imageURL, ref userPic);
    }

    public void HideUserPic()
    {
        userPicFrame.SetActive(false);
    }

    public void ShowHiddenKey(bool isShow)
    {
        hiddenKeyGO.SetActive(isShow);
        txtLevel.gameObject.SetActive(!isShow);
    }

    public void SetLevelID(int id)
    {
        levelID = id;

        UpdateLevelIcon();
    }


    public void UpdateLevelIcon()
    {
        txtLevel.text = (levelID + 1).ToString();

        var levelstatus = PlayerData.instance.GetLevelStatus(levelID);
        // The highest unlocked index is openLevelCount capped at maxStageData - 1, lowered by one
        // while lastUnlockLevelID is positive. Example: openLevelCount 10, maxStageData 100 and
        // lastUnlockLevelID 10 give 9, so level 10 shows locked, level 9 is the active node and
        // levels 0 to 8 show their stars.
        var maxUnLocked = Mathf.Min(PlayerData.instance.openLevelCount,GameManager.maxStageData - 1);
        if (GameManager.lastUnlockLevelID > 0) maxUnLocked -= 1;
        if (maxUnLocked < levelID)
        {
            //Lock
            SetLock(true);
        }
        else if (maxUnLocked > levelID)
        {
            //Clear
            SetLock(false);
            var cnt = ((levelstatus.mission[0].isClear) ? 1 : 0) + ((levelstatus.mission[1].isClear) ? 1 : 0) + ((levelstatus.mission[2].isClear) ? 1 : 0);
            SetStar(cnt);
        }
        else
        {
            //Active
            SetLock(false);
            // The active node counts its stars only if a status entry exists for it, meaning
            // levelStatusCount is above levelID; otherwise it shows none.
            if (PlayerData.instance.levelStatusCount <= levelID)
            {
                //currentLevel
                SetStar(0);
            }
            else
            {
                var cnt = ((levelstatus.mission[0].isClear) ? 1 : 0) + ((levelstatus.mission[1].isClear) ? 1 : 0) + ((levelstatus.mission[2].isClear) ? 1 : 0);
                SetStar(cnt);
            }
        }


        if (FacebookManager.FriendProfressDict.ContainsKey(levelID))
        {
            ShowUserPic(FacebookManager.FriendProfressDict[levelID]);
        }
        else
        {
            HideUserPic();
        }

        // Checked after the friend picture and against the unadjusted openLevelCount, so on that
        // level the local user's picture replaces any friend's.
        if (PlayerData.instance.openLevelCount == levelID)
        {
            ShowUserPic(PlayerData.localuser);
        }

        if (PlayerData.instance.CurrentHiddenKeyLevel == levelID)
        {
            ShowHiddenKey(true);
        }
        else
        {
            ShowHiddenKey(false);
        }



    }


    void SetStar(int scnt)
    {
        for (var i = 0; i < 3; i++)
        {
            if (i < scnt)
            {
                stars[i].sprite = spr_star[1];
            }
            else
            {
                stars[i].sprite = spr_star[0];
            }
        }
    }

    public void SetLock(bool isLock)
    {
        this.isLock = isLock;
        if (isLock)
        {
            bg.sprite = spr_bg[0];
            lvl_lock.enabled = true;
            // TextMesh is hidden through its Renderer, so the text object itself stays active.
            txtLevel.GetComponent<Renderer>().enabled = false;
            for (var i = 0; i < 3; i++)
            {
                stars[i].enabled = false;
            }
        }
        else
        {
            bg.sprite = spr_bg[1];
            lvl_lock.enabled = false;
            txtLevel.GetComponent<Renderer>().enabled = true;
            for (var i = 0; i < 3; i++)
            {
                stars[i].enabled = true;
            }
        }
    }

    public void animateUnLock()
    {
        SoundManager.Instance.PlaySFX("21");
        unlock.SetTrigger("action");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void ShowButton(bool isShow)
    {
        requestButton.SetActive(isShow);
    }

    /// <summary>
    /// Opens the invite popup in Request mode, hides this node's button and clears the record of
    /// the node whose button is showing.
    /// </summary>
    public void ClickRequestButton()
    {
        SoundManager.Instance.PlaySFX("3");
        UIInvitePopup.Open(REQUEST_TYPE.Request);
        ShowButton(false);
        currentShowRequestButtonObj = null;

    }

    /// <summary>
    /// Pressing the local user's own picture does nothing. For a friend, the button of the node
    /// recorded earlier is hidden when this node's button is about to appear; then this node is
    /// recorded and its button is toggled. With A's button open, pressing B hides A's and shows
    /// B's; pressing B again hides B's, but B stays recorded.
    /// </summary>
    public void ClickUserPic()
    {
        if(currUser.id != PlayerData.localuser.id)
        {
            SoundManager.Instance.PlaySFX("3");
            if (!requestButton.activeInHierarchy && currentShowRequestButtonObj)
            {
                currentShowRequestButtonObj.ShowButton(false);
            }
            currentShowRequestButtonObj = this;
            ShowButton(!requestButton.activeInHierarchy);
        }
    }

    public void OnDespawn()
    {
        if(nextRoad != null)
        {
            // nextRoad is cleared after the despawn, so a second OnDespawn call does nothing.
            LeanPool.Despawn(nextRoad.gameObject);
            nextRoad = null;
        }
    }
}
