using System;
using UnityEngine;

/// <summary>
/// A customer's heart that is in charge of displaying the order time remaining.
/// </summary>
public class CustomerHeart : MonoBehaviour
{
    /// <summary>
    /// Duration of the shrink animation when the heart disappears.
    /// </summary>
    private const float DISABLE_HEART_TIME = 0.5f;

    private const string CLIP_WIDTH_SHADER = "TelraTia/Clip Width Alpha";
    private const string POSITION_RIGHT_SHADER = "_PositionRight";
    private const string POSITION_LEFT_SHADER = "_PositionLeft";
    private const float DEFAULT_CLIP_POSITION = 1366f; // The default right cutoff
    private const float DISAPPEAR_DEPTH_MODIFICATION = 1f; // How far forward the heart should travel as it disappears
    private const float LEFT_BOUNDS_OFFSET = 2f; // The x position at which the right cutoff should reach at the end of the timer.

    // Prevent the heart time from depleting
    public static bool m_IsDepletionPausedForFTUX = false;

    /// <summary>
    /// Whether or not the heart is displaying. 
    /// </summary>
    public bool HeartIsActive { get { return m_HeartIsActive; } }

    /// <summary>
    /// Ratio of the heart that is still left.
    /// </summary>
    public float HeartRatio
    {
        get
        {
            // While depleting, this is the fraction left: a timer Ratio of 0.25 gives 0.75.
            // Otherwise it is 1 while shown and 0 once the heart has disappeared.
            if (m_IsDepleting && m_HeartTimer.IsStarted)
            {
                return 1f - m_HeartTimer.Ratio;
            }
            return m_HeartIsActive ? 1f : 0f;
        }
    }

    /// <summary>
    /// Full sprite of the heart
    /// </summary>
    [SerializeField] private Renderer m_FullSprite;

    /// <summary>
    /// Particle effect that plays when the heart depletes
    /// </summary>
    [SerializeField] private ParticleSystem m_ExplodeParticles;

    /// <summary>
    /// Pulse component for the heart
    /// </summary>
    [SerializeField] private Pulse m_Pulse;

    /// <summary>
    /// Audio played when this deplets
    /// </summary>
    [SerializeField] private AudioClip m_ExplodingSFX;

    /// <summary>
    /// Whether the heart's timer has started and is counting down.
    /// </summary>
    bool m_IsDepleting = false;

    /// <summary>
    /// Current depletion ratio when the heart will play the full alert
    /// </summary>
    float m_DepletionRatio = 0.5f;
    
    /// <summary>
    /// Timer to control heart timeout.
    /// </summary>
    Timer m_HeartTimer = new Timer(0);

    /// <summary>
    /// Original material of the heart sprite
    /// </summary>
    Material m_Original;

    /// <summary>
    /// Whether or not the heart should be showing
    /// </summary>
    bool m_HeartIsActive = true;

    /// <summary>
    /// Ratio of time passed in the timer when the player completes the order.
    /// </summary>
    float m_HeartCompletionRatio;

    /// <summary>
    /// Action fired when the heart reaches the alert ratio
    /// </summary>
    Action<CustomerHeart> m_OnHeartReachedRatio;

    /// <summary>
    /// Runs only after the shrink finishes on timer expiry, never after RequestComplete stops the
    /// timer.
    /// </summary>
    Action m_OnHeartDepleted;

    void LateUpdate()
    {
        // Don't update heart time if the game is paused.
        if (PauseManager.Instance.IsPaused) return;

        if (m_IsDepleting)
        {
            UpdateHeart();
        }
    }

    private void OnDestroy()
    {
        // The flag is static, so destroying any one heart lifts the FTUX pause for every heart.
        m_IsDepletionPausedForFTUX = false;
    }

