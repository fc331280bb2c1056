/*
 * Moves a prop from a start anchor to an end anchor with iTween, and can fade it in and out while
 * it moves. Awake sets up the fade material, flattens both anchors onto the prop's depth and works
 * out the travel time. A move begins on reveal, and also on Awake if that option is set. When a
 * move finishes, a positive loop time starts a timer that runs the next move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Progression prop that translates itself to an end anchor
/// </summary>
[ExecuteInEditMode]
public class FixedMoveProgressionProp : ProgressionProp {

	[Header("Movement Info")]
	[SerializeField]
	protected Transform m_StartAnchor;
    [SerializeField]
	protected Transform m_EndAnchor;
	[SerializeField]
	protected float m_Speed = 200f;
	[SerializeField]
	protected iTween.EaseType m_EaseType = iTween.EaseType.linear;
	[Tooltip("Set value to -1 to turn loop off")]
	[SerializeField]
	protected float m_LoopTime = -1f;
    [SerializeField]
    protected bool m_MoveOnAwake;

    [Header("Fade Info")]
    [SerializeField]
    protected bool m_UseFade;
    [SerializeField]
    protected float m_FadeTime = .15f;
    [SerializeField]
    protected float m_FadeStartRatio = 0.05f;  
    private List<Renderer> m_Renderers = new List<Renderer>();
    private Material m_FadeMaterial;
    private Material m_OriginalSharedMaterial;

    private float m_TotalMoveTime;

    private Timer m_MoveTimer = new Timer();

	protected override void Awake()
	{
        base.Awake();

        // With ExecuteInEditMode, this guard keeps edit mode from copying materials or moving the
        // anchors.
        if (Application.isPlaying)
        {
            m_Renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());

            if (m_Renderers.Count > 0)
            {
                // Save the reference to its dedicated shared material
                m_OriginalSharedMaterial = m_Renderers[0].sharedMaterial;

                // Fading changes this copy rather than the original shared material, so other
                // objects that use the original don't change.
                m_FadeMaterial = Instantiate(m_OriginalSharedMaterial);

                if (m_UseFade)
                {
                    Color color = m_FadeMaterial.color;
                    color.a = 0.0f;
                    m_FadeMaterial.color = color;
                    // With fading on, the prop starts fully transparent.
                    SetSharedMaterial(m_FadeMaterial);
                }
            }

            m_MoveTimer.m_OnDone = MoveProp;

            // Both anchors take the prop's z, so only x and y count toward the distance. For
            // example, anchors at (0,0) and (300,400) at speed 200 give 500 / 200 = 2.5 seconds.
            m_StartAnchor.position = new Vector3(m_StartAnchor.position.x, m_StartAnchor.position.y, transform.position.z);
            m_EndAnchor.position = new Vector3(m_EndAnchor.position.x, m_EndAnchor.position.y, transform.position.z);
            m_TotalMoveTime = Vector3.Distance(m_StartAnchor.position, m_EndAnchor.position) / m_Speed;

            if (m_MoveOnAwake)
            {
                MoveProp();
            }
        }
	}

	protected override void Update()
	{
        base.Update();

        // The loop delay does not elapse while the game is paused.
        if (!PauseManager.Instance.IsPaused)
		{
			m_MoveTimer.Update();
		}
	}

	/// <summary>
	/// Moves the prop.
	/// </summary>
	protected virtual void MoveProp()
	{
        // Snapping to the start first makes each loop replay the full path.
        transform.localPosition = m_StartAnchor.localPosition;

        if (m_UseFade)
        {
            // With ratio 0.05 and 2.5 seconds of travel, the fade in starts at 0.125 s and the
            // fade out at 2.375 s.
            FadeIn(m_FadeStartRatio * m_TotalMoveTime);
            FadeOut(m_TotalMoveTime - (m_FadeStartRatio * m_TotalMoveTime));
        }

        Hashtable hashtable = new Hashtable();
        hashtable.Add("islocal", true);
        hashtable.Add("position", m_EndAnchor.localPosition);
        hashtable.Add("speed", m_Speed);
        hashtable.Add("easetype", m_EaseType);
        hashtable.Add("oncomplete", "OnMoveComplete");
        hashtable.Add("oncompletetarget", gameObject);

        iTween.MoveTo(gameObject, hashtable);
	}
	
	protected virtual void OnMoveComplete()
	{
		// A loop time of -1 or 0 means the prop moves only once.
		if( m_LoopTime > 0f ){
			m_MoveTimer.Start( m_LoopTime );
		}
	}
	
	protected override void OnRevealed()
	{
		base.OnRevealed();
		MoveProp ();
	}
    
    private void FadeIn(float delay = 0f)
    {
        StartCoroutine(GenericFunctions.FadeRenderer(m_Renderers, 1f, m_FadeTime, delay, false, delegate ()
        {
            // Once the fade in ends, the renderers go back to the original material.
            SetSharedMaterial(m_OriginalSharedMaterial);
        }));
    }

    private void FadeOut(float delay = 0f)
    {
        StartCoroutine(GenericFunctions.FadeRenderer(m_Renderers, 0f, m_FadeTime, delay, false));
    }
    
    private void SetSharedMaterial(Material newSharedMaterial)
    {
        m_Renderers.ForEach(delegate (Renderer r) {
            r.sharedMaterial = newSharedMaterial;
        });
    }
}
