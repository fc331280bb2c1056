/*
 * Restarts every assigned particle system when the decoration is pressed. Presses only count while
 * none of them is still playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecorationParticleSystem : DecorationNonAnimated {

    #region Fields
    [SerializeField]
    protected List<ParticleSystem> m_ParticleSystem = new List<ParticleSystem>();
    #endregion

    #region Methods
    public override bool OnButtonDown()
    {
        if (base.OnButtonDown() && IsPlaying())
        {
            PlayParticleSystem();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stop before Play makes each system start again from its beginning. Null entries are skipped.
    /// </summary>
    private void PlayParticleSystem()
    {
        for (int i = 0; i < m_ParticleSystem.Count; i++)
        {
            if (m_ParticleSystem[i] != null)
            {
                m_ParticleSystem[i].Stop();
                m_ParticleSystem[i].Play();
            }
        }
    }
    /// <summary>
    /// Returns true only when no non-null system is playing. An empty list also gives true.
    /// </summary>
    private bool IsPlaying()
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
    #endregion
}
