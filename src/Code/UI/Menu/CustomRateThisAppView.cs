/*
 * Rate-this-app view that pauses the game while it is open and resumes it on close. The static
 * method checks the flow manager's last view and action keys after returning from the age gate. On
 * success it passes the rate press to the rate manager and, if asked, closes the views. On any
 * other action from the age gate it closes them. It returns true only for the success case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Applies a custom age verification prior to showing rate it popup
/// </summary>
public class CustomRateThisAppView : RateThisAppView
{
	protected const int NUM_AGE_GATE_FAILS_FOR_FORCE_CLOSE = 2;
	[SerializeField] protected int m_NumAgeGateFails;

	private const string AGE_GATE_VIEW_NAME = "AGE_GATE_POPUP";
	private const string AGE_GATE_OPEN_ACTION = "GO_TO_AGE_GATE";
	private const string AGE_GATE_SUCCESS_TAG = "SUCCESS";

	/// INTERFACE METHODS

	//-------------------------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();

		SetupButtons();
	}

	//-------------------------------------------------------------------------
	public static bool OnReturnFromRateThisAppAgeGate(bool forceCloseView = false)
	{
		// Check if last view was AGE_GATE and action was a success
		if(FlowManager.Instance.LastActiveViewKey.CompareTo(AGE_GATE_VIEW_NAME) == 0)
		{
			if(FlowManager.Instance.LastUsedActionKey.CompareTo(AGE_GATE_SUCCESS_TAG) == 0)
			{
				SingletonComponent<RateThisAppManager>.Instance.HandleRateItPressed();

				// Force close the rate it / age gate views
				if(forceCloseView)
				{
					// The close comes after the rate press has been handled, so both happen on the
					// same return.
					FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
				}

				return true;
			}
			else
			{
				// A non-success action from the age gate closes additively and still returns
				// false.
				FlowManager.Instance.TriggerAction("CLOSE", null, null, LoadSceneMode.Additive);
			}
		}

		return false;
	}

	//-------------------------------------------------------------------------
	public override void GainFocus(Dictionary<string, object> parameters)
	{
		base.GainFocus(parameters);
	}

	//-------------------------------------------------------------------------
	public override void OnViewLoaded(Dictionary<string, object> parameters)
	{
		base.OnViewLoaded(parameters);
	}

	/// OVERRIDES

	//-------------------------------------------------------------------------
	protected override void OnViewOpened()
	{
		base.OnViewOpened();

		// Pause here and Resume in OnViewClosed form a pair, so an open must be matched by a close
		// to unpause.
		PauseManager.Instance.Pause();
	}

	//-------------------------------------------------------------------------
	protected override void OnViewClosed()
	{
		base.OnViewClosed();

		PauseManager.Instance.Resume();
	}

	private void SetupButtons()
	{
		if(m_RemindLater != null)
		{
			m_RemindLater.ButtonFiredResponse += OnRemindLaterButtonPressed;
		}
	}

	private void OnRemindLaterButtonPressed()
	{
	}
}
