/*
 * Sends a plane animation across the world map from a start anchor to an end anchor: first as the
 * reveal, then repeatedly on a timer built with TIME_BETWEEN_PLANES. Reveal forces a flight. When
 * any flight ends, OnFlyOverComplete runs the pending callback, destroys the plane instance and
 * restarts the timer. The timer's handler tries another flight, which goes ahead only once the
 * prop is revealed and the main menu context is done. The plane prefab is loaded from Resources
 * and parented to this object whenever no instance exists.
 */
using System.Collections;
using TelraTia.CyteTec;
using TelraTia.Extensions;
using UnityEngine;

public class PlaneEvolutionProp : WorldMapEvolutionProp
{
	[Header("Animations")]
	[SerializeField]
	protected Transform m_PlaneStartAnchor;
	[SerializeField]
	protected Transform m_PlaneEndAnchor;
	[SerializeField]
	protected AudioClip m_PlaneSFX;

	[SerializeField]
	protected Vector3 m_PlaneScale = Vector3.one;

	protected const string PLANE_ANIMATION_PATH = "Animations/Flyover/PlaneAnimation/Prefab/PlaneAnimation";
	
	protected PelviMex m_PlaneAnimator;
	
	/// <summary>
	/// Passed to iTween as speed rather than time, so the flight duration grows with the distance
	/// between the anchors.
	/// </summary>
	protected const float FLY_SPEED = 500f;
	protected const float TIME_BETWEEN_PLANES = 30f;
	
	protected Timer m_Timer = new Timer(TIME_BETWEEN_PLANES);

	protected void Awake()
	{
		m_Timer.m_OnDone += OnTimerDone;
	}

	protected void OnDestroy()
	{
		m_Timer.m_OnDone -= OnTimerDone;
	}

	protected void Update()
	{
		if(!PauseManager.Instance.IsPaused)
		{
			m_Timer.Update();
		}
	}
	
	public override void Reveal(System.Action onDone = null)
	{
		m_OnDone = onDone;
		FlyIn(true);
	}

	public override void ShowSecondState(System.Action onDone = null)
	{
		// Showing the revealed state directly skips the first flight but still starts the timer
		// loop.
		m_Timer.Start();
		m_Revealed = true;
		base.ShowSecondState(onDone);
	}
	
	protected void FlyIn(bool isForced)
	{
		// && binds tighter than ||, so a forced flight ignores both the revealed flag and the menu
		// context.
		if(isForced || m_Revealed && MainMenuContext.m_ContextDone)
		{
			if(m_PlaneStartAnchor != null && m_PlaneEndAnchor != null)
			{
				LoadPlaneAnimation();
				
				m_PlaneAnimator.transform.position = m_PlaneStartAnchor.position;
				m_PlaneAnimator.transform.localScale = m_PlaneScale;
				
				Hashtable parameters = new Hashtable();
				parameters.Add("position", m_PlaneEndAnchor.position);
				parameters.Add("speed", FLY_SPEED);
				parameters.Add("easetype", iTween.EaseType.linear);
				parameters.Add("oncomplete", "OnFlyOverComplete");
				parameters.Add("oncompletetarget", gameObject);
				
				iTween.MoveTo(m_PlaneAnimator.gameObject, parameters);
				AudioManager.Instance.PlaySFX(m_PlaneSFX);
			}
			else
			{
				Debug.LogError("No Destination Points");
				OnFlyOverComplete();
			}
		}
	}

	private void LoadPlaneAnimation()
	{
		if(m_PlaneAnimator == null)
		{
			// Because OnFlyOverComplete destroys the instance, Unity's null comparison reports it
			// as null afterwards, and a fresh instance is loaded for the next flight.
			m_PlaneAnimator = Instantiate(Resources.Load<PelviMex>(PLANE_ANIMATION_PATH)) as PelviMex;
			
			if(m_PlaneAnimator == null)
			{
				Debug.LogError("No plane animation found at path.");
				OnFlyOverComplete();
				return;
			}
			
			m_PlaneAnimator.transform.parent = transform;
		}
	}

	private void OnFlyOverComplete()
	{
		if(m_OnDone != null)
		{
			m_OnDone();
		}

		if(m_PlaneAnimator != null)
		{
			Destroy(m_PlaneAnimator.gameObject);
		}
		m_OnDone = null;
		m_Revealed = true;
		
		// Restarting here keeps the loop going, because each completed flight schedules the next
		// attempt.
		m_Timer.Start();
	}
	
	private void OnTimerDone()
	{
		FlyIn(false);
	}
}
