/// <summary>
/// A stage object that records its start state and returns to it when the player retries after a
/// death.
/// </summary>
public interface ISaveRestore
{
	void SaveStatus();
	void RestoreStatus();
}
