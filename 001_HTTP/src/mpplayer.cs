/*
 * Runs the local side of a multiplayer race. On Start, when a map is selected, it registers as the
 * controller's update listener. It then creates an opponent object for each other participant and
 * a finish-time entry for every participant, and routes the local character's animation and state
 * callbacks out to peers. Each unpaused frame it checks silent opponents once per interval and
 * broadcasts the local position, velocity and model yaw. Incoming messages reach the opponent
 * matching the sender id only after setup marks the game ready. Awake stores a static instance so
 * that static SelfFinish and isSelfClear can reach the local participant id.
 */
using UnityEngine;
using System.Collections.Generic;

public class mpplayer : MonoBehaviour, MPUpdateListener
{
  /// <summary>
  /// While true, Update does the network work; the timed single-player branch runs only when this
  /// is false.
  /// </summary>
  private bool _multiplayerGame = true;

	public GameObject playerBooto;
	public Transform playerBootoTransform;
	public Transform playerBootoModelTransform;
	private CharControl playerBootoControl;

  public GUISkin guiSkin;
  public GameObject background;
  public Sprite[] backgroundSprites;

  public float[] startTimesPerLevel;
  public int[] lapsPerLevel;

  public bool _paused;
  private float _timeLeft;
  private float _timePlayed;
  private int _lapsRemaining;
  private bool _showingGameOver;
  private string gameOvertext;

  public GameObject opponentPrefab;
  private bool _multiplayerReady;

  public string _myParticipantId;
  private Dictionary<string, OpponentPlayer> _opponentScripts;

  private float _nextBroadcastTime = 0;

  /// <summary>
  /// Keyed by participant id, including the local player. A negative value means not finished; any
  /// other value is a finish time, or 999999 for someone who left.
  /// </summary>
  public static Dictionary<string, float> _finishTimes;
  public static List<GooglePlayGames.BasicApi.Multiplayer.Participant> mpPlayerList;

  private float _nextCarAngleTarget = Mathf.PI;
  /// <summary>
  /// Start position for participant index 0; each later index sits _startingPointYOffset higher, so
  /// index 2 starts at y = -0.2935925 + 0.4.
  /// </summary>
  private Vector2 _startingPoint = new Vector2(-5.128325f, -0.2935925f);
  private float _startingPointYOffset = 0.2f;
	private float _nextTimeoutCheck = 0;
  /// <summary>
  /// Seconds of silence from an unfinished opponent before they are treated as having left.
  /// </summary>
  public float timeOutThreshold = 5;
  private float _timeOutCheckInterval = 1;

	private const float FINISH_TARGET = Mathf.PI;

  public static System.Action OnUpdateFinishTime;
  public static System.Action OnCountDown;

	/// <summary>
	/// Ignored until SetupMultiplayerGame has built the opponent table; then forwarded to the
	/// opponent keyed by senderId.
	/// </summary>
	public void UpdateReceived(string senderId, float posX, float posY, float velX, float velY, float rotY) {
    if (_multiplayerReady) {
      OpponentPlayer opp = _opponentScripts[senderId];
      if (opp != null) opp.SetTransformInfomation(posX, posY, velX, velY, rotY);
    }
	}

  /// <summary>
  /// Same routing as UpdateReceived, but uses the opponent's force-based setter.
  /// </summary>
  public void UpdateForceReceived(string senderId, float posX, float posY, float velX, float velY, float rotY) {
    if (_multiplayerReady) {
      OpponentPlayer opp = _opponentScripts[senderId];
      if (opp != null) opp.SetTransformInfomationForce(posX, posY, velX, velY, rotY);
    }
  }

  public void UpdateState(string senderId, int state) {
    if (_multiplayerReady) {
      OpponentPlayer opp = _opponentScripts[senderId];
      if (opp != null)
        opp.SetState(state);
    }
  }

  public void UpdateAnimation(string senderId, int animState) {
    if (_multiplayerReady) {
      OpponentPlayer opp = _opponentScripts[senderId];
      if (opp != null)
        opp.SetAnimation(animState);
    }
  }

  /// <summary>
  /// Only opponents still racing can time out. With a threshold of 5 and Time.time 20, a
  /// lastUpdateTime below 15 counts as leaving.
  /// </summary>
  private void CheckForTimeOuts() {
    if (Time.timeScale > 0 && GameManager.instance.isGameStarted) { //If the game is not paused
      foreach (string participantId in _opponentScripts.Keys) {
        if (_finishTimes[participantId] < 0) {
          if (_opponentScripts[participantId].lastUpdateTime < Time.time - timeOutThreshold) {
            PlayerLeftRoom(participantId);
          }
        }
      }
    }
  }

