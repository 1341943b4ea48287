/*
 * Slides a Facebook request inbox panel in and out and feeds its rows to an EnhancedScroller.
 * RequestUpdate rebuilds the static messages list from PlayerData.currentRequests: it keeps the
 * first request per sender for each of the "request" and "send" kinds, deletes the duplicates
 * through the Graph API, and packs each kind into rows of up to five requests, with "request" rows
 * first. UIMessageBoxCellView reads and removes rows by index, so the list must be rebuilt and the
 * scroller reloaded together, as Refresh does. Toggling the panel also drives UISummary's shared
 * isPanelOpen flag, backdrop and tutorial.
 */
using GameEnums;
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxData
{
	public FBRequest[] requests;
	public bool isRequest;
}

public class UIMessageBox : MonoBehaviour,IEnhancedScrollerDelegate
{
	public EnhancedScroller scroller;
	public EnhancedScrollerCellView cellViewPrefab;
	public Lean.LeanLocalizedTMP titleLoc;

	private bool isInit=false;
	public RectTransform handle;
	/// <summary>
	/// Recreated in Awake and shared with the cell views, which look up and remove rows by their
	/// position in it.
	/// </summary>
	public static List<MessageBoxData> messages;
	public ToggleGroup toggleGroup;

	public GameObject LoginOrInvite;

	public static UIMessageBox intance;

	void Awake()
	{
		intance=this;
		messages=new List<MessageBoxData>();

		// When logged in, the button opens the invite popup. Otherwise it logs in, fetches all
		// requests and refreshes the box; a failed login logs out again.
		LoginOrInvite.transform.Find("btnFacebook").GetComponent<Button>().onClick.AddListener(()=>
		{
			if(FB.IsLoggedIn==true)
			{
				UIInvitePopup.Open(REQUEST_TYPE.Invite);
			}
			else
			{
				//로그인 하셔야 이용할 수 있습니다.
				FacebookManager.LoginAndGetInfo((success) =>
				{
					if(success==true)
					{
						FacebookManager.GetRequestAll((success2) =>
						{
							// intance is checked because OnDestroy may have cleared it while the
							// requests were still loading.
							if(success2==true && intance!=null)
							{
								intance.Refresh();
							}
						});
					}
					else
					{	
						//로그인 실패
						FB.LogOut();
					}
				});
			}
		});
	}

	void OnDestroy()
	{
		intance=null;
	}

	// Use this for initialization
	void Start () 
	{
		scroller.Delegate=this;
		scroller.gameObject.SetActive(false);
	}

	public void Show(bool isShow)
	{
		if(isShow)
		{
			LeanTween.move(GetComponent<RectTransform>(),new Vector2(0,0),0.2f);
		}
		else
		{
			LeanTween.move(GetComponent<RectTransform>(),new Vector2(100,0),0.2f);
		}
	}
	public void OpenMessageBox(bool isOn)
	{
		// No toggle on means the panel is being closed, and there is nothing to close unless
		// UISummary marks it open.
		if(toggleGroup.AnyTogglesOn()==false)
		{
			if(UISummary.isPanelOpen==false)
			{
				return;
			}

			//닫히려고 하는 동틍
			UISummary.instance.CloseTutorial(false);

			LoginOrInvite.SetActive(false);
			LeanTween.alpha(UISummary.instance.popupbg,0,0.5f).setOnComplete(()=>
			{
				UISummary.instance.popupbg.gameObject.SetActive(false);
			});
			
			LeanTween.moveX(handle,30f,0.1f);
			UISummary.isPanelOpen=false;

			// The scrollers are hidden only after the slide back finishes, so their content stays
			// visible during the move.
			LeanTween.move(GetComponent<RectTransform>(),Vector2.zero,0.5f).setOnComplete(()=>
			{
				intance.scroller.gameObject.SetActive(false);
				UISummary.instance.scroller.gameObject.SetActive(false);
			});

			return;
		}

		if(isOn==true)
		{
			UISummary.instance.isMessageBoxOn=true;
			UISummary.instance.TutorialPopupUpdate("tuto014");

			LeanTween.moveX(handle,9.4f,0.1f);
			titleLoc.SetPhraseName("l0017");

			intance.scroller.gameObject.SetActive(true);
			intance.scroller.ReloadData();
		}
		else
		{
			LoginOrInvite.SetActive(false);
			UISummary.instance.isMessageBoxOn=false;
			LeanTween.moveX(handle,30f,0.1f);
			intance.scroller.gameObject.SetActive(false);
		}

		// The opening slide runs only on the first open: the panel moves to x -488 and the
		// backdrop fades to half alpha.
		if(isOn==true && !UISummary.isPanelOpen)
		{
			if(PlayerData.isSummaryTutorial)
			{
				UISummary.instance.OpenTutorial(false);
			}

			UISummary.isPanelOpen=true;
			LeanTween.move(GetComponent<RectTransform>(),new Vector2(-488f,0),0.5f);
			UISummary.instance.popupbg.gameObject.SetActive(true);
			LeanTween.alpha(UISummary.instance.popupbg,0.5f,0.5f);

			if(PlayerData.isNewGift==true)
			{
				PlayerData.isNewGift=false;
				UIMainControl.instance.UpdatePlayerData();
			}
		}
	}

