/*
 * Exercises the service layer: APIManager's queued and direct requests against the in-process
 * server, its AES helpers, and MultiplayerController's decoding of incoming messages into listener
 * calls. It also checks the ad manager's rewarded-video callback. MultiplayTests is imported
 * statically to reuse Msg and F, so these messages use the same layout as the race tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static MultiplayTests;

public class ServiceTests
{
	[Fact]
	public void QueuedRequestsRunInTurnAndASaveComesBack()
	{
		Play.Start();
		var answers = new List<string>();
		// Queued requests are answered one after another: the save's callback runs first, and the
		// read that follows returns the saved data under RESDATA.gamedata.
		var save = new RequestData { api = APIManager.API_UserFBSave, data = new Hashtable { { "fuid", "f1" }, { "data", "SAVE-1" } }, onComplete = r => answers.Add("save") };
		var read = new RequestData { api = APIManager.API_UserGameinfo, data = new Hashtable { { "fuid", "f1" } }, onComplete = r => answers.Add(r) };
		APIManager.instance.AddRequestQueue(save);
		APIManager.instance.AddRequestQueue(read);
		Assert.True(Play.Until(() => answers.Count == 2));
		Assert.Equal("save", answers[0]);
		var decoded = (Hashtable)JSON.JsonDecode(answers[1]);
		Assert.Equal("SAVE-1", ((Hashtable)decoded["RESDATA"])["gamedata"]);
	}

	[Fact]
	public void AServerThatIsDownGivesNullAndCallsTheHandler()
	{
		Play.Start();
		// ClosedPort returns a port it has just released, so no server is listening there.
		APIManager.APIURI = "http://127.0.0.1:" + Server.ClosedPort();
		bool handled = false, done = false;
		string answer = "unset";
		APIManager.execptionHandler = () => handled = true;
		try
		{
			APIManager.instance.StartCoroutine(APIManager.RequestCo(APIManager.API_UserGameinfo, new Hashtable { { "fuid", "f1" } }, r => { answer = r; done = true; }));
			Assert.True(Play.Until(() => done));
		}
		finally { APIManager.execptionHandler = null; APIManager.APIURI = Server.Uri; }
		Assert.Null(answer);
		Assert.True(handled);
	}

	[Fact]
	public void AesRoundTrips()
	{
		string key = "YOUR_32_BYTE_AES_KEY_PLACEHOLDER";
		string enc = APIManager.AES_encrypt("{\"a\":\"가나\"}", key);
		Assert.NotEqual("{\"a\":\"가나\"}", enc);
		Assert.Equal("{\"a\":\"가나\"}", APIManager.AES_decrypt(enc, key));
	}

	/// <summary>
	/// Records each decoded call as one line: a type letter, the sender and the values; lobby and
	/// room calls record nothing.
	/// </summary>
	class Listener : MPUpdateListener, MPLobbyListener
	{
		public readonly List<string> got = new List<string>();
		public void LeftRoomConfirmed() { }
		public void PlayerLeftRoom(string id) { }
		public void UpdateReceived(string id, float x, float y, float vx, float vy, float r) { got.Add($"U {id} {x} {y} {vx} {vy} {r}"); }
		public void UpdateForceReceived(string id, float x, float y, float vx, float vy, float r) { got.Add($"I {id} {x}"); }
		public void PlayerFinished(string id, float time) { got.Add($"F {id} {time}"); }
		public void UpdateAnimation(string id, int anim) { got.Add($"A {id} {anim}"); }
		public void UpdateState(string id, int state) { got.Add($"S {id} {state}"); }
		public void SetLobbyStatusMessage(MultiplayState s, string m) { }
		public void SetMapID(int id) { got.Add($"M {id}"); }
	}

	[Fact]
	public void MultiplayMessagesReachTheirListenersDecoded()
	{
		// No Play.Start here: messages go straight to the controller's receive method.
		var mp = MultiplayerController.Instance;
		var listener = new Listener();
		mp.updateListener = listener;
		mp.lobbyListener = listener;
		mp.OnRealTimeMessageReceived(false, "p2", Msg('U', F(1.5f), F(2), F(3), F(-4), F(90)));
		// An update with only one float is too short, and it appears nowhere in the expected list,
		// so it is dropped.
		mp.OnRealTimeMessageReceived(false, "p2", Msg('U', F(1.5f)));
		mp.OnRealTimeMessageReceived(true, "p2", Msg('F', F(12.25f)));
		mp.OnRealTimeMessageReceived(true, "p2", Msg('A', new byte[] { 3 }));
		mp.OnRealTimeMessageReceived(true, "p2", Msg('S', BitConverter.GetBytes(2)));
		// A map message yields only the map ID; the sender is not passed on.
		mp.OnRealTimeMessageReceived(true, "p1", Msg('M', BitConverter.GetBytes(0)));
		Assert.Equal(new[] { "U p2 1.5 2 3 -4 90", "F p2 12.25", "A p2 3", "S p2 2", "M 0" }, listener.got);
	}

	[Fact]
	public void ARewardedVideoCallsBackWithSuccessWhenItFinishes()
	{
		Play.Start();
		var ads = AdManager.Instance;
		// Waits one second before asking for the video, then gives its callback up to two seconds.
		GameHost.Wait(1f);
		var results = new List<AdManager.UVAResultCode>();
		ads.UVAShow(r => results.Add(r));
		Play.Until(() => results.Count > 0, 2f);
		Assert.Equal(new[] { AdManager.UVAResultCode.Success }, results);
	}
}