  /// <summary>
  /// Clears the static instance, the listener and the event so nothing calls into this destroyed
  /// object later.
  /// </summary>
  public void OnDestroy() { 
    instance = null;
    MultiplayerController.Instance.updateListener = null;
    OnUpdateFinishTime = null;
  }

	void Start()
  {
    // Starts paused; only SetupMultiplayerGame unpauses, so with no selected map (-1) Update never
    // does work.
    _paused = true;
		if(UIMultiplay.currentMapID>-1)
		{
	    MultiplayerController.Instance.updateListener = this;
	    SetupMultiplayerGame();
	    mpPlayerList = MultiplayerController.Instance.GetAllPlayers();
	    playerBooto = GameManager.instance.player;
	    playerBootoControl = playerBooto.GetComponent<CharControl>();
	    playerBootoTransform = playerBooto.transform;
	    playerBootoModelTransform = playerBootoControl.Model;

	    // The character invokes these on animation or state changes, and they relay the value to
	    // peers.
	    playerBootoControl.animAction = DoMultiplayAnimUpdate;
	    playerBootoControl.stateAction = DoMultiPlayStateUpdate;
		}
  }

  /// <summary>
  /// Only the first finish message sets the time and fires OnCountDown; repeats still raise
  /// OnUpdateFinishTime.
  /// </summary>
  public void PlayerFinished(string senderId, float finalTime) {
    if (_finishTimes[senderId] < 0) {
      _finishTimes[senderId] = finalTime;
      OnCountDown();
    }

    if (OnUpdateFinishTime != null) OnUpdateFinishTime();
  }

  /// <summary>
  /// Sends the finish to peers before recording it locally. Needs Awake and SetupMultiplayerGame to
  /// have set instance and _finishTimes.
  /// </summary>
  public static void SelfFinish(float finalTime) {
    MultiplayerController.Instance.SendFinishMessage(finalTime);
    string partId = instance._myParticipantId;
    if (_finishTimes[partId] < 0) {
      _finishTimes[partId] = finalTime;
      OnCountDown();
    }

    if (OnUpdateFinishTime != null) OnUpdateFinishTime();
  }

