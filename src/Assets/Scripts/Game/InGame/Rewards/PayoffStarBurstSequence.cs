using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the star burst appear/disappear over time or by using animations.
/// </summary>
public class PayoffStarBurstSequence : MonoBehaviour {
	//=================================================================================
	// ENUMS
	//=================================================================================
	/// <summary>
	/// Defines the current status of the Star Burst Reveal FX.
	/// </summary>
	private enum eRevealState {
		NONE,		// n/a
		INTRO,		// Reveal completing, fading in
		IDLE,       // The reveal has completed, but fading out hasn't yet triggered
		OUTRO		// Fade out is triggered, this will end the pre-reveal/loop state
	}

    //=================================================================================
    // CONSTANTS
    //=================================================================================
    /// <summary>
    /// Ratio in the Intro before the Star begins to fade away
    /// </summary>
    private const float STAR_FADE_RATIO = 0.4f;

    //=================================================================================
    // MEMBERS
    //=================================================================================

    // Setup Properties
    /// <summary>
    /// How long should the Star Burst Reveal take to go from 0-100%.
    /// </summary>
    [Tooltip("Determines the length of the scale up.")]
	[SerializeField][Header("Sequence Timing")]
	private float m_IntroTime = 1.0f;
	/// <summary>
	/// How long should the Star Burst Idle after sequence completes ( only relevant to scenes which use pre-reveal loops )
	/// </summary>
	[Tooltip("Determines how long the god rays will spin idly.")]
	[SerializeField] private float m_IdleTime = 1.0f;
	/// <summary>
	/// How long should the Star Burst fade away.
	/// </summary>
	[Tooltip("Determines the length of fade out of god rays.")]
	[SerializeField] private float m_OutroTime = 1.0f;
    /// <summary>
    /// After Idling, should we automatically play the outro?
    /// </summary>
    [SerializeField] private bool m_AutoPlayOutro = true;
    /// <summary>
    /// Star object
    /// </summary>
    [SerializeField] private Renderer m_StarRenderer;
    /// <summary>
    /// List of god ray objects
    /// </summary>
    protected List<GodRays> GodRays {
		get {
			if(m_GodRays == null) {
				// Built once on first use, so GodRays children added later are not included.
				m_GodRays = new List<GodRays>(GetComponentsInChildren<GodRays>());
			}
			return m_GodRays;
		}
	}
	private List<GodRays> m_GodRays;
	/// <summary>
	/// Particles that emit from the core of the prize when the sequence starts.
	/// </summary>
	private ParticleSystem m_BurstParticles;

	private eRevealState m_CurrentState;
	private Vector3 m_InitialScale = Vector3.one;

	/// <summary>
	/// How long until the Star Burst Reveal begins to animate out.
	/// </summary>
	public float RevealTime { get { return m_IntroTime + m_IdleTime; } }

	/// <summary>
	/// Stores how much of the reveal is complete. 0 is completely faded, 1 is faded in.
	/// </summary>
	private float m_CurrentRatio;
	/// <summary>
	/// Action that fires when the intro sequence is complete
	/// </summary>
	private Action m_OnIntroDone;
	/// <summary>
	/// Action that fires when the sequence is completely finished.
	/// </summary>
	private Action<PayoffStarBurstSequence> m_OnDone;

	/// <summary>
	/// Color buffer to prevent allocation of new objects in the update
	/// </summary>
	private Color m_ColorBuffer = Color.white;

    private static readonly Vector3 REVEAL_FORWARD_OFFSET = new Vector3( 0, 0, -30.0f );
    private GameObject m_RevealObject;

    //=================================================================================
    // METHODS
    //=================================================================================
    /// <summary>
    /// Cache some properties
    /// </summary>
    void Awake() {
		// The authored scale must be cached before it is zeroed, or the intro would scale up to
		// zero.
		m_InitialScale = transform.localScale;	// Cache the default scale
		transform.localScale = Vector3.zero;	// Set it to be invisible
		m_BurstParticles = GetComponentInChildren<ParticleSystem>( true );
	}
    
    private Material m_StarMaterial;
    private bool m_PlayedVO;

    /// <summary>
    /// Unity update.
    /// </summary>
    void Update() {
        // While paused no state advances and no frame time is added, so every phase resumes where
        // it stopped.
        if( PauseManager.Instance.IsPaused ) return;

        switch( m_CurrentState ) {
			case eRevealState.INTRO: UpdateIntro(); break;
			case eRevealState.IDLE: UpdateIdle(); break;
			case eRevealState.OUTRO: UpdateOutro(); break;
		}
	}
    
    /// <summary>
    /// Triggers the sequence to begin
    /// </summary>
    public void StartSequence(Action<PayoffStarBurstSequence> onDone, Action onIntroDone = null, GameObject revealObject = null) {

        m_RevealObject = revealObject;
        if( m_RevealObject != null ) {
            // The reveal object and the burst move by the same offset so they keep their relative
            // placement; OnDone subtracts it again only when a reveal object was given.
            m_RevealObject.transform.position += REVEAL_FORWARD_OFFSET;
            transform.position += REVEAL_FORWARD_OFFSET;
        }
        GameEvents.Fire( GameEvent.OnInGameCounterItemRevealed, this, m_RevealObject, new Action<TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource>( OnVoDone )  );

        if( m_StarMaterial == null && m_StarRenderer != null ) {
            // Renderer.material gives this renderer its own material instance, so it is fetched
            // once and reused.
            m_StarMaterial = m_StarRenderer.material;
        }

        // Make sure we only start from the beginning
        if( m_CurrentState == eRevealState.NONE ) {
            m_OnIntroDone = onIntroDone;
            m_OnDone = onDone;

            m_CurrentRatio = 0;
            m_CurrentState = eRevealState.INTRO;

            if( m_StarMaterial != null ) {
                // Seeds the buffer with the star's colour so that only alpha changes during the
                // intro.
                m_ColorBuffer = m_StarMaterial.color;
            }
            
            if ( m_BurstParticles != null ) {
                m_BurstParticles.Play( true );
			}
		}
	}

