using System;
using System.Collections;
using System.Collections.Generic;

namespace TelraTia.AgeGates
{
	/// <summary>
	/// Opens the age gate popup ("GO_TO_AGE_GATE") with the options set on the builder and reports its result
	/// once the popup has closed: Closed(result), then Succeeded, Failed or Cancelled.
	/// </summary>
	public class AgeGateBuilder
	{
		#region Constants

		public const string AGE_GATE_ACTION_KEY = "GO_TO_AGE_GATE";

		public const string CHALLENGE_TYPE_PARAM_KEY = "CHALLENGE_TYPE";
		public const string SAVE_BIRTH_YEAR_PARAM_KEY = "SAVE_BIRTH_YEAR";
		public const string SHOW_RESULT_MESSAGE_PARAM_KEY = "SHOW_RESULT_MESSAGE";
		public const string SHOW_LEAVING_AGE_GATE_PARAM_KEY = "SHOW_LEAVING_AGE_GATE";
		public const string MAX_ATTEMPTS_PARAM_KEY = "MAX_ATTEMPTS";

		/// <summary>Parameter (Action&lt;AgeGate.eResult&gt;) the gate view reports its result to.</summary>
		public const string RESULT_CALLBACK_PARAM_KEY = "RESULT_CALLBACK";

		/// <summary>Parameter (Action) the flow calls once the popup has closed.</summary>
		public const string CLOSED_ACTION_PARAM_KEY = "CLOSED_ACTION";

		#endregion

		#region Events

		public event Action<AgeGate.eResult> Closed;

		public event Action Cancelled;

		public event Action Failed;

		public event Action Succeeded;

		#endregion

		#region Private members

		private AgeGate.eResult m_Result = AgeGate.eResult.CANCELLED;

		#endregion

		#region Constructor

		public AgeGateBuilder()
		{
			ChallengeType = AgeGate.eChallengeType.DEFAULT;
			SaveBirthYear = false;
			ShowResultMessage = true;
			ShowLeavingAgeGate = true;
			MaxAttempts = 3;
		}

		#endregion

		#region Public properties

		public AgeGate.eChallengeType ChallengeType { get; set; }

		/// <summary>Whether the birth year entered is saved.</summary>
		public bool SaveBirthYear { get; set; }

		/// <summary>Whether the gate tells its result before closing.</summary>
		public bool ShowResultMessage { get; set; }

		/// <summary>Whether the gate warns that the user is leaving it.</summary>
		public bool ShowLeavingAgeGate { get; set; }

		/// <summary>How many answers the user may give.</summary>
		public int MaxAttempts { get; set; }

		#endregion

		#region Public methods

		/// <summary>
		/// Opens the age gate. When the flow cannot open it, the gate counts as cancelled.
		/// </summary>
		public void ShowAgeGate()
		{
			m_Result = AgeGate.eResult.CANCELLED;

			Action<AgeGate.eResult> onResult = OnResult;
			Action onClosed = OnClosed;

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[ CHALLENGE_TYPE_PARAM_KEY ] = ChallengeType;
			parameters[ SAVE_BIRTH_YEAR_PARAM_KEY ] = SaveBirthYear;
			parameters[ SHOW_RESULT_MESSAGE_PARAM_KEY ] = ShowResultMessage;
			parameters[ SHOW_LEAVING_AGE_GATE_PARAM_KEY ] = ShowLeavingAgeGate;
			parameters[ MAX_ATTEMPTS_PARAM_KEY ] = MaxAttempts;
			parameters[ RESULT_CALLBACK_PARAM_KEY ] = onResult;
			parameters[ CLOSED_ACTION_PARAM_KEY ] = onClosed;

			// A gate asked while the flow is still moving (e.g. from a view's OnViewOpened) opens once it is idle
			if ( FlowManager.Instance.IsBusy )
			{
				FlowManager.Instance.StartCoroutine( ShowWhenFlowIsIdle( parameters ) );
				return;
			}

			if ( !FlowManager.Instance.TriggerAction( AGE_GATE_ACTION_KEY, parameters ) )
			{
				OnClosed();
			}
		}

		#endregion

		#region Private methods

		private IEnumerator ShowWhenFlowIsIdle( Dictionary<string, object> parameters )
		{
			while ( !FlowManager.IsInstanceNull && FlowManager.Instance.IsBusy )
			{
				yield return null;
			}

			if ( FlowManager.IsInstanceNull || !FlowManager.Instance.TriggerAction( AGE_GATE_ACTION_KEY, parameters ) )
			{
				OnClosed();
			}
		}

		private void OnResult( AgeGate.eResult result )
		{
			m_Result = result;
		}

		private void OnClosed()
		{
			if ( Closed != null )
			{
				Closed( m_Result );
			}

			switch ( m_Result )
			{
				case AgeGate.eResult.SUCCESS:
					if ( Succeeded != null )
					{
						Succeeded();
					}
					break;

				case AgeGate.eResult.FAILED:
					if ( Failed != null )
					{
						Failed();
					}
					break;

				default:
					if ( Cancelled != null )
					{
						Cancelled();
					}
					break;
			}
		}

		#endregion
	}
}
