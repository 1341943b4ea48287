/*
 * Connects the game to Google Play Games real-time multiplayer. It signs the user in, starts quick
 * or invitation matchmaking, and turns game events into small byte messages sent to every room
 * participant. Each message is a protocol version byte, then an ASCII type letter, then a payload
 * written with BitConverter. OnRealTimeMessageReceived dispatches incoming messages by type and
 * exact length to updateListener or lobbyListener, and the room lifecycle callbacks report status
 * through lobbyListener. The one instance comes from Instance, and events are silently dropped
 * while a listener is null.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;
using BraraLio;

public class MultiplayerController : RealTimeMultiplayerListener 
{
	public MPUpdateListener updateListener;
	public MPLobbyListener lobbyListener;

	private static MultiplayerController _instance = null;

	/// <summary>
	/// Passed unchanged to every room creation call, so each room needs 1 to 7 opponents and
	/// players are only matched within the same variation.
	/// </summary>
	private uint minimumOpponents = 1;
	private uint maximumOpponents = 7;
	private uint gameVariation = 1;

	private byte _protocolVersion = 1;
	/// <summary>
	/// A buffer shared by SendMyUpdate, SendForceUpdate, SendAnimState and SendState; each clears
	/// it first, so nothing carries over between messages.
	/// </summary>
	private List<byte> _updateMessage;

	/// <summary>
	/// 22 = 1 version byte + 1 type byte + 5 floats of 4 bytes each.
	/// </summary>
	private int _updateMessageLength = 22;
	/// <summary>
	/// 6 = 2 header bytes + one 4-byte float.
	/// </summary>
	private int _finishMessageLength = 6;
	/// <summary>
	/// 6 = 2 header bytes + one 4-byte int.
	/// </summary>
	private int _setmapMessageLength = 6;

	/// <summary>
	/// True once the waiting room UI has been shown for the current setup, so OnRoomSetupProgress
	/// opens it only once.
	/// </summary>
	private bool showingWaitingRoom;

	/// <summary>
	/// Private, so outside code must go through Instance.
	/// </summary>
	MultiplayerController()
	{
		// The capacity fits the largest message, a 22-byte update.
		_updateMessage = new List<byte>(_updateMessageLength);
	}

	public void SendFinishMessage(float totalTime)
	{
		List<byte> _finishMessage = new List<byte>(_finishMessageLength);
		_finishMessage.Add(_protocolVersion);
		_finishMessage.Add((byte)'F');
		_finishMessage.AddRange(BitConverter.GetBytes(totalTime));
		byte[] finishMessage = _finishMessage.ToArray();

		// Sent reliably, because a lost finish time would not be sent again.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, finishMessage);
	}

	public void SendSetMapID(int mapID)
	{
		List<byte> _setmapMessage = new List<byte>(_setmapMessageLength);
		_setmapMessage.Add(_protocolVersion);
		_setmapMessage.Add((byte)'M');
		_setmapMessage.AddRange(BitConverter.GetBytes(mapID));
		byte[] setmapMessage = _setmapMessage.ToArray();

		// Sent reliably and handled on receipt by lobbyListener.SetMapID rather than
		// updateListener.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, setmapMessage);
	}
		
	public Participant GetMyParticipant()
	{
		return PlayGamesPlatform.Instance.RealTime.GetSelf();
	}

	public string GetMyParticipantId()
	{
		return PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId;
	}

	public List<Participant> GetAllPlayers()
	{
		return PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
	}

	public void OnLeftRoom()
	{
		showingWaitingRoom = false;
		ShowMPStatus(MultiplayState.ON_LEFT_ROOM, "We have left the room.");

		if(updateListener != null)
		{
			updateListener.LeftRoomConfirmed();
		}
	}

	static MultiplayerController() {
	}

	private void StartMatchMaking()
	{
		showingWaitingRoom = false;
		// Passing this registers the controller as the listener, so room setup, connection and
		// message callbacks come back to the methods below.
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(this.minimumOpponents, this.maximumOpponents, this.gameVariation, this);
	}

	private void StartMatchMakingFriend()
	{
		showingWaitingRoom = false;
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(this.minimumOpponents, this.maximumOpponents, this.gameVariation, this);
	}

	public void LeaveGame()
	{
		PlayGamesPlatform.Instance.RealTime.LeaveRoom();
	}

	private void ShowMPStatus(MultiplayState state, string message)
	{
		if (lobbyListener != null) {
			lobbyListener.SetLobbyStatusMessage (state, message);
		}
	}

	public void SendMyUpdate(float posX, float posY, Vector2 velocity, float rotY)
	{
		// Clearing first is what keeps the array at exactly 22 bytes; the receiver drops any other
		// length.
		_updateMessage.Clear();
		_updateMessage.Add(_protocolVersion);
		_updateMessage.Add((byte)'U');
		_updateMessage.AddRange(BitConverter.GetBytes(posX));
		_updateMessage.AddRange(BitConverter.GetBytes(posY));
		_updateMessage.AddRange(BitConverter.GetBytes(velocity.x));
		_updateMessage.AddRange(BitConverter.GetBytes(velocity.y));
		_updateMessage.AddRange(BitConverter.GetBytes(rotY));
		byte[] update = _updateMessage.ToArray();

		// Sent unreliably, since a lost position update is soon replaced by the next one.
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, update);
	}

	public void SendForceUpdate(float posX, float posY, Vector2 velocity, float rotY)
	{
		_updateMessage.Clear();
		_updateMessage.Add(_protocolVersion);
		// Same layout as SendMyUpdate; only the 'I' type tells the receiver to call
		// UpdateForceReceived instead of UpdateReceived.
		_updateMessage.Add((byte)'I');
		_updateMessage.AddRange(BitConverter.GetBytes(posX));
		_updateMessage.AddRange(BitConverter.GetBytes(posY));
		_updateMessage.AddRange(BitConverter.GetBytes(velocity.x));
		_updateMessage.AddRange(BitConverter.GetBytes(velocity.y));
		_updateMessage.AddRange(BitConverter.GetBytes(rotY));
		byte[] update = _updateMessage.ToArray();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, update);
	}

	public void SendAnimState(int animID)
	{
		_updateMessage.Clear();
		_updateMessage.Add(_protocolVersion);
		_updateMessage.Add((byte)'A');
		// The cast keeps only the low 8 bits, so 260 arrives as 4; the receiver reads it back as 0
		// to 255.
		_updateMessage.Add((byte) animID);
		byte[] update = _updateMessage.ToArray();

		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(false, update);
	}

	public void SendState(int state)
	{
		_updateMessage.Clear();
		_updateMessage.Add(_protocolVersion);
		_updateMessage.Add((byte)'S');
		_updateMessage.AddRange(BitConverter.GetBytes(state));
		byte[] update = _updateMessage.ToArray();

		// send state reliable!
		PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, update);
	}

	public void SignInAndStartMPGame()
	{
		// If Authenticate reports failure, nothing happens and no status is shown.
		if (!PlayGamesPlatform.Instance.localUser.authenticated)
		{
			// Sign in with Google Play Games
			PlayGamesPlatform.Instance.localUser.Authenticate(success => {
				if (success)
				{
					//start matchmaking
					StartMatchMaking();
				}
			});
		}
		else
		{
			StartMatchMaking();
		}
	}

	public void SignInAndStartMPFriendGame()
	{
		if (!PlayGamesPlatform.Instance.localUser.authenticated)
		{
			// Sign in with Google Play Games
			PlayGamesPlatform.Instance.localUser.Authenticate(success => {
				if (success)
				{
					//start matchmaking
					StartMatchMakingFriend();
				}
			});
		}
		else
		{
			StartMatchMakingFriend();
		}
	}

	public void ShowAcceptFromInbox()
	{
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(this);
	}

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}

	public bool IsAuthenticated()
	{
		return PlayGamesPlatform.Instance.localUser.authenticated;
	}

	public void TrySilentSignIn()
	{
		if (!PlayGamesPlatform.Instance.localUser.authenticated)
		{
			// Passing true asks for a sign-in without UI; the callback ignores the result, so
			// callers must check IsAuthenticated afterward.
			PlayGamesPlatform.Instance.Authenticate((bool success) => {
			}, true);
		}
	}

	public static MultiplayerController Instance
	{
		get
		{
			// Created lazily on first access, with no locking.
			if (_instance == null)
			{
				_instance = new MultiplayerController();
			}
			return _instance;
		}
	}

	public void OnRoomSetupProgress(float percent)
	{
		// The flag is reset by the StartMatchMaking methods, by a failed connection and by
		// OnLeftRoom, so each new setup opens the waiting room again.
		if (!showingWaitingRoom) {
			showingWaitingRoom = true;
			PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
		}

		ShowMPStatus(MultiplayState.ON_SETUPPROGRESS, "We are " + percent + "% done with setup");
	}

	public void OnRoomConnected(bool success)
	{
		if (success)
		{
			ShowMPStatus(MultiplayState.ON_CONNECTED_ROOM, "We are connected to the room! I would probably start our game now.");
		}
		else
		{
			// Reset so that a retry opens the waiting room again.
			showingWaitingRoom = false;
			ShowMPStatus(MultiplayState.ON_CONNECT_ERROR, "Uh-oh. Encountered some error connecting to the room.");
		}
	}

	public void OnPeersConnected(string[] participantIds)
	{
		foreach (string participantId in participantIds) {
			ShowMPStatus (MultiplayState.ON_JOIN_OPPONENT, "Player " + participantId + " has joined.");
		}
	}

	public void OnPeersDisconnected(string[] participantIds)
	{
		foreach (string participantId in participantIds) {
			ShowMPStatus (MultiplayState.ON_LEFT_OPPONENT, "Player " + participantId + " has left.");
			if(updateListener != null)
			{
				// Called once per departed id, after the lobby status for that id.
				updateListener.PlayerLeftRoom (participantId);
			}
		}
	}

	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data)
	{
		// first byte is the protocol version
		byte protocolVersion = data[0];
		// The type letter is compared with char literals below, which works because the sender
		// wrote it as a single ASCII byte.
		byte messageType = data[1];

		// The exact length check ensures the five float reads at offsets 2, 6, 10, 14 and 18 stay
		// in bounds; these offsets match the order in which SendMyUpdate writes posX, posY,
		// velocity.x, velocity.y and rotY.
		if((messageType == 'U' || messageType == 'I') && data.Length == _updateMessageLength)
		{	
			float posX = BitConverter.ToSingle(data, 2);
			float posY = BitConverter.ToSingle(data, 6);
			float velX = BitConverter.ToSingle(data, 10);
			float velY = BitConverter.ToSingle(data, 14);
			float rotY = BitConverter.ToSingle(data, 18);

			if(updateListener != null)
			{
				if(messageType == 'U')
				{
					updateListener.UpdateReceived(senderId, posX, posY, velX, velY, rotY);
				}
				else
				{
					updateListener.UpdateForceReceived(senderId, posX, posY, velX, velY, rotY);
				}
			}
		}

		else if(messageType == 'F' && data.Length == _finishMessageLength)
		{	
			// Reads the 4-byte float that follows the 2 header bytes.
			float totalTime = BitConverter.ToSingle(data, 2);

			if(updateListener != null)
				updateListener.PlayerFinished(senderId, totalTime);
		}

		else if(messageType == 'M' && data.Length == _setmapMessageLength)
		{	
			int mapID = BitConverter.ToInt32(data, 2);

			if(lobbyListener != null)
			{
				lobbyListener.SetMapID(mapID);
			}
		}

		else if(messageType == 'A' && data.Length == 3)
		{	
			// 3 bytes = 2 header bytes + the single animation byte from SendAnimState.
			int animID = data[2];

			if(updateListener != null)
				updateListener.UpdateAnimation(senderId, animID);
		}

		else if(messageType == 'S' && data.Length == 6)
		{	
			// The 6-byte length matches the 2 header bytes plus the 4-byte int written by
			// SendState.
			int state = BitConverter.ToInt32(data, 2);

			if(updateListener != null)
				updateListener.UpdateState(senderId, state);
		}
	}

	public void OnParticipantLeft (Participant participant)
	{
		// Only updates the lobby status; unlike OnPeersDisconnected, it does not call
		// updateListener.PlayerLeftRoom.
		ShowMPStatus (MultiplayState.ON_LEFT_OPPONENT, "Player " + participant.ParticipantId + " has left.");

	}
}
