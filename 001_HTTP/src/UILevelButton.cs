/*
 * Shows one level button in a UI grid: the level number, a locked or unlocked background and up to
 * three stars. SetLevelID compares the level with PlayerData's open level count to choose between
 * locked, cleared and current, and SetLock and SetStar swap the sprites and toggle the images to
 * match.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILevelButton : MonoBehaviour, IPointerClickHandler
{
    public int levelID;
    public Image[] stars;
    public Image bg;
    public Image lvl_lock;
    public Text txtLevel;

    public Sprite[] spr_star;
    public Sprite[] spr_bg;

    public bool isLock;
    public RectTransform rectTransform;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// The label shows id + 1. With openLevelCount 5, id 7 is locked; id 3 is cleared and earns one
    /// star for each cleared mission among the first three; id 5 is the current level, shown
    /// unlocked with no stars.
    /// </summary>
    public void SetLevelID(int id)
    {
        levelID = id;
        txtLevel.text = (id + 1).ToString();

        var levelstatus = PlayerData.instance.GetLevelStatus(id);
        if(PlayerData.instance.openLevelCount < id)
        {
            //Lock
            SetLock(true);
        }
        else if(PlayerData.instance.openLevelCount > id)
        {
            //Clear
            SetLock(false);
            var cnt = ((levelstatus.mission[0].isClear) ? 1 : 0) + ((levelstatus.mission[1].isClear) ? 1 : 0) + ((levelstatus.mission[2].isClear) ? 1 : 0);
            SetStar(cnt);
        }
        else
        {
            SetLock(false);
            SetStar(0);
        }
    }

    /// <summary>
    /// Stars below scnt get spr_star[1] and the rest get spr_star[0]; scnt 2 fills stars 0 and 1
    /// and leaves star 2 empty.
    /// </summary>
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

    void SetLock(bool isLock)
    {
        this.isLock = isLock;
        if (isLock)
        {
            bg.sprite = spr_bg[0];
            lvl_lock.enabled = true;
            txtLevel.enabled = false;
            for (var i = 0; i < 3; i++)
            {
                stars[i].enabled = false;
            }
        }
        else
        {
            bg.sprite = spr_bg[1];
            lvl_lock.enabled = false;
            txtLevel.enabled = true;
            for (var i = 0; i < 3; i++)
            {
                stars[i].enabled = true;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }


}
