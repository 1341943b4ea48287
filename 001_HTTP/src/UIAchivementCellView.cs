/*
 * Shows one achievement row in a recycled scroller list and lets the player claim its reward.
 * SetData stores the status object, and RefreshCellView redraws the row from it. The accept
 * handler registered in Awake reads that same stored status, so SetData must run before the button
 * is used. After a successful claim, the player data is refreshed and saved and the row is redrawn
 * in its claimed state.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Lean;
public class UIAchivementCellView : EnhancedScrollerCellView
{
    public Image icon;
    public TMPro.TextMeshProUGUI textTitle;
    public TMPro.TextMeshProUGUI textDesc;
    public Image imgRewardGold;
    public Image imgRewardStone;
    public Image imgRewardStamp;
    public TMPro.TextMeshProUGUI textReward;
    public GameObject imgComplete;
    public Button btnAccept;
    public TMPro.TextMeshProUGUI textAccept;
    
    void Awake()
    {
        btnAccept.onClick.AddListener(() =>
        {
            System.Action rewardAchivementHandler = () =>
            {
                // RewardAchivement reports whether the claim went through; if it did not, nothing
                // is updated or saved.
                if (PlayerData.RewardAchivement(currentData))
                {
                    UIMainControl.instance.UpdatePlayerData();
                    PlayerData.SaveData();
                    var t = transform.parent.parent.GetComponent<UIAchievement>();
                    RefreshCellView();
                }
            };

            // Asks for confirmation when the stamp reward would push the stamp total past
            // MAXIMUM_STAMP. For example, with a limit of 10, 8 stamps held and a reward of 3, 10
            // < 11, so the popup opens. The popup closes whether or not the player confirms.
            if (currentData.isUnLock && !currentData.isAcceptReward && GameManager.MAXIMUM_STAMP < PlayerData.instance.Post + currentData.raw_data.Stamp)
            {
                UICommonPopup.Open(LeanLocalization.GetTranslationText("l0136"), (bool isOK) =>
                {
                    if (isOK)
                    {
                        rewardAchivementHandler();
                    }
                    UICommonPopup.Close();
                });

            }
            else
            {
                rewardAchivementHandler();
            }
        });

    }

    private AchivementStatus currentData;

    public void SetData(AchivementStatus data)
    {
        currentData = data;

        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        btnAccept.gameObject.SetActive(true);

        var achivement = currentData;

        icon.sprite = achivement.icon;
        textTitle.text = LeanLocalization.GetTranslationText(achivement.raw_data.Id+"_t");
        textDesc.text = LeanLocalization.GetTranslationText(achivement.raw_data.Id);

        // All reward icons are hidden first. Because the row has a single reward text, only the
        // first positive reward in the order gold, stamp, stone is shown.
        imgRewardGold.enabled = false;
        imgRewardStone.enabled = false;
        imgRewardStamp.enabled = false;

        if (achivement.raw_data.Gold > 0)
        {
            imgRewardGold.enabled = true;
            textReward.text = achivement.raw_data.Gold.ToString();
        }
        else if (achivement.raw_data.Stamp > 0)
        {
            imgRewardStamp.enabled = true;
            textReward.text = achivement.raw_data.Stamp.ToString();
        }
        else if (achivement.raw_data.Stone > 0)
        {
            imgRewardStone.enabled = true;
            textReward.text = achivement.raw_data.Stone.ToString();
        }

        // There are three states. Unlocked and unclaimed shows an active button, claimed shows the
        // complete mark and hides the button, and locked shows a disabled button.
        if (achivement.isUnLock)
        {
            if (!achivement.isAcceptReward)
            {
                imgComplete.SetActive(false);
                btnAccept.gameObject.SetActive(true);
                textAccept.gameObject.SetActive(true);
                btnAccept.interactable = true;
            }
            else
            {
                imgComplete.SetActive(true);
                btnAccept.gameObject.SetActive(false);
                textAccept.gameObject.SetActive(false);
            }
        }
        else
        {
            imgComplete.SetActive(false);

            btnAccept.gameObject.SetActive(true);
            textAccept.gameObject.SetActive(true);
            btnAccept.interactable = false;
        }
    }
}
