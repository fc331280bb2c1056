/*
 * Shows the build version label and wraps the settings view's open and close in circle
 * transitions. The reveal starts as the view opens, and the base close runs only after the hide
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Exposes a handler for the settings menu view.
/// </summary>
public class SettingsMenuView : View
{
	#region Variables

	[SerializeField]
	private TextMesh m_VersionLabel;

	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();

		if (m_VersionLabel != null)
		{
			m_VersionLabel.text = Utils.GetVersionLabelString();
		}
	}

	protected override void OnViewOpened()
	{
		// The null is cast to Action to pick that ShowScreen overload without a callback.
		SingletonComponent<CircleTransitionManager>.Instance.ShowScreen((Action)null);
		
		base.OnViewOpened();

		AndroidModel.AdShowFailed();
	}

	public override void CloseView(Dictionary<string, object> parameters)
	{
		SingletonComponent<CircleTransitionManager>.Instance.HideScreen(delegate()
		{
			base.CloseView(parameters);
		});
		
		AndroidModel.AdShowFailed();
	}
	#endregion
}