    public void PlayOutro() {
        // Only IDLE can move to OUTRO here; in any other state this does nothing.
        if( m_CurrentState == eRevealState.IDLE )         {
            OnIdleDone();
        }
    }

	/// <summary>
	/// Unity update for the Intro!
	/// </summary>
	private void UpdateIntro() {
		// Increase by our timer by our current speed.
		m_CurrentRatio += UnityEngine.Time.deltaTime / m_IntroTime;
        if (m_StarMaterial != null) {
            // Alpha stays 1 until the ratio passes 0.6, then falls to 0 at 1.0; at a ratio of 0.8
            // it is (1 - 0.8) / 0.4 = 0.5.
            m_ColorBuffer.a = Mathf.Clamp01((1.0f - m_CurrentRatio) / STAR_FADE_RATIO);
            m_StarMaterial.color = m_ColorBuffer;
		}

        // The ratio is not clamped, so the final intro frame can scale slightly past the initial
        // scale, for example 1.02 times.
        transform.localScale = m_InitialScale * m_CurrentRatio;

        // Once the ratio is above 100%, the sequence is done.
        if ( m_CurrentRatio >= 1 ) {
			// The ratio is reset so the idle timer starts from zero.
			m_CurrentRatio = 0;
			m_CurrentState = eRevealState.IDLE;
			
			if( m_OnIntroDone != null ) {
				// The intro callback is cleared after use, so it fires at most once per sequence.
				m_OnIntroDone();
				m_OnIntroDone = null;
			}
		}
	}

	/// <summary>
	/// Updates the idle state
	/// </summary>
	private void UpdateIdle() {
		m_CurrentRatio += UnityEngine.Time.deltaTime / m_IdleTime;
        // The outro starts on its own only after both the idle time and the voiceover have
        // finished; otherwise the burst idles until PlayOutro is called.
        if( m_AutoPlayOutro && m_CurrentRatio >= 1f && m_PlayedVO ) {
            OnIdleDone();
        }
	}

    /// <summary>
    /// There is no state check here, so calling this directly forces the outro from any state.
    /// </summary>
    public void OnIdleDone() {

        m_CurrentRatio = 0;
        m_CurrentState = eRevealState.OUTRO;

        // Grab our color so that we can restore it when outro begins
        for( int i = 0; i < GodRays.Count; i++ ) {
            if( GodRays[i].SharedMaterial != null ) {
                // Takes the colour of the first god ray that has a material; UpdateOutro then
                // overwrites only its alpha.
                m_ColorBuffer = GodRays[i].SharedMaterial.color;
                break;
            }
        }
    }

    /// <summary>
    /// Update the Outro
    /// </summary>
    private void UpdateOutro() {
        m_CurrentRatio += UnityEngine.Time.deltaTime / m_OutroTime;
        // Alpha falls linearly from 1 to 0; with a 1 s outro, 0.25 s in gives 0.75.
        m_ColorBuffer.a = 1f - Mathf.Clamp01(m_CurrentRatio);

        // Update every god ray
        for( int i = 0; i < GodRays.Count; i++ ) {
            if( GodRays[i].SharedMaterial != null ) {
                GodRays[i].SharedMaterial.color = m_ColorBuffer;
            }
        }

        // End animation
        if( m_CurrentRatio >= 1f ) {
            m_CurrentRatio = 0;
            // The state is back to NONE before the callbacks run.
            m_CurrentState = eRevealState.NONE;
            OnDone();
        }

    }

    /// <summary>
    /// Finish up the animation
    /// </summary>
    private void OnDone() {
		// Set Scale to 0 - Hide it
		transform.localScale = Vector3.zero;

        if ( m_StarMaterial != null ) {
            m_ColorBuffer = m_StarMaterial.color;
            // Restores full star alpha, which the intro had faded to 0.
            m_ColorBuffer.a = 1.0f;
            m_StarMaterial.color = m_ColorBuffer;
        }

        // Set IdleColor back to Complete Color
        m_ColorBuffer.a = 1f;

		// Reset to idle alpha color
		for( int i = 0; i < GodRays.Count; i++ ) {
            if ( GodRays[i].SharedMaterial != null ) {
                GodRays[i].SharedMaterial.color = m_ColorBuffer;
            }
        }

        if ( m_RevealObject != null ) {
            m_RevealObject.transform.position -= REVEAL_FORWARD_OFFSET;
            transform.position -= REVEAL_FORWARD_OFFSET;
        }
        
        // fire events and stuff.
        if ( m_OnDone != null ) {
			// Cleared after the call, so the completion callback fires at most once.
			m_OnDone( this );
			m_OnDone = null;
		}

	}

    private void OnVoDone( TelraTia.Voiceovers.VoiceoverResources.VoiceoverResource vo ) {
        // This is the only place the flag is set; it gates the automatic outro.
        m_PlayedVO = true;
    }

	/// <summary>
	/// Context menu method to try out the effect
	/// </summary>
	[ContextMenu( "Play" )]
	private void PlaySequence() {
		// Null callbacks are allowed because every callback is checked before it is invoked.
		StartSequence(null, null);
	}
}
