/// <summary>
/// The native (Android) ad layer: ad views the network has put over the game.
/// </summary>
public static class AndroidModel
{
	/// <summary>
	/// Whether an ad is on screen.
	/// </summary>
	public static bool IsAdOnScreen { get; private set; }

	/// <summary>
	/// Removes any ad from the screen, so the player gets the play field back.
	/// </summary>
	public static void AdShowFailed()
	{
		IsAdOnScreen = false;
	}
}
