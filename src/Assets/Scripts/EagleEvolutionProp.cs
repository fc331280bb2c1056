/*
 * Flies an eagle along a Bezier path in repeating cycles once the prop is revealed or shown in its
 * second state. A single Timer alternates between two handlers. StartTrack puts the eagle at the
 * path start, loops the flight animation and scales it up then down, and EndTrack runs the pending
 * reveal callback, plays the idle animation and waits m_TimeBetweenTracks before the next track.
 * While enabled and not paused, Update moves the eagle along the path by elapsed time over
 * m_TimeForTrack. Before the reveal, the eagle can be parked at an off-screen anchor.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.CyteTec;
using TelraTia.Extensions;
using UnityEngine;
using System;

public class EagleEvolutionProp : WorldMapEvolutionProp
{
	/// <summary>
	/// Sampling step for the path, giving about a hundred samples between 0 and 1.
	/// </summary>
	private const float BEZIER_RATIO = 0.01f;

	[SerializeField]
	[Header("Animations")]
	protected string m_IdleAnimation = IDLE_ANIM_NAME;
	[SerializeField]
	protected string m_OnTapAnimation = START_ANIMATION_NAME;
	
	protected const string IDLE_ANIM_NAME = "Hidden_Idle";
	protected const string START_ANIMATION_NAME = "Flying";
	protected bool m_IsEnabled = false;
	
	private PelviMex m_Animator;
	
	private List<Renderer> m_Renderers = new List<Renderer>();
	
	private List<Vector3> m_Points = new List<Vector3>();
	
	[SerializeField]
	private BezierPath m_Path;
	
	[SerializeField]
	private Vector3 m_Scale = new Vector3(0.7f, 0.7f, 0.7f);
	
	[SerializeField]
	private GameObject m_Eagle;
	
	[SerializeField]
	private float m_TimeForTrack;
	[SerializeField]
	private float m_TimeBetweenTracks;
	
	[SerializeField]
	private Transform m_OffScreen;
	
	/// <summary>
	/// Progress along the path in 0..1, reset to 0 at the start of each track.
	/// </summary>
	private float m_CurrentRatio = 0;
	
	private Timer m_Timer = new Timer(0f);
	
	private bool m_IsOnPath = false;
	
	/// <summary>
	/// Captured in Awake, before ShowFirstState can move the eagle off screen, so that Reveal and
	/// ShowSecondState can put it back.
	/// </summary>
	private Vector3 m_OriginalPosition;

	protected void Awake()
	{
		m_Animator = m_Eagle.GetComponentInChildren<PelviMex>(true);
		
		if(m_Animator == null)
		{
			Debug.LogError("No animator found");
		}
		
		m_OriginalPosition = m_Eagle.transform.position;
	}

	protected void Update()
	{
		if(PauseManager.Instance.IsPaused)
		{
			return;
		}
		
		if(m_IsEnabled)
		{
			UpdateEaglePosition();
			m_Timer.Update();
		}
	}
	
	public override void ShowFirstState(System.Action onDone = null)
	{
		if(m_OffScreen != null)
		{
			m_Eagle.transform.position = m_OffScreen.transform.position;
		}

		base.ShowFirstState(onDone);
	}

	public override void Reveal(Action onDone = null)
	{
		m_IsEnabled = true;
		m_Eagle.transform.position = m_OriginalPosition;
		Initialize();
		StartTrack();
		// The reveal callback is held until the first track ends and is run in EndTrack.
		m_OnDone = onDone;
	}

	public override void ShowSecondState(System.Action onDone = null)
	{
		m_IsEnabled = true;
		m_Eagle.transform.position = m_OriginalPosition;
		Initialize();
		StartTrack();
		// Unlike Reveal, the callback goes to the base reveal instead of waiting for the first
		// track to end.
		base.Reveal(onDone);
	}

	private void Initialize()
	{
		m_Path.PreCalculatePoints();
		
		Vector3 point = Vector3.zero;

		// Each sample takes the eagle's current z, so the points lie in its depth plane.
		for(float i = 0; i <= 1; i += BEZIER_RATIO)
		{
			point = m_Path.GetPointOnPath(i, Space.World);
			point.z = m_Eagle.transform.position.z;
			m_Points.Add(point);
		}
		
		m_Renderers.AddRange(GetComponentsInChildren<Renderer>(true));
		
		m_Eagle.transform.SetLossyScale(m_Scale);
	}
	
	private void StartTrack()
	{
		if(m_Points.Count > 0)
		{
			m_CurrentRatio = 0;
			// The first sample, which carries the eagle's z, serves as the start position.
			m_Eagle.transform.position = m_Points[0];
			m_IsOnPath = true;
			// Swapping handlers lets one timer alternate between track and pause. Removing a
			// handler that isn't subscribed, as on the first call, has no effect.
			m_Timer.m_OnDone -= StartTrack;
			m_Timer.m_OnDone += EndTrack;
			
			Hashtable animationParams = new Hashtable();
			
			animationParams.Add(PelviMex.eAnimationParameters.WRAP_MODE, WrapMode.Loop);
			m_Animator.Play(START_ANIMATION_NAME, animationParams);
			m_Timer.Start(m_TimeForTrack);
			ScaleEagle(true);
		}
	}
	
	private void UpdateEaglePosition()
	{
		if(!m_IsOnPath)
		{
			return;
		}
		
		if(m_Points.Count > 0)
		{
			// Example: with m_TimeForTrack 4 and 0.02 s frames, the ratio grows by 0.005 per frame
			// and reaches 1 after 200 frames. Clamp01 then holds the eagle at the path end until
			// the timer ends the track.
			m_CurrentRatio = Mathf.Clamp01(m_CurrentRatio + (Time.deltaTime / m_TimeForTrack));
			
			m_Eagle.transform.position = m_Path.GetPointOnPath(m_CurrentRatio, Space.World);
		}
	}
	
	private void EndTrack()
	{		
		if(m_OnDone != null)
		{
			m_OnDone();
			m_OnDone = null;
		}

		m_IsOnPath = false;
		m_Timer.m_OnDone -= EndTrack;
		m_Timer.m_OnDone += StartTrack;
		m_Timer.Start(m_TimeBetweenTracks);
		m_Animator.Play(IDLE_ANIM_NAME, null);
	}
	
	/// <summary>
	/// Scaling up fades the renderers in over a sixth of the track time and tweens to m_Scale over
	/// half of it. It names ScaleEagle with false as the completion handler, so the eagle then
	/// shrinks to 0.3 over the second half while its renderers fade toward 0.
	/// </summary>
	private void ScaleEagle(bool up)
	{
		Hashtable scaleParams = new Hashtable();
		
		if(up)
		{
			this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(m_Renderers, 1f, m_TimeForTrack / 6f), true);

			scaleParams.Add("scale", m_Scale);
			scaleParams.Add("oncomplete", "ScaleEagle");
			scaleParams.Add("oncompletetarget", gameObject);
			scaleParams.Add("oncompleteparams", false);
		}
		else
		{
			scaleParams.Add("scale", new Vector3(0.3f, 0.3f, 0.3f));

			this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(m_Renderers, 0f, m_TimeForTrack / 4f, m_TimeForTrack / 4f), true);
		}
		
		scaleParams.Add("time", m_TimeForTrack / 2f);
		scaleParams.Add("easetype", iTween.EaseType.easeInOutQuad);
		
		iTween.ScaleTo(m_Eagle, scaleParams);
	}
}
