using System;
using UnityEngine;

namespace TelraTia.AgeGates
{
	/// <summary>
	/// A parental gate: the user enters a birth year; only a year old enough passes. After the allowed number of
	/// wrong answers the gate fails. Observers are notified with the final <see cref="eResult"/>.
	/// </summary>
	public class AgeGate : Subject
	{
		#region Enums

		/// <summary>
		/// The challenge asked. DEFAULT: the birth year.
		/// </summary>
		public enum eChallengeType
		{
			DEFAULT
		}

		public enum eResult
		{
			SUCCESS,
			FAILED,
			CANCELLED
		}

		#endregion

		#region Constants

		/// <summary>Save key of the birth year entered.</summary>
		public const string BIRTH_YEAR_SAVE_KEY = "BIRTHYEAR";

		/// <summary>An older age is not a real answer.</summary>
		public const int MAXIMUM_AGE = 100;

		#endregion

		#region Serialized fields

		[SerializeField]
		private eChallengeType m_ChallengeType = eChallengeType.DEFAULT;

		[SerializeField]
		private int m_MinimumAge = 18;

		[SerializeField]
		private int m_MaxAttempts = 3;

		[SerializeField]
		private bool m_SaveBirthYear = false;

		#endregion

		#region Private members

		private int m_FailedAttempts = 0;

		private bool m_IsFinished = false;

		private eResult m_Result = eResult.CANCELLED;

		#endregion

		#region Public properties

		public eChallengeType ChallengeType
		{
			get { return m_ChallengeType; }
			set { m_ChallengeType = value; }
		}

		/// <summary>
		/// The age the user must be at least.
		/// </summary>
		public int MinimumAge
		{
			get { return m_MinimumAge; }
			set { m_MinimumAge = value; }
		}

		/// <summary>
		/// How many answers the user may give (at least one).
		/// </summary>
		public int MaxAttempts
		{
			get { return m_MaxAttempts; }
			set { m_MaxAttempts = Mathf.Max( 1, value ); }
		}

		/// <summary>
		/// Whether the birth year entered is saved once the gate is finished.
		/// </summary>
		public bool SaveBirthYear
		{
			get { return m_SaveBirthYear; }
			set { m_SaveBirthYear = value; }
		}

		public int RemainingAttempts
		{
			get { return Mathf.Max( 0, m_MaxAttempts - m_FailedAttempts ); }
		}

		public bool IsFinished
		{
			get { return m_IsFinished; }
		}

		/// <summary>
		/// The result once finished (CANCELLED before).
		/// </summary>
		public eResult Result
		{
			get { return m_Result; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Starts the gate again.
		/// </summary>
		public void ResetGate()
		{
			m_FailedAttempts = 0;
			m_IsFinished = false;
			m_Result = eResult.CANCELLED;
		}

		/// <summary>
		/// Whether a birth year is old enough (and a real one).
		/// </summary>
		public bool IsOldEnough( int birthYear )
		{
			int age = DateTime.Now.Year - birthYear;
			return age >= m_MinimumAge && age <= MAXIMUM_AGE;
		}

		/// <summary>
		/// Answers the gate. A year old enough passes; a wrong one uses an attempt, and the gate fails when none is left.
		/// </summary>
		/// <returns>Whether the answer passed.</returns>
		public bool SubmitBirthYear( int birthYear )
		{
			if ( m_IsFinished )
			{
				return m_Result == eResult.SUCCESS;
			}

			if ( IsOldEnough( birthYear ) )
			{
				Finish( eResult.SUCCESS, birthYear );
				return true;
			}

			m_FailedAttempts++;
			if ( m_FailedAttempts >= m_MaxAttempts )
			{
				Finish( eResult.FAILED, birthYear );
			}
			return false;
		}

		/// <summary>
		/// Answers the gate with typed text; text that is not a year is a wrong answer.
		/// </summary>
		public bool SubmitBirthYear( string birthYearText )
		{
			int birthYear;
			if ( !int.TryParse( birthYearText, out birthYear ) )
			{
				birthYear = int.MaxValue;
			}
			return SubmitBirthYear( birthYear );
		}

		/// <summary>
		/// Leaves the gate without answering.
		/// </summary>
		public void Cancel()
		{
			if ( !m_IsFinished )
			{
				m_IsFinished = true;
				m_Result = eResult.CANCELLED;
				NotifyObservers( m_Result );
			}
		}

		#endregion

		#region Private methods

		private void Finish( eResult result, int birthYear )
		{
			m_IsFinished = true;
			m_Result = result;

			if ( m_SaveBirthYear && birthYear != int.MaxValue )
			{
				SaveManager.Instance.Save( BIRTH_YEAR_SAVE_KEY, birthYear );
			}

			NotifyObservers( m_Result );
		}

		#endregion
	}
}