    /// <summary>
    /// Set the default values on the heart
    /// </summary>
    /// <param name="pulseRatio">Ratio at which it will alert</param>
    /// <param name="onHeartDepleted">Called when it's done</param>
    public void Initialize(float pulseRatio, Action onHeartDepleted)
    {
        m_DepletionRatio = pulseRatio;
        m_OnHeartDepleted = onHeartDepleted;

        // Initialize must run before StartDepletion, or expiry never reaches OnHeartTimerDone.
        m_HeartTimer.m_OnDone = OnHeartTimerDone;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Displays the heart and resets its position.
    /// </summary>
    /// <param name="onHeartReachedRatio">Pulse function to watch heart</param>
    public void DisplayHeart(Action<CustomerHeart> onHeartReachedRatio)
    {
        if (m_Original != null)
        {
            // Restores the material saved by StartDepletion, undoing the clip shader swap from the
            // previous order.
            m_FullSprite.sharedMaterial = m_Original;
        }
        gameObject.SetActive(true);
        m_Pulse.IsEnabled = false;
        m_OnHeartReachedRatio = onHeartReachedRatio;
        // A shrink still running from the last expiry would otherwise finish and call
        // OnDisappearDone, hiding this newly shown heart.
        iTween.Stop(gameObject);
        transform.localScale = Vector3.one;
        Vector3 pos = transform.localPosition;
        pos.y = 0;
        transform.localPosition = pos;
        m_HeartIsActive = true;
        m_IsDepleting = false;
    }

    /// <summary>
    /// Hides the heart.
    /// </summary>
    public void HideHeart()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Begins heart timer
    /// </summary>
    /// <param name="depletionTime">The amount of SECONDS the heart depletion should take place. (Eg 2.1 means 2.1 seconds, 7 means 7 seconds)</param>
    public void StartDepletion(float depletionTime)
    {
        m_IsDepleting = true;
        m_HeartTimer.Start(depletionTime);
        // Saved before touching material, because Renderer.material creates a per-renderer copy;
        // the shared original stays unclipped for DisplayHeart.
        m_Original = m_FullSprite.sharedMaterial;
        Shader partialHeartShader = Shader.Find(CLIP_WIDTH_SHADER);
        // If the shader is missing, the timer still runs but the heart is never clipped.
        if (partialHeartShader != null)
        {
            m_FullSprite.material.shader = partialHeartShader;
            // Both cutoffs start at ±DEFAULT_CLIP_POSITION; only the right one moves afterwards.
            m_FullSprite.material.SetFloat(POSITION_LEFT_SHADER, -DEFAULT_CLIP_POSITION); // Left cutoff for displaying the heart
            m_FullSprite.material.SetFloat(POSITION_RIGHT_SHADER, DEFAULT_CLIP_POSITION); // Right cutoff for displaying the heart
        }
    }

    /// <summary>
    /// Starts heart pulse animation.
    /// </summary>
    public void StartPulsing()
    {
        if (!m_Pulse.IsEnabled)
        {
            m_Pulse.IsEnabled = true;
        }
    }

    /// <summary>
    /// Triggered when the request is completed, stops the heart.
    /// </summary>
    public void RequestComplete()
    {
        // Read before Stop. While the timer is stopped but not done, UpdateHeart keeps the clip
        // frozen at this ratio, since m_IsDepleting stays true.
        m_HeartCompletionRatio = m_HeartTimer.Ratio;
        m_ExplodeParticles.Stop();
        m_HeartTimer.Stop();
    }

    /// <summary>
    /// Display for when the heart is exploding.
    /// </summary>
    void DisableHeart()
    {
        m_Pulse.IsEnabled = false;
        m_ExplodeParticles.Play();
        AudioManager.Instance.PlaySFX(m_ExplodingSFX, 0.2f);
        // Make sure the heart displays above the customer when it disappears (moves towards the player).
        Vector3 pos = transform.position;
        // OnDisappearDone adds the same amount back, so these two moves must stay paired.
        pos.z -= DISAPPEAR_DEPTH_MODIFICATION;
        transform.position = pos;
        iTween.ScaleTo(gameObject, iTween.Hash(
            "time", DISABLE_HEART_TIME, // Shrink the heart, as this is what the player sees.
            "scale", Vector3.zero,
            "easetype", iTween.EaseType.easeInBack,
            "oncomplete", nameof(OnDisappearDone),
            "oncompletetarget", gameObject
        ));
    }

    /// <summary>
    /// Updates the heart values and clip width.
    /// </summary>
    void UpdateHeart()
    {
        // Update the timer as long as the FTUX pause is not preventing it.
        if (!m_IsDepletionPausedForFTUX)
        {
            // While the FTUX pause is on, time stops but the clip is still redrawn every frame.
            m_HeartTimer.Update();
        }
        if (m_HeartTimer.IsStarted && m_IsDepleting)
        {
            // With bounds x from -3 to 3, the cutoff goes from 3 at Ratio 0, to 1 at Ratio 0.5, to
            // -1 at Ratio 1. A strip LEFT_BOUNDS_OFFSET wide remains until expiry.
            m_FullSprite.material.SetFloat("_PositionRight",
                Mathf.Lerp(m_FullSprite.bounds.max.x, m_FullSprite.bounds.min.x + LEFT_BOUNDS_OFFSET, m_HeartTimer.Ratio)); // Move the right cutoff point left to clip it

            // If the amount left in the heart is less than the alert ratio . . .
            if ((1f - m_HeartTimer.Ratio) < m_DepletionRatio)
            {
                // Invoke the pulsing of the heart.
                if (m_OnHeartReachedRatio != null)
                {
                    m_OnHeartReachedRatio(this);
                    m_OnHeartReachedRatio = null;
                }
            }
        }
        else if (!m_HeartTimer.IsStarted && !m_HeartTimer.IsDone)
        {
            m_FullSprite.material.SetFloat("_PositionRight",
                Mathf.Lerp(m_FullSprite.bounds.max.x, m_FullSprite.bounds.min.x + LEFT_BOUNDS_OFFSET, m_HeartCompletionRatio)); // Move the right cutoff point left to clip it
        }
    }

    /// <summary>
    /// Clearing m_IsDepleting stops UpdateHeart from overwriting the cutoff set below. That cutoff
    /// hides the strip the lerp leaves.
    /// </summary>
    void OnHeartTimerDone()
    {
        DisableHeart();
        m_IsDepleting = false;
        // Make full reached the rightCutoff so it's hidden.
        m_FullSprite.material.SetFloat(POSITION_RIGHT_SHADER, -DEFAULT_CLIP_POSITION);
    }

    /// <summary>
    /// Reset the status of the heart right after disabling.
    /// This covers all changes made to the customer heart that was not reset after the timer runs out.
    /// </summary>
    void OnDisappearDone()
    {
        // Allow the heart to continue to fade behind the customer after the heart timer runs out.
        Vector3 pos = transform.position;
        pos.z += DISAPPEAR_DEPTH_MODIFICATION;
        transform.position = pos;

        // From here HeartRatio reports 0.
        m_HeartIsActive = false;
        HideHeart();

        // Fail the order if the heart runs out while still active
        if (m_OnHeartDepleted != null)
        {
            m_OnHeartDepleted();
        }
    }
}
