using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using TMPro;
using UnityEngine;
using Xunit;

public class MultiplayTests
{
	// A peer's message as its MultiplayerController writes it: version 1, the type, the payload.
	internal static byte[] Msg(char type, params byte[][] parts)
	{
		// The type char is cast to one byte, and each part is appended in order, so the receiver
		// must know every payload's size from the type alone; for example Msg('F', F(2.5f)) is 2 +
		// 4 = 6 bytes.
		var bytes = new List<byte> { 1, (byte)type };
		foreach (var p in parts) bytes.AddRange(p);
		return bytes.ToArray();
	}

	internal static byte[] F(float v) { return BitConverter.GetBytes(v); }

	/// <summary>
	/// Five floats: x, y and three zeros, which the listener in ServiceTests names vx, vy and r;
	/// the flag is false, as it is for update messages there.
	/// </summary>
	static void Update(string peer, float x, float y) { RealTimeStandIn.Deliver(peer, Msg('U', F(x), F(y), F(0), F(0), F(0)), false); }

	// The start, the main menu's race button and a quick match with the given peers in the room.
	static void QuickMatch(params string[] peers)
	{
		Play.Start();
		PlayGamesStandIn.Reset();
		foreach (var id in peers) RealTimeStandIn.AddPeer(id, "Peer " + id);
		// Level 2 is the main menu; the two clicks below only land once it is loaded.
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		GameHost.Execute("click BtnMultiplay");
		GameHost.Execute("click BtnQuickMatch");
	}

