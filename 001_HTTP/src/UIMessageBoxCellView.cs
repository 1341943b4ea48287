/*
 * Renders one inbox row and handles its buttons. RefreshCellView reads UIMessageBox.messages at
 * the stored index to choose the colour, a localized title, the visible button and the sender
 * pictures. The receive button grants one post per request through PlayerData.BuyPost, asking
 * first when that would exceed GameManager.MAXIMUM_STAMP. The send button sends a "send" app
 * request back to every sender in the row. On success, either path deletes the row's requests from
 * the Graph API and from PlayerData.currentRequests, removes the row and reloads the scroller.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBoxCellView : EnhancedScrollerCellView
{
	public Text textTitle;
	public Image background;
	public Image[]	userPics;

	public GameObject btnSend;
	public GameObject btnRecv;

	public Color	acceptColor;
	public Color	sendColor;

	private int			currentData;

	private bool	isRequesting=false;

	void Start()
	{
		btnRecv.GetComponent<Button>().onClick.AddListener(()=>
		{
			MessageBoxData message=UIMessageBox.messages[currentData];
			// Each request in the row is worth one post, so a five-request row yields 5.
			int postObtainCount=message.requests.Length;

			System.Action buyPostHandler=()=>
			{
				PlayerData.BuyPost(postObtainCount);
				
				for(int i=0;i<message.requests.Length;i++)
				{
					FB.API ("/" + message.requests[i].req_id, HttpMethod.DELETE, (r) => 
					{

					}, null);

					PlayerData.currentRequests.Remove(message.requests[i]);
				}

				// The row is removed as the message itself, not by the cell's index, which may have
				// been rebound meanwhile. Later indexes shift down by one, so the scroller is reloaded
				// at the end of this handler to rebind every cell.
				UIMessageBox.messages.Remove(message);
				PlayerData.SaveData();

				UIMainControl.instance.UpdatePlayerData();

				UIMessageBox.intance.scroller.ReloadData();
			};

			// When Post plus the row's count would pass the maximum, the user must confirm.
			// Declining only closes the popup and leaves the row in place.
			if(GameManager.MAXIMUM_STAMP < PlayerData.instance.Post + postObtainCount)
			{
				//우편이 많습니다. \n 무시하고 부족분만 받으시겠습니까?
				UICommonPopup.Open(Lean.LeanLocalization.GetTranslationText("l0136"),(isOK)=>
				{
					if(isOK == true)
					{
						buyPostHandler.Invoke();
					}
					UICommonPopup.Close(false);
				});
			}
			else
			{
				buyPostHandler.Invoke();
			}
		});

		btnSend.GetComponent<Button>().onClick.AddListener(()=>
		{
			// isRequesting blocks repeat taps while the request dialog is pending. The callback
			// clears it whether the dialog succeeds, fails or is cancelled.
			if(isRequesting==true)
				return;
			
			MessageBoxData message=UIMessageBox.messages[currentData];
	
			List<string> to=new List<string>();

			foreach(FBRequest req in message.requests)
			{
				to.Add(req.from.id);
			}

			isRequesting=true;

			//요청을 보냈습니다!!!
			FB.AppRequest(Lean.LeanLocalization.GetTranslationText("l0050"),	to, null, null,0,"send",Lean.LeanLocalization.GetTranslationText("l0049"),
			(r2)=>
			{	
				isRequesting=false;

				// The row is cleared only when the request went out without cancel or error;
				// otherwise it stays for another try.
				if(r2.Cancelled==false && string.IsNullOrEmpty(r2.Error)==true)
				{

					for(int i=0;i<message.requests.Length;i++)
					{
						FB.API ("/" + message.requests[i].req_id, HttpMethod.DELETE, (r) => 
						{

						}, null);
						
						PlayerData.currentRequests.Remove(message.requests[i]);
					}

					UIMessageBox.messages.Remove(message);
					UIMessageBox.intance.scroller.ReloadData();
				}
			}
			);

		});
	}

	public void SetData(int data)
	{
		this.currentData=data;
		RefreshCellView();
	}
	public override void RefreshCellView()
	{
		MessageBoxData message=UIMessageBox.messages[currentData];

		if(message.isRequest)
		{
			background.color=sendColor;
			if(message.requests.Length == 1)
			{
				textTitle.text=string.Format(Lean.LeanLocalization.GetTranslationText("l0046"),message.requests[0].from.userName);
			}
			else
			{	
				// With several requests the title gets the first sender's name and the number of
				// others, so four requests show the name and 3.
				textTitle.text=string.Format(Lean.LeanLocalization.GetTranslationText("l0018"),message.requests[0].from.userName,message.requests.Length-1);
			}
			btnSend.SetActive(true);
			btnRecv.SetActive(false);
		}
		else 
		{
			background.color=acceptColor;
			if(message.requests.Length == 1)
			{
				textTitle.text=string.Format(Lean.LeanLocalization.GetTranslationText("l0045"),message.requests[0].from.userName);
			}
			else
			{
				textTitle.text=string.Format(Lean.LeanLocalization.GetTranslationText("l0019"),message.requests[0].from.userName,message.requests.Length-1);
			}
			btnSend.SetActive(false);
			btnRecv.SetActive(true);
		}

		foreach(Image userPic in userPics)
		{
			// Every picture is hidden first, so a recycled cell does not keep the pictures of the
			// row it showed before.
			userPic.enabled=false;
		}
		if(FB.IsLoggedIn==true)
		{
			int cur=0;
			foreach(FBRequest req in message.requests)
			{
				// Null requests are skipped without using a picture slot, so the pictures stay
				// packed from the first slot.
				if(req==null)continue;

				userPics[cur].enabled=true;

				userPics[cur].sprite=WebImageCache.GetSprite(req.from.imageURL,ref userPics[cur]);
				
				cur++;
				if(cur>5)
				{
					break;
				}
			}
		}
	}
}
