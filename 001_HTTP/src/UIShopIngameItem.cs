/*
 * Shows one item in the in-game shop. Start looks up the item by itemID in Item.ItemDataBase,
 * fills the count and price labels, and wires the buy button. A premium post quantity is treated
 * as seconds and shown in days or hours. For moonstone and gold prices the button is interactable
 * only when the player holds enough. A cash purchase blocks UI input behind a native popup
 * background until the purchase callback re-enables it. Each successful purchase shows a popup and
 * refreshes the in-game shop and the gold text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Lean;

public class UIShopIngameItem : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the moonstone icon, 1 the cash icon and 2 the gold icon. This order differs from
    /// UIMainControl.unitSprite, which the lobby shop uses.
    /// </summary>
    public Sprite[] icons;
    public int itemID;
    public Button buyButton;
    public Image unitSprite;
    public TextMeshProUGUI priceText;
    public TextMeshProUGUI ItemCount;

    Item item;

    void Start ()
    {
        Init();
    }

    void Init()
    {
        // With no matching uid, Init returns before touching any label or the button.
        item = Item.ItemDataBase.Find(i=>(i.uid == itemID));
        if (item == null)return;
        if (ItemCount != null)
        {
            if (item.type == ItemType.PREMIUMPOST)
            {
                // The quantity is read as seconds. For example, 172800 gives "2" plus l0006 and
                // 7200 gives "2" plus l0043. TotalDays and TotalHours are doubles, so 129600 shows
                // 1.5.
                var span = System.TimeSpan.FromSeconds(item.qty);
                if (span >= System.TimeSpan.FromDays(1))
                {
                    ItemCount.text = span.TotalDays + " " + LeanLocalization.GetTranslationText("l0006");
                }
                else
                {
                    ItemCount.text = span.TotalHours + " " + LeanLocalization.GetTranslationText("l0043");
                }
            }
            else
            {
                ItemCount.text = item.qty.ToString();
            }
            
        }

        unitSprite.enabled = false;
        if (item.priceCash > 0)
        {
            unitSprite.sprite = icons[1];
            priceText.text = item.priceCashText;
            unitSprite.enabled = true;
        }
        else if(item.priceMoonstone > 0)
        {
            unitSprite.sprite = icons[0];
            priceText.text = item.priceMoonstone.ToString ();
            unitSprite.enabled = true;
            // The balance is read only when Init runs from Start.
            if (PlayerData.instance.Moonstone >= item.priceMoonstone)
            {
                buyButton.interactable = true;
            }
            else
            {
                buyButton.interactable = false;
            }
        }
        else if (item.priceGold > 0)
        {
            unitSprite.sprite = icons[2];
            priceText.text = item.priceGold.ToString();
            unitSprite.enabled = true;
            if (PlayerData.instance.Gold >= item.priceGold)
            {
                buyButton.interactable = true;
            }
            else
            {
                buyButton.interactable = false;
            }
        }

        buyButton.onClick.RemoveAllListeners();
        buyButton.onClick.AddListener(() =>
        {

            // Captured when clicked, so the callback re-enables the same EventSystem it disabled.
            EventSystem es = EventSystem.current;
            if (item.priceCash > 0)
            {
                // For cash only: input is blocked and nativePopupbg is shown, and the payment
                // callback undoes both.
                es.enabled = false;
                GameManager.instance.nativePopupbg.SetActive(true);
            }

            // POST and PREMIUMPOST share the l0040 label. Any other type leaves the label empty.
            string itemType = string.Empty;
            if (item.type == ItemType.GOLD) { itemType = LeanLocalization.GetTranslationText("l0038"); }
            else if (item.type == ItemType.POST) { itemType = LeanLocalization.GetTranslationText("l0040"); }
            else if (item.type == ItemType.MOONSTONE) { itemType = LeanLocalization.GetTranslationText("l0039"); }
            else if (item.type == ItemType.PREMIUMPOST) { itemType = LeanLocalization.GetTranslationText("l0040"); }

            // For PREMIUMPOST, both the cash callback and the result 0 path below show desc.
            int result = PlayerData.BuyItem(item, (payData) =>
             {
                 es.enabled = true;
                 GameManager.instance.nativePopupbg.SetActive(false);

                 // Reports the payment, saves locally, then queues the Facebook save when logged
                 // in.
                 APIManager.CashProductBuy(payData, item);
                 PlayerData.SaveData();

                 // save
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

                 // For example, a GOLD item with qty 100 and non-null payData shows the l0035
                 // text, a new line, the l0038 text and " 100".
                 string txt = (payData == null) ? LeanLocalization.GetTranslationText("l0036") : LeanLocalization.GetTranslationText("l0035")+ string.Format("\n{0} {1}",itemType,item.type == ItemType.PREMIUMPOST ? item.desc : item.qty.ToString());
                 UICommonPopup.Open(txt, null);

                 // The shop and the gold text are refreshed only when payData is non-null.
                 if (payData != null)
                 {
                     UIIngameShop.UpdateShop();
                     GameManager.instance.UpdateGoldText();
                 }
             });
            if (result == 0)        // 구매 가능
            {
                SoundManager.Instance.PlaySFX("5", 1);
                if (item.type == ItemType.PREMIUMPOST)
                {
                    string txt = LeanLocalization.GetTranslationText("l0035") + string.Format("\n{0} {1}", itemType, item.desc);
                    UICommonPopup.Open(txt, null);
                }
                else
                {
                    string txt = LeanLocalization.GetTranslationText("l0035") + string.Format("\n{0} {1}", itemType, item.qty);
                    UICommonPopup.Open(txt, null);
                }

                // Refreshes after a purchase that completed within BuyItem itself.
                UIIngameShop.UpdateShop();
                GameManager.instance.UpdateGoldText();

            }
            else if (result == 1)
            {
                // Results 1 to 3 only play a sound. Any other code does nothing.
                SoundManager.Instance.PlaySFX("4", 1);
            }
            else if (result == 2)
            {
                SoundManager.Instance.PlaySFX("4", 1);
            }
			else if (result == 3)
			{
				SoundManager.Instance.PlaySFX("4",1);
			}
        });
    }
}
