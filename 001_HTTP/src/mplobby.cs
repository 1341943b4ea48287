/*
 * Registers itself as the MultiplayerController lobby listener when the scene starts.
 */
using UnityEngine;

public class mplobby : MonoBehaviour , MPLobbyListener {
	void Start () 
    {
		MultiplayerController.Instance.lobbyListener = this;
	}
	
	void Update () {
	
	}
	
	public void HideLobby() {}
	public void SetLobbyStatusMessage(MultiplayState state, string message){}

	public void SetMapID (int mapID)
	{
	}
}
