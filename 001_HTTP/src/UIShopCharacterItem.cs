/*
 * Drives one cell of a scrolling character shop list. SetData stores a CharacterItem and its
 * sprite, and both SetData and the scroller's RefreshCellView rebuild the cell through Init. Init
 * compares the item with PlayerData and picks one of four states: in use, owned, locked or
 * buyable. It then sets up the single buy button for that state. The animator trigger Init picks
 * is fired later from LateUpdate. A successful purchase saves data, queues a Facebook save when
 * logged in, and runs a buy animation that blocks input until the open state is reached, then
 * rebuilds the cell again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Lean;

public class UIShopCharacterItem : EnhancedScrollerCellView 
{
	public int itemID;	
	public Image characterImage;
	public Button buyButton;
	public Image unitSprite;
	public Image useImage;
	public TextMeshProUGUI priceText;
    public TextMeshProUGUI itemDesc;
    public Image imgLock;
    public GameObject noHave1;
    public GameObject noHave2;
    public GameObject attribute;

    /// <summary>
    /// Set only by SetData. Init dereferences it, so SetData must run before the scroller calls
    /// RefreshCellView.
    /// </summary>
    public CharacterItem item;
	/// <summary>
	/// Cached from item.itemImage in SetData, so RefreshCellView reuses it without touching the
	/// item's image again.
	/// </summary>
	public Sprite characterSprite = null;

    /// <summary>
    /// Trigger name chosen by Init: "open" by default, "nohave" for any character the player does
    /// not own. LateUpdate consumes it.
    /// </summary>
    public string currentAnimTrigger;
    
	private Animator animator;
    
	/// <summary>
	/// Set by Init and cleared by LateUpdate after the trigger fires, so each rebuild sends the
	/// trigger once. If Init runs several times before LateUpdate, only the last trigger chosen is
	/// sent.
	/// </summary>
	private bool isInitFrame;

    private void Awake()
    {
        // Fetched in Awake so it exists before Init's trigger reaches LateUpdate and before
        // BuyAnimate uses it.
        animator = this.GetComponent<Animator>();
    }

    void Start () 
	{
		
	}

    private void OnEnable()
    {

    }
    
	public void SetData(CharacterItem itemData)
	{
		item = itemData;
		characterSprite = item.itemImage;
		Init();
	}

	/// <summary>
	/// Called by the scroller when a cell view is reused or refreshed; rebuilds from the stored
	/// item and sprite.
	/// </summary>
	public override void RefreshCellView()
	{
		Init();
	}

	private void Init()
	{
        isInitFrame = true;
        currentAnimTrigger = "open";

        // Hides every state-specific visual first, so a reused cell shows nothing left over from
        // the character it showed before.
        unitSprite.enabled = false;
		useImage.gameObject.SetActive(false);
        noHave1.SetActive(false);
        noHave2.SetActive(false);

        bool isUse = PlayerData.instance.currentCharUID == item.uid;
        characterImage.sprite = characterSprite;
        // The description always starts with the health line. An itemSaleIdx from 1 to 4 appends
        // one of four item sprite tags with "50%", other positive values append nothing, and zero
        // or below appends a space.
        itemDesc.text = "<sprite name=hp> x " + item.health +"\n";
        imgLock.enabled = false;
        attribute.SetActive(true);
        if (item.itemSaleIdx > 0)
        {
            if (item.itemSaleIdx == 1)
            {
                itemDesc.text += "<sprite name=item_slow> 50%";
            }
            else if (item.itemSaleIdx == 2)
            {
                itemDesc.text += "<sprite name=item_dash> 50%";
            }
            else if (item.itemSaleIdx == 3)
            {
                itemDesc.text += "<sprite name=item_shield> 50%";
            }
            else if (item.itemSaleIdx == 4)
            {
                itemDesc.text += "<sprite name=item_jump> 50%";
            }
        }
        else
        {
            itemDesc.text += " ";
        }
        // The checks run in a fixed order: in use beats owned, and owned beats unlocked. Only
        // characters in neither list reach the unlock logic.
        if (isUse)
		{
			SetUseButton();
            
        }
        else if (PlayerData.instance.HaveCharactor.Exists(i=>i == item.uid))	// 구매 했을 경우
        {
            SetSelectButton();

        }
        else
        {
            // An unlockType of SHOP means the character needs no unlock and can be bought
            // straight away.
            if (item.unlockType != UNLOCK_TYPE.SHOP)
            {
                // A locked character gets no buy button and shows the lock icon. Its description
                // is replaced by two localized lines followed by item.unlockValue.
                if (!PlayerData.instance.UnlockCharactor.Exists(i => i == item.uid))
                {
                    noHave1.SetActive(true);
                    noHave2.SetActive(true);
                    currentAnimTrigger = "nohave";

                    buyButton.gameObject.SetActive(false);
                    useImage.gameObject.SetActive(false);
                    imgLock.enabled = true;
                    itemDesc.text = "<size=23>" + LeanLocalization.GetTranslationText("l0146") + "\n" + LeanLocalization.GetTranslationText("l0022")+" " + item.unlockValue +"</size>";
                    attribute.SetActive(true);
                }
                else
                {
                    // Unlocked but not yet owned: same "nohave" look as a shop character, with a
                    // buy button.
                    noHave1.SetActive(true);
                    noHave2.SetActive(true);
                    currentAnimTrigger = "nohave";
                    SetBuyButton();
                }
            }
            else
            {
                noHave1.SetActive(true);
                noHave2.SetActive(true);
                currentAnimTrigger = "nohave";
                SetBuyButton();
            }
            
        }
        // Runs after the sprite is assigned, so the image resizes to whichever sprite the state
        // left.
        characterImage.SetNativeSize();
	}

    /// <summary>
    /// Fires the trigger here rather than inside Init, so the animator gets one trigger per
    /// rebuild.
    /// </summary>
    void LateUpdate()
    {
        if (isInitFrame)
        {
            animator.SetTrigger(currentAnimTrigger);
            isInitFrame = false;
        }
    }
    
	/// <summary>
	/// The button stays visible with btnSprite[2], but every listener is removed, so clicking the
	/// current character does nothing.
	/// </summary>
	void SetUseButton()
	{
		buyButton.gameObject.SetActive(true);
        buyButton.image.sprite = UIMainControl.instance.btnSprite[2];
        buyButton.onClick.RemoveAllListeners ();

        useImage.gameObject.SetActive(true);        
		priceText.text = LeanLocalization.GetTranslationText("l0009");
        priceText.alignment = TextAlignmentOptions.Midline;
	}

	/// <summary>
	/// Owned but not in use. A click plays a sound, makes this character current, saves, then
	/// refreshes all visible cells so the previously used cell leaves its in-use state.
	/// </summary>
	void SetSelectButton()
	{
		buyButton.gameObject.SetActive(true);
        buyButton.image.sprite = UIMainControl.instance.btnSprite[1];

        useImage.gameObject.SetActive(false);
        unitSprite.enabled = false;
        priceText.text = LeanLocalization.GetTranslationText("l0010");
        priceText.alignment = TextAlignmentOptions.Midline;
        
        buyButton.onClick.RemoveAllListeners ();
		buyButton.onClick.AddListener (()=>
		{
			SoundManager.Instance.PlaySFX("3",1);
			PlayerData.instance.currentCharUID = this.item.uid;
			PlayerData.SaveData();
			UpdateAll();
		});
	}

	/// <summary>
	/// The currency is chosen in the order cash, moonstone, gold, and the first positive price
	/// wins. If none is positive, the unit icon stays hidden as Init left it.
	/// </summary>
	void SetBuyButton()
	{
        buyButton.gameObject.SetActive(true);
        buyButton.image.sprite = UIMainControl.instance.btnSprite[0];

        priceText.alignment = TextAlignmentOptions.MidlineRight;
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
            // BuyItem's return code drives the branches below. The callback receives payData: it
            // reports it to APIManager, then shows the l0036 text when payData is null and the
            // l0035 text otherwise.
            int result = PlayerData.BuyItem(item,(payData)=>
            {
                APIManager.CashProductBuy(payData,item);
                string txt = (payData == null) ? LeanLocalization.GetTranslationText("l0036") : LeanLocalization.GetTranslationText("l0035");
                UICommonPopup.Open(txt, null);
            }); 
            if (result == 0)		// 구매 가능
			{
                // Saves locally before the optional remote save below, so both carry the same
                // data.
                PlayerData.SaveData();
                
				// save
				if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn)
                {
                    // Queues the player's id and serialized save data on the Facebook save API.
                    // The completion handler ignores the response.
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
				
				SoundManager.Instance.PlaySFX("5",1);

				string txt = LeanLocalization.GetTranslationText("l0035");
				// Closing the popup starts BuyAnimate, so the buy animation plays only after the
				// player dismisses the message.
				UICommonPopup.Open(txt,(isOk)=>
				{
					UICommonPopup.Close();
					StartCoroutine(BuyAnimate());
				});
				// Runs at once and does not wait for the popup to close.
				UIMainControl.instance.UpdatePlayerData();
			}
			else if (result == 1)
			{
				// Results 1, 2 and 3 each format l0037 with a different name key. On confirmation
				// they open GOLDSHOP, POSTSHOP or SHOP respectively.
				SoundManager.Instance.PlaySFX("4",1);
				string txt = string.Format(LeanLocalization.GetTranslationText("l0037"), LeanLocalization.GetTranslationText("l0038"));
				UICommonPopup.Open(txt,(ok)=>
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

	/// <summary>
	/// Disables the current EventSystem to block all UI input and waits 0.5 s before triggering
	/// "buy". It waits one frame so the transition can begin, then polls each frame until layer 0's
	/// state short name matches character_open. After one more frame it rebuilds with Init. Input
	/// is re-enabled only after that state is reached.
	/// </summary>
	IEnumerator BuyAnimate()
	{
		EventSystem es = EventSystem.current;
		es.enabled = false;

		yield return new WaitForSeconds(0.5f);
		animator.SetTrigger("buy");
		
		yield return 0;
		// Hashed here because shortNameHash can only be compared against a hash, not a state name.
		int character_open = Animator.StringToHash("character_open");
		while(animator.GetCurrentAnimatorStateInfo(0).shortNameHash !=
			character_open){yield return 0;}
		yield return 0;

		Init();
		es.enabled = true;

	}

    /// <summary>
    /// Refreshes every active cell through the shared UIShop scroller, which calls RefreshCellView
    /// on each of them.
    /// </summary>
    void UpdateAll()
    {
        UIShop.instance.scroller.RefreshActiveCellViews();
    }
}
