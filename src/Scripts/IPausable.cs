/// <summary>
/// Implement this iterface on pausable dialogs.
/// </summary>
public interface IPausable
{
	/// <summary>
	/// Each OnPause is expected to be paired with an OnResume.
	/// </summary>
	void OnPause();
	void OnResume();
}
