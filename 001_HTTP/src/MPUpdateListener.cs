/// <summary>
/// Receives the race messages of the other players in a multiplay room.
/// </summary>
public interface MPUpdateListener
{
	void LeftRoomConfirmed();
	void PlayerLeftRoom(string participantId);
	void UpdateReceived(string senderId, float posX, float posY, float velX, float velY, float rotY);
	void UpdateForceReceived(string senderId, float posX, float posY, float velX, float velY, float rotY);
	void PlayerFinished(string senderId, float finalTime);
	void UpdateAnimation(string senderId, int animState);
	void UpdateState(string senderId, int state);
}