	// The peer's own start: its character (999 + uid) and its first position.
	static void PeerStarts(string peer)
	{
		// A four-byte int after the type; 1000 gives the booto1 skin checked in the first test.
		RealTimeStandIn.Deliver(peer, Msg('S', BitConverter.GetBytes(1000)));
		Update(peer, -4f, 0f);
	}

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMeshProUGUI>().text; }

	static void FinishRace()
	{
		// Holds Right for four seconds; the results dialog (index 4) must be open three seconds
		// in, and the further four-second wait comes before the table is read.
		GameHost.Execute("hold Right 4");
		GameHost.Wait(3f);
		Assert.True(GameManager.instance.dialogs[4].activeSelf);
		GameHost.Wait(4f);
	}

	[Fact]
	public void AQuickMatchChoosesTheMapAndReachesTheRaceWithThePeersOpponent()
	{
		QuickMatch("p_zed");
		// With p_zed as the peer, the local player gets index 0, so it picks the map itself and
		// reaches level 3 without waiting.
		GameHost.Wait(0.5f);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(0, UIMultiplay.currentMyID);
		Assert.Equal(0, UIMultiplay.currentMapID);
		Assert.True(GameManager.instance.isMultiPlayGame);
		Assert.Equal("multi1", GameManager.instance.map.name);
		var sent = RealTimeStandIn.Sent.Select(m => (char)m.Data[1]).ToList();
		// The map choice must go out before the local start ('S') and position ('U') messages.
		Assert.Equal('M', sent[0]);
		Assert.Contains(RealTimeStandIn.Sent, m => m.Data[1] == 'S' && BitConverter.ToInt32(m.Data, 2) == 1000);
		Assert.Contains('U', sent);

		// The opponent exists before the peer says anything, but it stays hidden until the peer's
		// 'S' and 'U' arrive.
		var opponent = Assert.Single(UnityEngine.Object.FindObjectsOfType<OpponentPlayer>());
		Assert.False(opponent.GetComponent<Renderer>().enabled);
		PeerStarts("p_zed");
		Assert.True(opponent.GetComponent<Renderer>().enabled);
		Assert.Equal("booto1", opponent.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
	}

	[Fact]
	public void TheFirstPlayersMapStartsTheRaceAndItsUpdatesMoveItsOpponent()
	{
		QuickMatch("p_abe");
		// Against p_abe the local player gets index 1 and stays on the menu until the peer sends
		// the map.
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal("Waiting for the map...", GameObject.Find("MultiplayStatus").GetComponent<UnityEngine.UI.Text>().text);
		// The peer's state, animation and finish before any race listens are let go.
		RealTimeStandIn.Deliver("p_abe", Msg('S', BitConverter.GetBytes(1000)));
		RealTimeStandIn.Deliver("p_abe", Msg('A', new byte[] { 2 }));
		RealTimeStandIn.Deliver("p_abe", Msg('F', F(2.5f)));
		// Only this 'M' message, carrying map 0, loads the race; the messages above were sent
		// before any race listener existed.
		RealTimeStandIn.Deliver("p_abe", Msg('M', BitConverter.GetBytes(0)));
		GameHost.Wait(0.5f);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(1, UIMultiplay.currentMyID);
		// The local player is placed at the spawn point that matches its index, 1; the comparison
		// below checks x to one decimal place.
		Vector2 start = GameManager.instance.map.mpSpawnPoint[1];
		Assert.Equal(start.x, GameManager.instance.player.transform.position.x, 1);

		var opponent = UnityEngine.Object.FindObjectOfType<OpponentPlayer>();
		PeerStarts("p_abe");
		GameHost.Wait(0.1f);
		var target = new Vector3(1.5f, 2f, 0f);
		// The gap is measured before the update, so the assertion below checks movement that the
		// update caused, not the absolute position.
		float before = Vector3.Distance(opponent.transform.position, target);
		Update("p_abe", target.x, target.y);
		GameHost.Wait(0.1f);
		// Interpolated over 0.08 s toward the sent position.
		Assert.True(Vector3.Distance(opponent.transform.position, target) < before * 0.25f);
	}

	[Fact]
	public void BothFinishedTheFasterIsFirstAndTheTablesGoldIsAdded()
	{
		QuickMatch("p_zed");
		GameHost.Wait(0.5f);
		PeerStarts("p_zed");
		int gold = PlayerData.instance.Gold;
		long total = UIMultiplay.totalScore;
		// A peer finishing at 2.5 s starts the local countdown, which shows 10 a tenth of a second
		// later.
		RealTimeStandIn.Deliver("p_zed", Msg('F', F(2.5f)));
		GameHost.Wait(0.1f);
		Assert.Equal("10", Text("CountDown"));

		FinishRace();
		// The local time is stored under "p_self"; the range 2.6 to 10 s puts it behind the peer's
		// 2.5 s, so the local player ranks second.
		float myTime = mpplayer._finishTimes["p_self"];
		Assert.InRange(myTime, 2.6f, 10f);
		// The 'F' message broadcast by the local player carries exactly the float stored in the
		// table.
		Assert.Contains(RealTimeStandIn.Sent, m => m.Data[1] == 'F' && BitConverter.ToSingle(m.Data, 2) == myTime);
		Assert.Equal("Peer p_zed", Text("Rank1Name"));
		Assert.Equal("2.50 sec", Text("Rank1Time"));
		Assert.Equal("Local Player", Text("Rank2Name"));
		Assert.Equal("2nd", Text("MPRank"));
		// Two players, second place: gold_02 20 and rank_02 10 points.
		Assert.Equal("20", Text("MPRewardGold"));
		Assert.Equal(gold + 20, PlayerData.instance.Gold);
		Assert.Equal(total + 10, UIMultiplay.totalScore);
		Assert.Contains(PlayGamesStandIn.Scores, s => s.Score == total + 10);

		GameHost.Execute("click BtnMPHome");
		Assert.True(Play.Until(() => Application.loadedLevel == 2));
		// Going home leaves the room and resets the map ID to -1.
		Assert.Equal(-1, UIMultiplay.currentMapID);
		Assert.False(RealTimeStandIn.InRoom);
	}

	[Fact]
	public void APeerSilentForFiveSecondsIsDroppedAndRankedLast()
	{
		QuickMatch("p_zed");
		GameHost.Wait(0.5f);
		PeerStarts("p_zed");
		GameHost.Wait(4f);
		// After four seconds of silence the peer is still unfinished (-1).
		Assert.Equal(-1f, mpplayer._finishTimes["p_zed"]);
		GameHost.Wait(3f);
		// By seven seconds in total the five-second limit has passed: the peer gets 999999 and its
		// opponent is hidden.
		Assert.Equal(999999f, mpplayer._finishTimes["p_zed"]);
		Assert.False(UnityEngine.Object.FindObjectOfType<OpponentPlayer>().GetComponent<Renderer>().enabled);

		int gold = PlayerData.instance.Gold;
		FinishRace();
		Assert.Equal("Local Player", Text("Rank1Name"));
		Assert.Equal("1st", Text("MPRank"));
		Assert.Equal("Peer p_zed", Text("Rank2Name"));
		Assert.Equal("-", Text("Rank2Place"));
		Assert.Equal("--", Text("Rank2Time"));
		// First of two players earns 40 gold, against 20 for second place in the test above.
		Assert.Equal(gold + 40, PlayerData.instance.Gold);
	}
}
