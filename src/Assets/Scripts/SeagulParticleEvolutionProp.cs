/*
 * Plays a randomly chosen bird particle system on a world map prop, once on Reveal and then again
 * after random waits of 10 to 35 seconds. Update ticks the timer only while no system is playing
 * and the game is not paused. Once the playing system is no longer alive, Update runs the pending
 * callback once and restarts the timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SeagulParticleEvolutionProp : WorldMapEvolutionProp 
{
    protected const float MIN_TIME_BETWEEN_PARTICLES = 10f;
    protected const float MAX_TIME_BETWEEN_PARTICLES = 35f;

    [SerializeField]
    protected List<ParticleSystem> m_BirdParticleSystems = null;

    protected ParticleSystem m_CurrentPartileSystem = null;
    protected Timer m_Timer = new Timer(MIN_TIME_BETWEEN_PARTICLES);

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
        if (!PauseManager.Instance.IsPaused)
        {
            if (m_CurrentPartileSystem == null)
            {
                m_Timer.Update();
            }
            else if (m_CurrentPartileSystem != null && !m_CurrentPartileSystem.IsAlive())
            {
                OnParticleSystemDone();
            }
        }
    }

    public override void Reveal(Action onDone = null)
    {
        m_OnDone = onDone;
        m_Revealed = true;
        Fly(true);
    }

    public override void ShowSecondState(Action onDone = null)
    {
        SetTimer();
        m_Revealed = true;
        base.ShowSecondState(onDone);
    }

    private void OnTimerDone()
    {
        Fly(false);
    }

    private void OnParticleSystemDone()
    {
        m_CurrentPartileSystem = null;
        if (m_OnDone != null)
        {
            m_OnDone.Invoke();
        }
        m_OnDone = null;
        SetTimer();
    }

    private void SetTimer()
    {
        float time = UnityEngine.Random.Range(MIN_TIME_BETWEEN_PARTICLES, MAX_TIME_BETWEEN_PARTICLES);
        m_Timer.Start(time);
    }

    private void Fly(bool isForced)
    {
        // With an empty list nothing plays, so a Reveal callback is never invoked.
        if (m_BirdParticleSystems.Count > 0)
        {
            // Reveal forces playback; timer-driven flights also need the prop to be revealed and
            // MainMenuContext.m_ContextDone to be set.
            if (isForced || (m_Revealed && MainMenuContext.m_ContextDone))
            {
                // The integer Random.Range excludes its maximum, so every index is valid.
                int randomIndex = UnityEngine.Random.Range(0, m_BirdParticleSystems.Count);
                m_CurrentPartileSystem = m_BirdParticleSystems[randomIndex];
                m_CurrentPartileSystem.Play();
            }
        }
    }
}
