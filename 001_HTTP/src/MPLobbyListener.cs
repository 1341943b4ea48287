/// <summary>
/// Receives the room's progress and the map chosen by the room's first player while the lobby is
/// up.
/// </summary>
public interface MPLobbyListener
{
	void SetLobbyStatusMessage(MultiplayState state, string message);
	void SetMapID(int mapID);
}
