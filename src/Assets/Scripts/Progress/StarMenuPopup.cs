/*
 * Opens the star menu as a popup over a blurred snapshot of the screen and closes it in reverse.
 * On load it takes a screenshot from the GUI camera. The callback fades the background in, moves
 * the scene out and shows the panel, and the star counter fades in once the panel's show animation
 * ends. Closing resumes the pause manager, then hides the panel and fades the background out on
 * the same 0.2 second timing before the base close runs. The screenshot texture is released only
 * after the view has fully closed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class StarMenuPopup : PopupView
{
	#region Constants

	private const float BLUR_BACKGROUND_TIME = 0.2f;

	#endregion

	#region Variables

	[Header("Panel")]
	[SerializeField]
	protected UIPanel m_Panel;

	[Header("Star Count")]
	[SerializeField]
	protected StarCounter m_StarCount;

	private CameraScreenshot m_CameraScreenshot;
	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();

		if (m_StarCount != null)
		{
			// The counter's button is disabled so the counter is display-only here, and the
			// counter starts invisible until the panel has finished showing.
			UIButton starCounterButton = m_StarCount.GetComponentInChildren<UIButton>(true);

			if (starCounterButton != null)
			{
				starCounterButton.enabled = false;
			}

			if (m_StarCount != null)
			{
				m_StarCount.Fade(0, 0);
			}
		}
	}

	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);

		m_CameraScreenshot = CameraManager.Instance.GUICamera.GetComponent<CameraScreenshot>();

		if (m_CameraScreenshot != null)
		{
			m_CameraScreenshot.TakeScreenshot(OnCameraScreenshotTaken, true, "starMenuPopup");
		}
		else
		{
			// Without a screenshot component, the null texture path skips the blur and goes
			// straight to showing the panel.
			OnCameraScreenshotTaken(null);
		}

		//If a voice-over line is playing (like Gruul hurting himself), kill it and let our voice-over begin.
		SingletonComponent<TelraTia.Voiceovers.VoiceoverManager>.Instance.Stop();
	}

	public override void CloseView(Dictionary<string, object> parameters)
	{
		PauseManager.Instance.VOPausable = true;
		PauseManager.Instance.Resume();
		MoveSceneOut(false);

		if (m_BlurryBackground != null)
		{
			// The panel hide uses the blur duration, so the panel and the background finish
			// together.
			m_Panel.m_AnimationDuration = BLUR_BACKGROUND_TIME;
			m_Panel.Hide(true);

			//for a more motion picture feel start to de-blur
			StartCoroutine(GenericFunctions.FadeRenderer(m_BlurryBackground, 0, BLUR_BACKGROUND_TIME, 0, false, delegate()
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

		if (m_CameraScreenshot != null)
		{
			m_CameraScreenshot.DestroyTexture();
		}
	}

	#endregion

	#region Private functions

	private void OnCameraScreenshotTaken(Texture2D tex)
	{
		if (tex == null)
		{
			OnBackgroundBlurComplete();
			return;
		}

		m_BlurryBackground.material.SetTexture("_MainTex", tex);

		m_BlurryBackground.material.color = new Color(1, 1, 1, 0);

		//for a more motion picture feel start to de-blur
		StartCoroutine(GenericFunctions.FadeRenderer(m_BlurryBackground, 1, BLUR_BACKGROUND_TIME, 0, false, OnBackgroundBlurComplete));
	}

	private void OnBackgroundBlurComplete()
	{
		MoveSceneOut(true);

		m_Panel.PanelAnimationComplete = OnPanelAnimationDone;
		m_Panel.Show(true);
	}

	private void OnPanelAnimationDone(bool isHidden)
	{
		if (!isHidden && m_StarCount != null && m_StarCount != null)
		{
			m_StarCount.Fade(1, BLUR_BACKGROUND_TIME);
		}
	}

	protected override IEnumerator SetupOutline()
	{
		m_OutlineText.text = LocalizationManager.Instance.GetLocalizedString("CHEST_MENU");

		yield return base.SetupOutline();
	}

	#endregion
}
