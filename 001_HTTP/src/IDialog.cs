/// <summary>
/// A dialog that fills itself when opened (Init) and hides itself when closed (close).
/// </summary>
public interface IDialog
{
	void Init();
	void close();
}
