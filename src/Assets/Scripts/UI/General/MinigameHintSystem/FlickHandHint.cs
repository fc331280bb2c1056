/*
 * Shows a hand hint that flicks in a straight line from an origin toward a target. The parameter
 * overload of StartHint computes start and end positions, then calls the parameterless StartHint.
 * That method resets the hint, normalises scale and runs Hint, which plays the touch-start
 * animation. OnHintStarted then starts the trail, an iTween move to the end position and a ratio
 * timer. When the timer expires, FlickHand plays the touch-end animation. When the move finishes,
 * OnHintDone returns to idle and ends the hint. Update ticks the timer only while the game is not
 * paused.
 */
using UnityEngine;
using TelraTia.Extensions;
using System.Collections;
using System.Collections.Generic;

public class FlickHandHint : HandHint 
{
	public const string PARAM_ORIGIN = "origin";
	public const string PARAM_TARGET = "target";
	
	
	protected Vector3 m_EndPosition;
	[SerializeField] protected float m_HintTweenTime = 0;
	[SerializeField] protected float m_FlickCompletionRatio = 0.5f;
	[SerializeField] protected float m_FlickDistance = 60;
	/// <summary>
	/// Kept between calls, so a call without a valid target reuses the previous target.
	/// </summary>
	private Vector3 m_Target = Vector3.zero;
	
	private Timer m_RatioTimer = new Timer(0);
	
	#region Unity APIs
	protected override void Update()
	{
		base.Update();
		
		if (PauseManager.Instance.IsPaused) return;
		
		m_RatioTimer.Update();
	}
	
	#endregion

	#region Public methods
	public override void StartHint()
	{
        // Stops any running hint first so a restart begins from a clean state.
        StopHint(false);
		// Assigned rather than added, so repeated starts never stack handlers.
		m_RatioTimer.m_OnDone = FlickHand;
		m_IsPlaying = true;
		Vector3 scale = transform.lossyScale;
		// Keeps only the sign of each axis. For example, a lossy scale of (-2, 0.5, 3) becomes
		// (-1, 1, 1).
		scale.x = scale.x < 0 ? -1 : 1;
		scale.y = scale.y < 0 ? -1 : 1;
		scale.z = 1;
		transform.SetLossyScale(scale);
		m_HandHint.transform.position = m_StartPosition;
		m_HandHint.SetActive(true);
		Hint();
	}

	public override void StartHint(Dictionary<string, object> parameters)
	{
		// Retrieve origin and target parameters
		Vector3 origin = Vector3.zero;
		// A missing key or a non-Transform value leaves origin at zero.
		if (parameters.ContainsKey(PARAM_ORIGIN) && parameters[PARAM_ORIGIN] is Transform)
		{
			origin = ((Transform)parameters[PARAM_ORIGIN]).position;
		}
		if (parameters.ContainsKey(PARAM_TARGET) && parameters[PARAM_TARGET] is Transform)
		{
			m_Target = ((Transform)parameters[PARAM_TARGET]).position;
		}
		
		// From these params, compute the flick directon and the start/end positions
		Vector3 flickDirection = (m_Target - origin).normalized;
		m_StartPosition = origin + m_CenteredOffset;
		m_EndPosition = m_StartPosition + m_FlickDistance * flickDirection;
		
		// Start the hint as usual
		StartHint();
	}
    #endregion

    #region Protected methods
    protected override void Hint()
	{
		PlayAnimation(ANIM_NAME_TOUCH_START, OnHintStarted, null, ANIM_NAME_TOUCHING);
	}
	
	protected override void OnHintStarted()
	{
		base.OnHintStarted();

		if (m_ParticleTrail != null && !m_ParticleTrail.isPlaying)
        	m_ParticleTrail.Play();

        Hashtable args = new Hashtable();
		args.Add("position", m_EndPosition);
		args.Add("islocal", false);
		args.Add("easetype", iTween.EaseType.linear);
        args.Add("time", m_HintTweenTime);
        // iTween calls OnHintDone by name on this game object when the move ends.
        args.Add("oncomplete", "OnHintDone");
		args.Add("oncompletetarget", this.gameObject);
        iTween.MoveTo(m_HandHint, args);

		// start this timer to determine when we want to release the object the player just flicked
		m_RatioTimer.Start(m_HintTweenTime - Mathf.Clamp(m_HintTweenTime * (1 - m_FlickCompletionRatio), 0, m_HintTweenTime));
	}

	protected void FlickHand()
	{
		PlayAnimation(ANIM_NAME_TOUCH_END, string.Empty);
	}
	
	protected override void OnHintDone()
	{
		base.OnHintDone();
		OnHintUpdated();

		PlayAnimation(string.Empty, ANIM_NAME_IDLE);
        EndHint();
    }
    #endregion
}