  /// <summary>
  /// The initial -1 gives false; any positive recorded time gives true.
  /// </summary>
  public static bool isSelfClear() {
    string partId = instance._myParticipantId;

    if (_finishTimes[partId] > 0f)
    {
      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// Leavers marked 999999 count as finished; an empty table returns true.
  /// </summary>
  public static bool isAllClear() {
    bool fin = true;

    foreach (float finTimes in _finishTimes.Values) {
      if (0f > finTimes)
      {
        fin = false;
        break;
      }
    }

    return fin;
  }

  /// <summary>
  /// Rank counts the times strictly lower than ours, so times 12, 9, 15 with ours 12 give rank 1,
  /// "2nd". Returns early while anyone is unfinished, and tied times share a rank.
  /// </summary>
  private void CheckForMPGameOver() {
    float myFinalTime = _finishTimes[_myParticipantId];
    int myRank = 0;
    foreach (float finalTime in _finishTimes.Values) {
      if (finalTime < 0) { // someone hasn't finished yet
        return;
      } else if (finalTime < myFinalTime) {
        myRank++;
      }
    }

    string[] rankNames = {"1st", "2nd", "3rd", "4th"};
    gameOvertext = "Game over! You are in " + rankNames[myRank] + " place!";
    PauseGame();
    _showingGameOver = true;
    Invoke("LeaveMPGame", 3.0f); // Call LeaveMPGame() 3 seconds from now
  }

  public void LeftRoomConfirmed() {
    MultiplayerController.Instance.updateListener = null;
  }

  private void LeaveMPGame() {
    MultiplayerController.Instance.LeaveGame();
  }

  /// <summary>
  /// Each participant's index in the controller's list sets both its starting lane and car number
  /// i+1. The local player gets a finish entry but no opponent object.
  /// </summary>
  public void SetupMultiplayerGame() {
    _paused = false;
    MultiplayerController.Instance.updateListener = this;
    _myParticipantId = MultiplayerController.Instance.GetMyParticipantId();
    List<GooglePlayGames.BasicApi.Multiplayer.Participant> players = MultiplayerController.Instance.GetAllPlayers();
    _opponentScripts = new Dictionary<string, OpponentPlayer>(players.Count - 1);
    _finishTimes = new Dictionary<string, float>(players.Count);

    for (int i = 0; i < players.Count; i++) {
      string partId = players[i].ParticipantId;
      _finishTimes[partId] = -1f;

      Vector3 playerStart = new Vector3(_startingPoint.x, _startingPoint.y + i * _startingPointYOffset, 0);
      if (partId != _myParticipantId) {
        GameObject obj = Instantiate(opponentPrefab, playerStart, Quaternion.identity);
        OpponentPlayer script = obj.GetComponent<OpponentPlayer>();
        script.SetCarNumber(i+1);
        _opponentScripts[partId] = script;
      }
    }

    _lapsRemaining = 1;
    _timePlayed = 0;

    // Set last, so handlers never see a half-built opponent table.
    _multiplayerReady = true;
  }

  private void PauseGame() {
    _paused = true;
  }

  /// <summary>
  /// Pauses, shows the message, then loads the main menu three seconds later.
  /// </summary>
  private void ShowGameOver(bool didWin) {
    gameOvertext = didWin ? "Woo hoo! You win!" : "Awww... better luck next time";

    PauseGame();
    _showingGameOver = true;
    Invoke("StartNewGame", 3.0f); // Call StartNewGame() 3 seconds from now
  }
  public static mpplayer instance;
  public void Awake() {
    instance = this;
  }

  private void StartNewGame() {
    Application.LoadLevel("MainMenu");
  }

  /// <summary>
  /// Draws a Quit button over the top-left tenth of the screen, and the game-over box in the middle
  /// half while it is showing.
  /// </summary>
  private void OnGUI__() {
    if (_multiplayerGame && GUI.Button(new Rect(0,0,Screen.width * 0.1f, Screen.height * 0.1f), "Quit")) { // Back Button
      MultiplayerController.Instance.LeaveGame();
    }

    if (_showingGameOver) {
      GUI.skin = guiSkin;
      GUI.Box(new Rect(Screen.width*0.25f, Screen.height*0.25f, Screen.width*0.5f, Screen.height*0.5f), gameOvertext);
    }
  }

  /// <summary>
  /// An unfinished leaver gets 999999, so ranking and isAllClear treat them as finished last, and
  /// their opponent is set to state 2. A player who already finished keeps their time.
  /// </summary>
  public void PlayerLeftRoom(string participantId) {
    if (_finishTimes[participantId] < 0) {
      _finishTimes[participantId] = 999999;
      if (_opponentScripts[participantId] != null)
        _opponentScripts[participantId].SetState(2);
    }
  }

  public void DoMultiplayAnimUpdate(int animID)
  {
    MultiplayerController.Instance.SendAnimState(animID);
  }

  public void DoMultiPlayStateUpdate(int state)
  {
    MultiplayerController.Instance.SendState(state);
  }

  private void DoMultiplayerUpdate() {
    // Runs the timeout scan at most once per _timeOutCheckInterval seconds.
    if (Time.time > _nextTimeoutCheck) {
      CheckForTimeOuts();
      _nextTimeoutCheck = Time.time + _timeOutCheckInterval;
    }

    _timePlayed += Time.deltaTime;

    // While grounded, position is sent every frame and each send pushes the next airborne send
    // 0.08 s ahead. In the air, it is sent at most once per 0.08 s.
    if (playerBootoControl.Grounded)
    {
      MultiplayerController.Instance.SendMyUpdate(playerBootoTransform.position.x, playerBootoTransform.position.y, playerBooto.GetComponent<Rigidbody2D>().velocity, playerBootoModelTransform.eulerAngles.y);
      _nextBroadcastTime = Time.time + 0.08f;
    }
    else if (Time.time > _nextBroadcastTime) { //Only send updates about 12 times per second
      MultiplayerController.Instance.SendMyUpdate(playerBootoTransform.position.x, playerBootoTransform.position.y, playerBooto.GetComponent<Rigidbody2D>().velocity, playerBootoModelTransform.eulerAngles.y);
      _nextBroadcastTime = Time.time + 0.08f;
    }
  }

  // Update is called once per frame
  void Update()
  {
    // Stays paused before setup and after a game over.
    if (_paused) return;

    if (_multiplayerGame) {
      DoMultiplayerUpdate();
    } else { // Regular game
      // In a single-player game, running out of time shows the losing message.
      _timeLeft -= Time.deltaTime;
      if (_timeLeft <= 0) {
        ShowGameOver(false);
        return;
      }
    }


  }
}
