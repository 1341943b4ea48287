/*
 * Shows one item in the lobby shop and rebuilds it on every OnEnable, so the labels reflect
 * current data each time the panel opens. The price icon comes from UIMainControl.unitSprite, and
 * a bonus label appears when priceBonus is positive. Unlike the in-game shop, the button is never
 * disabled by the player's balance. Results 1 to 3 instead offer to open the matching shop dialog.
 * Cash purchases block input behind UIMainControl's native popup background until the payment
 * callback runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Lean;

public class UIShopItem : MonoBehaviour 
{
	public int itemID;	
	public Button buyButton;
	public Image unitSprite;
	public TextMeshProUGUI priceText;
	public TextMeshProUGUI ItemCount;
    public TextMeshProUGUI bonusText;

    Item item;

    void OnEnable()
    {
        // With no matching uid, OnEnable returns and leaves the labels and button as they were.
        item = Item.ItemDataBase.Find(i=>(i.uid == itemID));
        if (item == null)return;
        if (ItemCount != null)
        {
            if (item.type == ItemType.PREMIUMPOST)
            {
                // The quantity is read as seconds and shown as days from one day upward, otherwise
                // as hours. For example, 86400 gives "1" plus l0006.
                var span = System.TimeSpan.FromSeconds(item.qty);
                if (span >= System.TimeSpan.FromDays(1))
                {
                    ItemCount.text = span.TotalDays + " " + LeanLocalization.GetTranslationText("l0006");
                }
                else
                {
                    ItemCount.text = span.TotalHours + " "+ LeanLocalization.GetTranslationText("l0043");
                }
            }
            else
            {
                // For example, qty 50 shows "x 50".
                ItemCount.text = "x "+ item.qty;
            }

        }

        // For example, priceBonus 20 shows "20% BONUS". Zero or below hides the label.
        if (item.priceBonus > 0)
        {
            bonusText.enabled = true;
            bonusText.text = item.priceBonus +"% BONUS";
        }
        else
        {
            bonusText.enabled = false;
        }

        unitSprite.enabled = false;
        // The first positive price wins, checked as cash, moonstone, gold. Sprite indices 0, 1 and
        // 2 match that order.
        if (item.priceCash > 0)
        {
            unitSprite.sprite = UIMainControl.instance.unitSprite[0];
            priceText.text = item.priceCashText;
            unitSprite.enabled = true;
        }
        else if(item.priceMoonstone > 0)
        {
            unitSprite.sprite = UIMainControl.instance.unitSprite[1];
            priceText.text = item.priceMoonstone.ToString ();
            unitSprite.enabled = true;
        }
        else if (item.priceGold > 0)
        {
            unitSprite.sprite = UIMainControl.instance.unitSprite[2];
            priceText.text = item.priceGold.ToString();
            unitSprite.enabled = true;
        }
        
        buyButton.onClick.RemoveAllListeners ();
		buyButton.onClick.AddListener (()=>
		{

            // Captured when clicked, so the callback re-enables the same EventSystem it disabled.
            EventSystem es = EventSystem.current;
            if (item.priceCash > 0)
            {
                es.enabled = false;
                UIMainControl.instance.nativePopupbg.SetActive(true);
            }

            // POST and PREMIUMPOST share the l0040 label. Any other type leaves it empty.
            string itemType = string.Empty;
            if (item.type == ItemType.GOLD) { itemType = LeanLocalization.GetTranslationText("l0038"); }
            else if (item.type == ItemType.POST) { itemType = LeanLocalization.GetTranslationText("l0040"); }
            else if (item.type == ItemType.MOONSTONE) { itemType = LeanLocalization.GetTranslationText("l0039"); }
            else if (item.type == ItemType.PREMIUMPOST) {  itemType = LeanLocalization.GetTranslationText("l0040"); }

            int result = PlayerData.BuyItem(item, (payData) =>
            {
                es.enabled = true;
                UIMainControl.instance.nativePopupbg.SetActive(false);
				
                // Reports the payment, saves locally, then queues the Facebook save when logged
                // in.
                APIManager.CashProductBuy(payData, item);
                PlayerData.SaveData();

                if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn)
                {
                    Hashtable d = new Hashtable();
                    d.Add("fuid", PlayerData.localuser.id);
                    d.Add("data", PlayerData.ConvertSaveData());
                    RequestData rd = new RequestData();
                    rd.api = APIManager.API_UserFBSave;
                    rd.data = d;
                    rd.onComplete = (r) => {

                    };
                    APIManager.instance.AddRequestQueue(rd);
                }

                // PREMIUMPOST shows the days/hours text built in OnEnable, so it relies on
                // ItemCount being assigned. Other types show the raw qty.
                string txt = (payData == null) ? LeanLocalization.GetTranslationText("l0036") : LeanLocalization.GetTranslationText("l0035")+ string.Format("\n{0} {1}",itemType,item.type == ItemType.PREMIUMPOST ? ItemCount.text : item.qty.ToString());
                UICommonPopup.Open(txt, null);
				// Player data refreshes after every callback, whatever payData holds.
				UIMainControl.instance.UpdatePlayerData();
            });
            if (result == 0)        // 구매 가능
            {
                SoundManager.Instance.PlaySFX("5", 1);
                if (item.type == ItemType.PREMIUMPOST)
                {
                    string txt = LeanLocalization.GetTranslationText("l0035") + string.Format("\n{0} {1}", itemType, ItemCount.text);
                    UICommonPopup.Open(txt, null);
                }
                else
                {
                    string txt = LeanLocalization.GetTranslationText("l0035") + string.Format("\n{0} {1}", itemType, item.qty);
                    UICommonPopup.Open(txt, null);
                }
                // Refreshes the lobby's player data after an immediate purchase.
                UIMainControl.instance.UpdatePlayerData();
            }
            else if (result == 1)
            {
                // Results 1, 2 and 3 format l0037 with l0038, l0040 or l0039. On confirmation they
                // open GOLDSHOP, POSTSHOP or SHOP.
                SoundManager.Instance.PlaySFX("4", 1);
				
                string txt = string.Format(LeanLocalization.GetTranslationText("l0037"), LeanLocalization.GetTranslationText("l0038"));
                UICommonPopup.Open(txt, (ok) =>
                {
                    if (ok) UIMainControl.instance.OpenDialog((int)DialogIndex.GOLDSHOP);
                    UICommonPopup.Close();
                });
            }
            else if (result == 2)
            {
                SoundManager.Instance.PlaySFX("4", 1);

				string txt = string.Format(LeanLocalization.GetTranslationText("l0037"), LeanLocalization.GetTranslationText("l0040"));
                UICommonPopup.Open(txt, (ok) =>
                {
                    if (ok) UIMainControl.instance.OpenDialog((int)DialogIndex.POSTSHOP);
                    UICommonPopup.Close();
                });
            }
            else if (result == 3)
            {
                SoundManager.Instance.PlaySFX("4", 1);
				
                string txt = string.Format(LeanLocalization.GetTranslationText("l0037"), LeanLocalization.GetTranslationText("l0039"));
                UICommonPopup.Open(txt, (ok) =>
                {
                    if (ok) UIMainControl.instance.OpenDialog((int)DialogIndex.SHOP);
                    UICommonPopup.Close();
                });
            }
			else
			{
				// Any other result code only plays the sound.
				SoundManager.Instance.PlaySFX("4",1);
			}
		});
	}
}
