/*
 * Keeps one handler component, created when first asked for. Its overridden callbacks pass results
 * on to static delegates that other code assigns, and each one is skipped while its delegate is
 * null. Destroying the handler clears every delegate and resets the publish flag.
 */
using System;
using UnityEngine;
using TnkAd;

/// <summary>
/// Static hooks that pass Tnk offerwall callbacks on to whoever has registered for them.
/// </summary>
public class TnkEventHandler : TnkAd.EventHandler
{
	#region StaticParts

	public static bool isPublishState;
	public static Action<int> OnClose;
	public static Action<int> QueryCallBack;
	public static Action<int> QueryStateCallBack;
	public static Action<long, long> ReturnPurchaseCallBack;

	private static TnkEventHandler instance;

	public static TnkEventHandler INSTANCE
	{
		get
		{
			// Unity's bool test also treats a destroyed instance as missing, so in that case a new
			// GameObject and handler are created.
			if (!instance)
			{
				GameObject o = new GameObject("tnkhandler");
				instance = o.AddComponent<TnkEventHandler>();
				instance.handlerName = "tnkhandler";
				o.name = instance.handlerName;
			}

			return instance;
		}
	}

	#endregion StaticParts

	public void Init()
	{
	}

	void OnDestroy()
	{
		OnClose = null;
		QueryCallBack = null;
		ReturnPurchaseCallBack = null;
		QueryStateCallBack = null;
		isPublishState = false;
	}

	public override void onReturnQueryPoint(int point)
	{
		if (QueryCallBack != null)
		{
			QueryCallBack(point);
		}
	}

	public override void onReturnPurchaseItem(long curPoint, long seqId)
	{
		if (ReturnPurchaseCallBack != null)
		{
			ReturnPurchaseCallBack(curPoint, seqId);
		}
	}

	public override void onReturnQueryPublishState(int state)
	{
		// Any positive state counts as published: 1 gives true and 0 gives false.
		isPublishState = state > 0;

		if (QueryStateCallBack != null)
		{
			QueryStateCallBack(state);
		}
	}

	public override void onClose(int type)
	{
		if (OnClose != null)
		{
			OnClose(type);
		}
	}
}