	public void Refresh(){
		RequestUpdate();
		if (scroller.isActiveAndEnabled)
		{
			scroller.ReloadData();
		}
	}

	private void RequestUpdate(){
		messages.Clear();

		List<FBRequest> sendrequests=new List<FBRequest>();
		List<FBRequest> recvrequests=new List<FBRequest>();

		List<FBRequest> deleteList=new List<FBRequest>();


		//이미 보낸 리스트에 있는 사람이면 지우고.
		//맨 처음 보낸 사람만 뜨도록 하는 듯.
		for(int i=PlayerData.currentRequests.Count,k=0; k<i;k++)
		{
			FBRequest req=PlayerData.currentRequests[k];
			if(req.data=="request")
			{
				// Duplicates are detected per sender within one kind. For example, three "request"
				// entries from one sender keep the first and queue the other two for deletion.
				bool bExist=sendrequests.Exists(r=>r.from==req.from);

				if(bExist==false)
				{	
					sendrequests.Add(req);
				}
				else
				{
					deleteList.Add(req);
				}
			}
			else if(req.data=="send")
			{	

				bool bExist=recvrequests.Exists(r=>r.from==req.from);
				
				if(bExist==false)
				{						
					recvrequests.Add(req);
				}
				else
				{
					deleteList.Add(req);
				}
			}
		}

		// 중복하여 보낸 요청.
		// 한 사람이 4번 보냈을 때, Send 리스트는 1개, Request 리스트는 4개.
		// Request 리스트에서 Send리스트에 있는 아이템을 삭제해주는 것.
		for (int i = deleteList.Count, k = 0; k < i; k++) {
	
			// The Graph delete is not awaited, and the local copy is removed at once whatever the
			// result.
			FB.API ("/" + deleteList [k].req_id, HttpMethod.DELETE, (r) => {

			}, null);

			PlayerData.currentRequests.Remove (deleteList [k]);
		}



		//5명씩 묶어서 messages에 넣는다.
		for(int i=sendrequests.Count,k=0;k<i;k+=5)
		{
			// Rows hold up to five requests. Twelve requests give k = 0, 5, 10 and ends of 5, 10
			// and 12, so the rows have 5, 5 and 2 requests.
			int start=k;
			int end=Mathf.Min(start+5,i);	//최대 몇명인지?
			int requestCount=end-start;

			MessageBoxData requests=new MessageBoxData();
			requests.requests=new FBRequest[requestCount];
			requests.isRequest=true;
			messages.Add(requests);

			for(int j=start,idx=0;j<end;j++,idx++)
			{
				requests.requests[idx]=sendrequests[j];
			}
		}

		//5명씩 묶어서 messages에 넣는다.		
		for(int i=recvrequests.Count,k=0;k<i;k+=5)
		{
			int start=k;
			int end=Mathf.Min(start+5,i);	//최대 몇명인지?
			int requestCount=end-start;

			MessageBoxData requests=new MessageBoxData();
			requests.requests=new FBRequest[requestCount];
			// Rows of the "send" kind are marked false and follow all "request" rows.
			requests.isRequest=false;
			messages.Add(requests);

			for(int j=start,idx=0;j<end;j++,idx++)
			{
				requests.requests[idx]=recvrequests[j];
			}
		}
	}

	public void Init()
	{
		gameObject.SetActive(true);

		// On a later open, the scroller jumps back to the top and the visible cells rebind to the
		// current rows.
		if(isInit==true)
		{
			scroller.ScrollPosition=0f;
			scroller.RefreshActiveCellViews();
		}
	}

	void _Start()
	{	
		isInit=true;
		if(scroller.isActiveAndEnabled==true)
		{
			scroller.ReloadData();
		}
		else
		{
			// If the scroller is not active yet, the reload is retried once after 0.1 seconds.
			LeanTween.delayedCall(0.1f,()=>
			{
				scroller.ReloadData();
			});
		}
	}

	public void close()
	{
		gameObject.SetActive(false);
	}

	#region Implementation of IEnhancedScrollerDelegate

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
    	// Login state picks the prompt. Logged in with no rows shows one phrase, logged out shows
    	// another, and a logged-out user sees zero rows even when messages has entries.
    	if(FB.IsLoggedIn==true && 0>=messages.Count)
    	{
    		LoginOrInvite.SetActive(true);
    		LoginOrInvite.transform.Find("btnFacebook/Text").GetComponent<Lean.LeanLocalizedTMP>().SetPhraseName("l0138");
    	}
    	else if(FB.IsLoggedIn==false)
    	{
    		LoginOrInvite.SetActive(true);
    		LoginOrInvite.transform.Find("btnFacebook/Text").GetComponent<Lean.LeanLocalizedTMP>().SetPhraseName("l0003");
    	}
    	else
    	{
    		LoginOrInvite.SetActive(false);
    	}

    	return FB.IsLoggedIn == false ? 0 : messages.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 117f;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex,int cellIndex)
    {
        // The cell comes from the scroller's pool, and SetData rebinds it to this row index.
        var cell=scroller.GetCellView(cellViewPrefab) as UIMessageBoxCellView;
		cell.name="Cell "+dataIndex;
		cell.SetData(dataIndex);
		cell.transform.localPosition=Vector3.zero;
        return cell;
    }
    #endregion
}
