/*
 * Pauses the game while the in-game pause popup is shown and sends telemetry for its buttons.
 * Loading pauses the game. Opening creates the marketing helper, shows its more-apps content and
 * moves the scene out. Closing moves the scene back, hides that content and fades the blurred
 * background over 0.25 seconds before the base close. The game resumes when the view has closed
 * and again on destroy, and the play button only reports telemetry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This class handles popup this specific popup view.
/// </summary>
public class PausePopupView : InGamePopupView
{
	#region Constants
	protected const string PLAY_OPTION_PARAM = "PLAY_OPTION";
	#endregion

	#region Variables
	[SerializeField]
	private UIButton m_PlayButton;

	private PauseMenuMarketing m_Marketing;
	#endregion

	#region Unity functions

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		PauseManager.Instance.Pause();
	}

	protected override void OnViewOpened()
	{
		base.OnViewOpened();

		m_Marketing = new PauseMenuMarketing();
		m_Marketing.ShowMoreApps();

		MoveSceneOut(true);
	}

	public override void CloseView(Dictionary<string, object> parameters)
	{
		MoveSceneOut(false);

		if (m_BlurryBackground != null)
		{
			m_Marketing.HideMoreApps();

			//for a more motion picture feel start to de-blur
			StartCoroutine(GenericFunctions.FadeRenderer(m_BlurryBackground, 0, 0.25f, 0, false, delegate()
			{
				base.CloseView(parameters);
			}));
		}
		else
		{
			base.CloseView(parameters);
		}
	}

	/// <summary>
	/// Called when the view has been fully closed.
	/// </summary>
	protected override void OnViewClosed()
	{
		base.OnViewClosed();

		PauseManager.Instance.Resume();
	}

	protected override void Awake()
	{
		base.Awake();

		if (m_PlayButton != null)
		{
			m_PlayButton.ButtonFiredResponse += OnPlayButtonFired;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		PauseManager.Instance.Resume();
		
		// Requires OnViewOpened to have run, since that is where m_Marketing is created.
		m_Marketing.Destroy();
		m_Marketing = null;

		if (m_PlayButton != null)
		{
			m_PlayButton.ButtonFiredResponse -= OnPlayButtonFired;
		}
	}

	protected override IEnumerator SetupOutline()
	{
		m_OutlineText.text = LocalizationManager.Instance.GetLocalizedString("PAUSE_SCREEN");

		yield return base.SetupOutline();
	}
	#endregion

	#region Protected functions

	protected override void OnSubMapButtonFire()
	{
		base.OnSubMapButtonFire();

		// Telemetry is sent after the base handler, tagged with the submap option.
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.PAUSE_BUTTON_TAPPED, SUBMAP_OPTION_PARAM);
	}

	protected override void OnRestartButtonFired()
	{
		// Playing sound effects are stopped before the base restart handler runs.
		AudioManager.Instance.StopSFX();
		base.OnRestartButtonFired();

		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.PAUSE_BUTTON_TAPPED, RESTART_OPTION_PARAM);
	}

	protected void OnPlayButtonFired()
	{
		Telemetry.SendTelemetryEvent(Telemetry.eCustomTelemetryEvents.PAUSE_BUTTON_TAPPED, PLAY_OPTION_PARAM);
	}
	#endregion
}
