using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// The multiplay lobby dialog (dialog 9). It starts a quick match, a game with invited friends or
/// one from the invitation inbox through MultiplayerController, shows the room's progress, and once
/// the room is connected lets its first player choose the race map and send it ('M') to the
/// others. Every player then loads the in-game scene, which plays a race on that map from the
/// player's own start point because currentMapID is set.
/// </summary>
public class UIMultiplay : MonoBehaviour, IDialog, MPLobbyListener
{
	public static bool isOpen = false;
	public static UIMultiplay intance;

	/// <summary>
	/// Index into the race maps (GameData.multiMapData), -1 while none is chosen.
	/// </summary>
	public static int currentMapID = -1;
	/// <summary>
	/// The local player's place in the room's player list, which picks its start point on the map;
	/// -1 while not in a room.
	/// </summary>
	public static int currentMyID = -1;
	/// <summary>
	/// Rank points gathered over the races of this run.
	/// </summary>
	public static long totalScore = 0;

	/// <summary>
	/// False while a room is being set up or the race is starting: the back key leaves the dialog
	/// open then.
	/// </summary>
	public bool canClose = true;
	public GameObject newInvitation;

	public Text statusText;
	public GameObject menuRoot;
	public GameObject waitingRoot;
	/// <summary>
	/// The race maps to choose from; the world map's data, or the game data asset, when left
	/// empty.
	/// </summary>
	public GameData gameData;

	bool isInRoom;
	bool isStarting;

	void Awake()
	{
		intance = this;
	}

	void OnDestroy()
	{
		if (intance == this)
			intance = null;
		if (MultiplayerController.Instance.lobbyListener == (MPLobbyListener)this)
			MultiplayerController.Instance.lobbyListener = null;
	}

	void OnEnable()
	{
		isOpen = true;
		isStarting = false;
		MultiplayerController.Instance.lobbyListener = this;

		statusText.text = string.Empty;
		ShowMenu(true);
	}

	void OnDisable()
	{
		isOpen = false;
		canClose = true;

		// Closing the lobby before the race gives the room up; loading the race keeps it.
		if (!isStarting)
		{
			if (isInRoom)
			{
				isInRoom = false;
				MultiplayerController.Instance.LeaveGame();
			}
			if (MultiplayerController.Instance.lobbyListener == (MPLobbyListener)this)
				MultiplayerController.Instance.lobbyListener = null;
		}
	}

	public void Init()
	{
		gameObject.SetActive(true);
	}

	public void close()
	{
		gameObject.SetActive(false);
	}

	public void OnQuickMatch()
	{
		SoundManager.Instance.PlaySFX("3");
		StartSearch("Searching for players...");
		MultiplayerController.Instance.SignInAndStartMPGame();
	}

	public void OnInviteFriends()
	{
		SoundManager.Instance.PlaySFX("3");
		StartSearch("Inviting friends...");
		MultiplayerController.Instance.SignInAndStartMPFriendGame();
	}

	public void OnInbox()
	{
		SoundManager.Instance.PlaySFX("3");
		newInvitation.SetActive(false);
		StartSearch("Opening invitations...");
		MultiplayerController.Instance.ShowAcceptFromInbox();
	}

	/// <summary>
	/// Gives up the room being set up and goes back to the lobby's buttons.
	/// </summary>
	public void OnCancel()
	{
		if (isStarting)
			return;

		SoundManager.Instance.PlaySFX("4");
		if (isInRoom)
		{
			isInRoom = false;
			MultiplayerController.Instance.LeaveGame();
		}
		ResetRoom();
	}

	void StartSearch(string message)
	{
		currentMapID = -1;
		currentMyID = -1;
		isInRoom = true;
		canClose = false;
		statusText.text = message;
		ShowMenu(false);
	}

	void ResetRoom()
	{
		currentMapID = -1;
		currentMyID = -1;
		canClose = true;
		ShowMenu(true);
	}

	void ShowMenu(bool isShow)
	{
		menuRoot.SetActive(isShow);
		waitingRoot.SetActive(!isShow);
	}

	public void SetLobbyStatusMessage(MultiplayState state, string message)
	{
		statusText.text = message;

		switch (state)
		{
			case MultiplayState.ON_SETUPPROGRESS:
				isInRoom = true;
				canClose = false;
				ShowMenu(false);
				break;
			case MultiplayState.ON_CONNECTED_ROOM:
				OnRoomConnected();
				break;
			case MultiplayState.ON_CONNECT_ERROR:
			case MultiplayState.ON_LEFT_ROOM:
				if (!isStarting)
				{
					isInRoom = false;
					ResetRoom();
				}
				break;
		}
	}

	/// <summary>
	/// The first player of the room chooses the map for everyone; the others wait for it.
	/// </summary>
	void OnRoomConnected()
	{
		currentMyID = GetMyIndex();

		if (currentMyID == 0)
		{
			int mapID = ChooseMap();
			MultiplayerController.Instance.SendSetMapID(mapID);
			// The message goes to the others only, so the chooser takes the map itself.
			SetMapID(mapID);
		}
		else
		{
			statusText.text = "Waiting for the map...";
		}
	}

	public void SetMapID(int mapID)
	{
		currentMapID = mapID;
		if (currentMyID < 0)
			currentMyID = GetMyIndex();

		StartGame();
	}

	/// <summary>
	/// The place in the list the race itself uses (mpplayer numbers the players in the same
	/// order).
	/// </summary>
	int GetMyIndex()
	{
		List<Participant> players = MultiplayerController.Instance.GetAllPlayers();
		string myId = MultiplayerController.Instance.GetMyParticipantId();
		return Mathf.Max(0, players.FindIndex(p => p.ParticipantId == myId));
	}

	int ChooseMap()
	{
		int mapCount = gameData.multiMapData != null ? gameData.multiMapData.Length : 0;
		return mapCount > 0 ? Random.Range(0, mapCount) : 0;
	}

	void StartGame()
	{
		if (isStarting)
			return;
		isStarting = true;
		canClose = false;

		// The in-game scene plays a race because currentMapID is set.
		SceneLoader.instance.Show();
		// Reward effects still in flight are cleared before the scene changes.
		CommonObtainDirector.Instance.ClearAll();
		Application.LoadLevel((int)SCENE_INDEX.INGAME);
	}
}
