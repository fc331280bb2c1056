using System;
using UnityEngine;

/// <summary>
/// Class to handle whistle sequencing.
/// </summary>
public class CreativityLabWhistle : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// Invoked every time the dwell timer ends, right after hiding starts.
    /// </summary>
    private Action m_OnWhistleComplete = null;
    private Timer m_Timer = new Timer(0f);

    [SerializeField]
    private TelraTia.CyteTec.PelviMex m_Animator = null;

    [SerializeField]
    private UIPanel m_Panel = null;

    [SerializeField]
    private ParticleSystem m_SteamParticle = null;

    [SerializeField]
    private AudioClip m_WhistleSFX = null;

    /// <summary>
    /// Seconds the whistle stays up after its show animation completes.
    /// </summary>
    private const float TIMER_TIME = 1f;
    private const string ANIM_NAME = "Toot"; 
    #endregion

    #region MonoBehaviours
    /// <summary>
    /// Initializes the internal timer.
    /// </summary>
    private void Awake()
    {
        // init Timer
        m_Timer.m_OnDone = new Timer.OnDone(OnTimerComplete);

        // subscribe panel animation delegate
        m_Panel.PanelAnimationComplete = OnPanelAnimationComplete;
    }

    /// <summary>
    /// Ticks the Timer
    /// </summary>
    void Update()
    {
        // Pausing freezes the dwell timer, so the whistle stays up longer.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_Timer.Update();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Handles callback on whistle complete.
    /// </summary>
    public void Initialize(Action onWhistleComplete)
    {
        m_OnWhistleComplete = onWhistleComplete;
    }

    /// <summary>
    /// Shows whistle.
    /// </summary>
    public void Show()
    {
        m_Panel.Show(true, true);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Called after the show animation completes.
    /// </summary>
    private void OnPanelAnimationComplete(bool isHidden)
    {
        // Only the end of the show animation starts the timer. The end of the hide started in
        // OnTimerComplete does nothing, so the cycle does not repeat.
        if (!isHidden)
        {
            // start dwell timer
            m_Timer.Start(TIMER_TIME);
            // play animations
            m_Animator.Play(ANIM_NAME);

            m_SteamParticle.Play();

            //play sfx
            AudioManager.Instance.PlaySFX(m_WhistleSFX);
        }
    }

    /// <summary>
    /// Callback when the whistle dwell timer completes.
    /// Begins to hide.
    /// </summary>
    private void OnTimerComplete()
    {
        m_Panel.Hide(true, true);
        m_SteamParticle.Stop();

        if (m_OnWhistleComplete != null)
        {
            m_OnWhistleComplete();
        }
    }
    #endregion
}
