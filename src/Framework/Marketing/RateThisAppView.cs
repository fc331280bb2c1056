using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The rate popup: "rate it" asks for the age gate and, once passed, rates the app; "remind me later" and close
/// leave the popup.
/// </summary>
public class RateThisAppView : View
{
	#region Constants

	protected const string AGE_GATE_ACTION_KEY = "GO_TO_AGE_GATE";

	protected const string AGE_GATE_VIEW_KEY = "AGE_GATE_POPUP";

	protected const string SUCCESS_ACTION_KEY = "SUCCESS";

	protected const string CLOSE_ACTION_KEY = "CLOSE";

	#endregion

	#region Serialized fields

	[SerializeField]
	protected UIButton m_RateIt;

	[SerializeField]
	protected UIButton m_RemindLater;

	[SerializeField]
	protected UIButton m_Close;

	#endregion

	#region Private members

	private bool m_IsClosePending = false;

	#endregion

	#region Unity functions

	protected override void Awake()
	{
		base.Awake();

		if ( m_RateIt != null )
		{
			m_RateIt.ButtonFiredResponse += OnRateItPressed;
		}
		if ( m_RemindLater != null )
		{
			m_RemindLater.ButtonFiredResponse += OnRemindLaterPressed;
		}
		if ( m_Close != null )
		{
			m_Close.ButtonFiredResponse += Close;
		}
	}

	protected override void OnDestroy()
	{
		if ( m_RateIt != null )
		{
			m_RateIt.ButtonFiredResponse -= OnRateItPressed;
		}
		if ( m_RemindLater != null )
		{
			m_RemindLater.ButtonFiredResponse -= OnRemindLaterPressed;
		}
		if ( m_Close != null )
		{
			m_Close.ButtonFiredResponse -= Close;
		}

		base.OnDestroy();
	}

	protected virtual void Update()
	{
		if ( m_IsClosePending && !FlowManager.Instance.IsBusy )
		{
			Close();
		}
	}

	#endregion

	#region View

	/// <summary>
	/// Back from the age gate: a passed gate rates the app; the popup closes either way.
	/// </summary>
	public override void GainFocus( Dictionary<string, object> parameters )
	{
		base.GainFocus( parameters );

		if ( parameters != null && parameters.ContainsKey( "FROM" ) && (string)parameters[ "FROM" ] == AGE_GATE_VIEW_KEY )
		{
			if ( parameters.ContainsKey( "ACTION" ) && (string)parameters[ "ACTION" ] == SUCCESS_ACTION_KEY )
			{
				SingletonComponent<RateThisAppManager>.Instance.HandleRateItPressed();
			}
			m_IsClosePending = true;
		}
	}

	#endregion

	#region Button handlers

	protected virtual void OnRateItPressed()
	{
		FlowManager.Instance.TriggerAction( AGE_GATE_ACTION_KEY );
	}

	protected virtual void OnRemindLaterPressed()
	{
		SingletonComponent<RateThisAppManager>.Instance.HandleRemindLaterPressed();
		Close();
	}

	protected void Close()
	{
		m_IsClosePending = !FlowManager.Instance.TriggerAction( CLOSE_ACTION_KEY, null, null, LoadSceneMode.Additive );
	}

	#endregion
}
