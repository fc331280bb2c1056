/*
 * At startup, restarts every listed particle system using its group's duration, lifetime, delay
 * and size, with zero start speed.
 */
using TelraTia.CyteTec;
using TelraTia.Extensions;
using System.Collections.Generic;
using UnityEngine;

public class FerrisWheelParticles : MonoBehaviour {

    [SerializeField]
    private List<ParticleGroup> m_ParticleGroups;

    private void Awake(){
        foreach(ParticleGroup particleGroup in m_ParticleGroups){
            foreach(ParticleSystem particle in particleGroup.Particles){
                // Stopped first because a particle system's duration can only be set while it is
                // not playing.
                particle.Stop();

                ParticleSystem.MainModule main = particle.main;
                main.duration = particleGroup.Duration;
                main.startLifetime = particleGroup.LifeTime;
                main.startDelay = particleGroup.Delay;
                main.startSize = particleGroup.Size;
                // Zero start speed keeps particles where they spawn.
                main.startSpeed = 0f;

                particle.Play();
            }
        }
    }

    [System.Serializable]
    private class ParticleGroup {
        /// <summary>
        /// Start delay in seconds applied to every system in the group.
        /// </summary>
        public float Delay;
        public List<ParticleSystem> Particles = new List<ParticleSystem>();
        public float Duration = 1f;
        public float LifeTime = .5f;
        public float Size = 10f;
    }
}
