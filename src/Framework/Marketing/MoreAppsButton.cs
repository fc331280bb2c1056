using TelraTia.AgeGates;
using UnityEngine;

/// <summary>
/// The "More Apps" cross-promotion button. Leaving the game for the app store is for parents: a tap opens the
/// age gate and only a passed gate opens the store page.
/// </summary>
public class MoreAppsButton : UIButton
{
	#region Constants

	/// <summary>
	/// Store page listing the maker's other apps.
	/// </summary>
	public const string MORE_APPS_URL = "YOUR_MORE_APPS_URL";

	#endregion

	#region Public properties

	/// <summary>
	/// The screen the button is shown on (e.g. "MainMenu").
	/// </summary>
	public string Location { get; set; }

	#endregion

	#region UIButton

	public override void OnButtonFire()
	{
		base.OnButtonFire();

		AgeGateBuilder builder = new AgeGateBuilder();
		builder.Succeeded += OpenMoreApps;
		builder.ShowAgeGate();
	}

	#endregion

	#region Private methods

	private void OpenMoreApps()
	{
		Application.OpenURL( MORE_APPS_URL );
	}

	#endregion
}
