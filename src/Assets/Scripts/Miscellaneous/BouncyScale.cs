/*
 * Drives a GameObject's local scale through a chain of iTween tweens: from a start scale, through
 * each configured bounce entry in list order, then to an end scale, and finally runs an optional
 * callback. StartBounce resets the state and launches the first tween. Each tween's completion
 * calls OnIntermediaryBounceDone on this object, which snaps the scale, advances the index and
 * lets GoToNextBounce choose either the next entry or the final tween, whose completion runs
 * OnBounceEndDone. Calling Initialize first applies the 2D z fix to every scale these tweens use.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BouncyScale : MonoBehaviour
{
	[Serializable]
	private class BounceValue
	{
		public float TimeToBounce;
		public Vector3 Scale = Vector3.zero;
		public iTween.EaseType EaseType;

	}

	/// <summary>
	/// Used when the bounce is done
	/// </summary>
	private Action m_OnBounceDone;


	//current bounce properties
	private BounceValue m_CurrentBounceValue;
	/// <summary>
	/// Index of the entry being tweened; it equals the list count once every entry is done.
	/// </summary>
	private int m_CurrentBounceIndex;

	[Header("Item to Scale")]
	[SerializeField] private GameObject m_ItemToScale;
	public GameObject ItemToScale
	{
		get
		{
			return m_ItemToScale;
		}
	}

	[Header("Start")]

	[Header("Bounce Properties")]
	[SerializeField] private Vector3 m_StartScale;

	[Header("Middle")]
	[SerializeField] private List < BounceValue > m_BounceValues;

	[Header("End Properties")]
	[SerializeField] private Vector3 m_EndScale; //our final destination should reveal at the end of the iteration of bounces
	[SerializeField] private float m_TimeBounceToEnd;
	[SerializeField] private iTween.EaseType m_EndEaseType;

	[Header("Dimensions")]
	[SerializeField] private bool m_Is2D = true; //as we are directing  to a world canvas, we should assure the vector scales of
	//z are always to 1.

	public void Initialize(bool initializeScale = false)
	{
		if ( m_Is2D )
		{
			m_StartScale.z = 1.0f;
			m_EndScale.z = 1.0f;

            foreach (var bounceValue in m_BounceValues)
            {
                // BounceValue is a class, so this edit changes the stored entry and not a copy.
                bounceValue.Scale.z = 1.0f;

            }
        }

        if (m_ItemToScale != null && initializeScale)
        {
            m_ItemToScale.transform.localScale = m_StartScale;
        }
	}

	

	//execute the bounce
	public void StartBounce(Action OnBounceDone = null)
	{
        m_CurrentBounceIndex = 0;
        m_CurrentBounceValue = null;
        m_OnBounceDone = OnBounceDone;
        m_ItemToScale.transform.localScale = m_StartScale;

		// With an empty list no tween runs, and the scale jumps straight to the end scale.
		if ( m_ItemToScale != null && m_BounceValues.Count > 0)
		{
			m_OnBounceDone = OnBounceDone;
			m_ItemToScale.transform.localScale = m_StartScale;

			m_CurrentBounceValue = m_BounceValues[0];

			// iTween looks up the oncomplete name on the target object by string, so renaming the
			// private handlers breaks the chain.
			iTween.ScaleTo ( m_ItemToScale, iTween.Hash ( "time", 		m_CurrentBounceValue.TimeToBounce,
														  "scale", 		m_CurrentBounceValue.Scale,
														  "oncomplete", "OnIntermediaryBounceDone",
														  "oncompletetarget", gameObject,
														  "easetype", 	m_CurrentBounceValue.EaseType ));
		}
		else
		{
			OnBounceEndDone ( );
		}
	}

	/// <summary>
	/// Called when the bounce has happened
	/// </summary>
	private void OnIntermediaryBounceDone()
	{
		// Sets the exact target so the next tween starts from this entry's scale.
		m_ItemToScale.transform.localScale = m_CurrentBounceValue.Scale;
		++m_CurrentBounceIndex;

		GoToNextBounce ( );
	}

	/// <summary>
	/// Called when the last of the bounces is done.
	/// </summary>
	private void OnBounceEndDone()
	{
		m_ItemToScale.transform.localScale = m_EndScale;

		if ( m_OnBounceDone != null )
		{
			m_OnBounceDone ( );
			// Cleared after the call so a later end run does not invoke it again.
			m_OnBounceDone = null;
		}
	}

	private void GoToNextBounce()
	{
		// With two entries, index 1 tweens the second entry and index 2 starts the final tween to
		// the end scale.
		if ( m_CurrentBounceIndex < m_BounceValues.Count )
		{
			m_CurrentBounceValue = m_BounceValues[m_CurrentBounceIndex];

			iTween.ScaleTo ( m_ItemToScale, iTween.Hash ( "time", 		m_CurrentBounceValue.TimeToBounce,
														  "scale", 		m_CurrentBounceValue.Scale,
														  "oncomplete", "OnIntermediaryBounceDone",
														  "oncompletetarget", gameObject,
														  "easetype",	m_CurrentBounceValue.EaseType ));
		}
		else
		{
			iTween.ScaleTo ( m_ItemToScale, iTween.Hash ( "time", 		m_TimeBounceToEnd,
														  "scale", 		m_EndScale,
														  "oncomplete", "OnBounceEndDone",
														  "oncompletetarget", gameObject,
														  "easetype", 	m_EndEaseType ));
		}
	}
}
