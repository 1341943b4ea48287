/// <summary>
/// A stage object that a remote (switch, teleporter) can trigger: FindAction tells whether it
/// answers to that action type and group, ReciveAction runs it.
/// </summary>
public interface IActionRecive
{
	bool FindAction(string type, int groupID);
	void ReciveAction();
}
