using UnityEngine;

/// <summary>
/// Opens and closes the dialog it sits on for UIMainControl: opening shows the object and lets
/// every IDialog on it fill itself; closing lets them hide themselves (some play a closing
/// animation first). A dialog object with no IDialog is simply hidden.
/// </summary>
public class UIDialogCloser : MonoBehaviour
{
	public void Open()
	{
		gameObject.SetActive(true);

		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			IDialog dialog = behaviour as IDialog;
			if (dialog != null)
			{
				dialog.Init();
			}
		}
	}

	public void Close()
	{
		bool hasDialog = false;
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			IDialog dialog = behaviour as IDialog;
			if (dialog != null)
			{
				hasDialog = true;
				dialog.close();
			}
		}

		if (!hasDialog)
		{
			gameObject.SetActive(false);
		}
	}
}
