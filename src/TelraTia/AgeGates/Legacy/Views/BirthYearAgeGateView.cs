using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelraTia.AgeGates.Legacy.Views
{
	/// <summary>
	/// The birth-year age gate screen. It hosts an <see cref="AgeGate"/> set up from its opening parameters
	/// (see <see cref="AgeGateBuilder"/>), reports the result to whoever opened it, and, opened as a popup, closes
	/// with the flow action "SUCCESS" or "FAILED" (parameter "RESULT"; "PARAMETER" handed back on success).
	/// </summary>
	public class BirthYearAgeGateView : View
	{
		#region Constants

		public const string SUCCESS_ACTION_KEY = "SUCCESS";
		public const string FAILED_ACTION_KEY = "FAILED";
		public const string CLOSE_ACTION_KEY = "CLOSE";
		public const string RESULT_PARAM_KEY = "RESULT";
		public const string PARAMETER_PARAM_KEY = "PARAMETER";

		#endregion

		#region Serialized fields

		[SerializeField]
		protected AgeGate m_AgeGate;

		#endregion

		#region Private members

		private string m_PendingCloseAction;

		private bool m_IsResultReported = false;

		#endregion

		#region Public properties

		public AgeGate AgeGate
		{
			get { return m_AgeGate; }
		}

		#endregion

		#region Unity functions

		protected override void Awake()
		{
			base.Awake();

			if ( m_AgeGate == null )
			{
				m_AgeGate = GetComponentInChildren<AgeGate>( true );
			}
			if ( m_AgeGate == null )
			{
				m_AgeGate = gameObject.AddComponent<AgeGate>();
			}
			m_AgeGate.RegisterObserver( this );

			foreach ( UIButton button in GetComponentsInChildren<UIButton>( true ) )
			{
				button.RegisterObserver( this );
			}
		}

		protected override void OnDestroy()
		{
			if ( m_AgeGate != null )
			{
				m_AgeGate.UnregisterObserver( this );
			}

			base.OnDestroy();
		}

		protected virtual void Update()
		{
			// A close refused while the flow was busy is asked again
			if ( !string.IsNullOrEmpty( m_PendingCloseAction ) && !FlowManager.Instance.IsBusy )
			{
				TryClose( m_PendingCloseAction );
			}
		}

		#endregion

		#region View

		public override void OnViewLoaded( Dictionary<string, object> parameters )
		{
			base.OnViewLoaded( parameters );

			m_IsResultReported = false;
			m_PendingCloseAction = null;

			if ( parameters != null )
			{
				object value;
				if ( parameters.TryGetValue( AgeGateBuilder.CHALLENGE_TYPE_PARAM_KEY, out value ) && value is AgeGate.eChallengeType )
				{
					m_AgeGate.ChallengeType = (AgeGate.eChallengeType)value;
				}
				if ( parameters.TryGetValue( AgeGateBuilder.MAX_ATTEMPTS_PARAM_KEY, out value ) && value is int )
				{
					m_AgeGate.MaxAttempts = (int)value;
				}
				if ( parameters.TryGetValue( AgeGateBuilder.SAVE_BIRTH_YEAR_PARAM_KEY, out value ) && value is bool )
				{
					m_AgeGate.SaveBirthYear = (bool)value;
				}
			}

			m_AgeGate.ResetGate();
		}

		protected override void OnViewOpened()
		{
			base.OnViewOpened();
		}

		#endregion

		#region IObserver

		public override void OnNotify( ISubject subject, object args )
		{
			base.OnNotify( subject, args );

			if ( ReferenceEquals( subject, m_AgeGate ) && args is AgeGate.eResult )
			{
				switch ( (AgeGate.eResult)args )
				{
					case AgeGate.eResult.SUCCESS:
						OnSuccess();
						break;
					case AgeGate.eResult.FAILED:
						OnFailed();
						break;
					default:
						OnCancelled();
						break;
				}
			}
			else if ( subject is UIButton && ( subject as UIButton ).m_ActionKey == CLOSE_ACTION_KEY )
			{
				// The close button leaves the gate unanswered; the button takes the flow action itself
				ReportResult( AgeGate.eResult.CANCELLED );
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// The user passed the gate.
		/// </summary>
		protected virtual void OnSuccess()
		{
			ReportResult( AgeGate.eResult.SUCCESS );
			CloseAsPopup( SUCCESS_ACTION_KEY );
		}

		/// <summary>
		/// The user failed the gate.
		/// </summary>
		protected virtual void OnFailed()
		{
			ReportResult( AgeGate.eResult.FAILED );
			CloseAsPopup( FAILED_ACTION_KEY );
		}

		/// <summary>
		/// The user left the gate unanswered.
		/// </summary>
		protected virtual void OnCancelled()
		{
			ReportResult( AgeGate.eResult.CANCELLED );
			CloseAsPopup( CLOSE_ACTION_KEY );
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Tells whoever opened the gate its result (once).
		/// </summary>
		private void ReportResult( AgeGate.eResult result )
		{
			if ( m_IsResultReported )
			{
				return;
			}
			m_IsResultReported = true;

			object value;
			if ( m_Parameters != null && m_Parameters.TryGetValue( AgeGateBuilder.RESULT_CALLBACK_PARAM_KEY, out value ) )
			{
				Action<AgeGate.eResult> callback = value as Action<AgeGate.eResult>;
				if ( callback != null )
				{
					callback( result );
				}
			}
		}

		/// <summary>
		/// A gate opened as a popup closes itself; a full screen gate moves on by itself.
		/// </summary>
		private void CloseAsPopup( string actionKey )
		{
			if ( FlowManager.IsInstanceNull || FlowManager.Instance.CurrentView != this )
			{
				return;
			}

			ViewNode node = FlowManager.Instance.CurrentViewNode;
			if ( node != null && node.IsPopup )
			{
				TryClose( actionKey );
			}
		}

		private void TryClose( string actionKey )
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			if ( actionKey != CLOSE_ACTION_KEY )
			{
				parameters[ RESULT_PARAM_KEY ] = actionKey;
			}

			object value;
			if ( actionKey == SUCCESS_ACTION_KEY && m_Parameters != null && m_Parameters.TryGetValue( PARAMETER_PARAM_KEY, out value ) )
			{
				parameters[ PARAMETER_PARAM_KEY ] = value;
			}

			m_PendingCloseAction = FlowManager.Instance.TriggerAction( actionKey, parameters, null, LoadSceneMode.Additive ) ? null : actionKey;
		}

		#endregion
	}
}
