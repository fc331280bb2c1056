/*
 * Adds particle bursts to an animated decoration's tap, started only when none of the listed
 * systems is still playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorationAnimatedWithParticles : DecorationAnimated
{
    [SerializeField] private List<ParticleSystem> m_ParticleSystem = new List<ParticleSystem>();

    public override bool OnButtonDown()
    {
        // The base tap runs first, so the tap animation can start even when this returns false
        // because particles are still playing.
        if (base.OnButtonDown() && m_ParticleSystem != null && CheckParticlesFinished())
        {
            StartParticles();
            return true;
        }
        return false;
    }

    private bool CheckParticlesFinished()
    {
        for (int i = 0; i < m_ParticleSystem.Count; i++)
        {
            if (m_ParticleSystem[i] != null && m_ParticleSystem[i].isPlaying)
            {
                return false;
            }
        }
        return true;
    }

    private void StartParticles()
    {
        for (int i = 0; i < m_ParticleSystem.Count; i++)
        {

            if (m_ParticleSystem[i] != null)
            {
                m_ParticleSystem[i].Play();
            }
        }
    }
}
