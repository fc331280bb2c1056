/*
 * Bounces a hint arrow out and back along its local x axis a set number of times with iTween, then
 * hides it and runs an optional callback. StartHint stores the callback, shows the arrow and calls
 * Hint, which starts BounceArrowOut. Each outward tween's completion calls BounceArrowIn, and each
 * inward tween's completion calls BounceArrowOut again, until the bounce count reaches
 * m_TotalNbBounces. StopHint hides the arrow and resets the state without running the callback.
 */
using UnityEngine;
using System;
using System.Collections;

public class ArrowHint : MonoBehaviour
{
	protected const float DEFAULT_TIMER_TIME = 0.5f;
	protected const float BOUNCE_TIME = 0.5f;
	protected const int   TOTAL_BOUNCES = 2;

	protected const string BOUNCE_OUT_TWEEN_NAME = "BounceOutTween";
	protected const string BOUNCE_IN_TWEEN_NAME = "BounceInTween";
	protected const string ROT_OUT_TWEEN_NAME = "RotOutTween";
	protected const string ROT_IN_TWEEN_NAME = "RotInTween";

	[Header("Arrow Hint")] 
	[SerializeField] protected GameObject m_ArrowHint = null;
	[SerializeField] protected float m_BounceOffset = 0.0f; 
	/// <summary>
	/// Number of out-and-back cycles; with 2 the arrow goes out, in, out, in, then the next
	/// BounceArrowOut ends the hint.
	/// </summary>
	[SerializeField] protected int m_TotalNbBounces = TOTAL_BOUNCES;
	protected bool m_IsPlaying = false;
	protected Action m_OnDone;
	
	[Header("VO Hint")]
	[SerializeField] protected string m_HintVOPath = string.Empty;
	
	#region Properties
	public bool IsPlaying        	    { get { return m_IsPlaying; } }
	#endregion

	#region Private members
	private int m_NumBounces = 0;
	#endregion

	#region Unity APIs
	private void Awake()
	{
		// Keeps the arrow hidden until StartHint shows it.
		m_ArrowHint.gameObject.SetActive(false);
	}
	#endregion

	protected virtual void BounceArrowOut()
	{
		if (m_NumBounces < m_TotalNbBounces)
		{
			m_ArrowHint.gameObject.SetActive(true);
            Hashtable args = new Hashtable();
			// The arrow's rest local position is assumed to be zero, since BounceArrowIn returns
			// it there.
			args.Add("position", new Vector3(m_BounceOffset, 0, 0));
			args.Add("islocal", true);
			args.Add("easetype", iTween.EaseType.easeInOutQuad);
            args.Add("time", BOUNCE_TIME);
            // iTween finds this callback by method name on oncompletetarget, so renaming
            // BounceArrowIn or BounceArrowOut breaks the bounce loop.
            args.Add("oncomplete", "BounceArrowIn");
			args.Add("oncompletetarget", this.gameObject);
            iTween.MoveTo(m_ArrowHint.gameObject, args);
		}
		else
		{
			OnHintComplete();
		}
	}

	protected virtual void BounceArrowIn()
	{
		// A bounce is counted on the return leg, so BounceArrowOut's check sees completed cycles
		// only.
		m_NumBounces++;
		Hashtable args = new Hashtable();
		args.Add("position", Vector3.zero);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutQuad);
        args.Add("time", BOUNCE_TIME);
        args.Add("oncomplete", "BounceArrowOut");
		args.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_ArrowHint.gameObject, args);
	}

	protected virtual void OnHintComplete()
	{
		m_ArrowHint.gameObject.SetActive(false);
		m_IsPlaying = false;
		m_NumBounces = 0;

		if(m_OnDone != null)
		{
			m_OnDone();
			// The callback runs once and is then dropped.
			m_OnDone = null;
		}
	}

	#region Public methods
	public virtual void StartHint(Action onDone = null)
	{
		m_OnDone = onDone;
		m_IsPlaying = true;
		
		m_ArrowHint.gameObject.SetActive(true);

		// Start hint
		Hint();
	}

	public virtual void StopHint()
	{
        iTween.StopByName(BOUNCE_OUT_TWEEN_NAME);
		iTween.StopByName(BOUNCE_IN_TWEEN_NAME);
		iTween.StopByName(ROT_OUT_TWEEN_NAME);
		iTween.StopByName(ROT_IN_TWEEN_NAME);
		
		m_ArrowHint.gameObject.SetActive(false);
		m_IsPlaying = false;
		m_NumBounces = 0;
	}
	#endregion
	
	#region Protected methods
	protected virtual void Hint()
	{
		BounceArrowOut();
	}
	#endregion
}
