/*
 * Wraps the required ParticleSystem so callers can set its start colour, always at full opacity,
 * and play it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EatingParticle : MonoBehaviour
{
    private ParticleSystem m_Particle;

    private void Awake()
    {
        m_Particle = GetComponent<ParticleSystem>();
    }

    public void Initialize(Color color)
    {
        color.a = 1.0f;

        ParticleSystem.MainModule main = m_Particle.main;
        main.startColor = color;
    }

    public void Play()
    {
        m_Particle.Play();
    }
}
