// Stand-in for UnityEngine.ParticleSystem (its modules and min/max values) and ParticleSystemRenderer: no particles are drawn; a system plays for its duration plus its particles' lifetime unless it loops.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        // ---- values ----
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get { return constantMax; } set { constantMax = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            // The longest value it can take: how long a particle may live.
            internal float Max { get { return mode == ParticleSystemCurveMode.Curve || mode == ParticleSystemCurveMode.TwoCurves ? curveMultiplier : Math.Max(constantMin, constantMax); } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // ---- modules: views on the system's settings, as in Unity ----
        internal sealed class Settings
        {
            public float duration = 5f, simulationSpeed = 1f;
            public bool loop = true, playOnAwake = true;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
        }

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings settings) { s = settings; }
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
        }

        Settings m_Settings = new Settings();
        bool m_Playing, m_Paused, m_Emitting;
        float m_Time, m_SinceStop, m_Emitted;
        int m_Count;

        public MainModule main { get { return new MainModule(m_Settings); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public float time { get { return m_Time; } set { m_Time = Math.Max(0f, value); } }

        ParticleSystem[] Subtree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Subtree(withChildren)) p.PlaySelf(); }
        void PlaySelf()
        {
            if (!m_Paused && !m_Playing) { m_Time = 0f; m_Emitted = 0f; }
            m_Playing = true; m_Paused = false; m_Emitting = true;
        }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Subtree(withChildren)) p.StopSelf(stopBehavior); }
        void StopSelf(ParticleSystemStopBehavior how)
        {
            if (how == ParticleSystemStopBehavior.StopEmittingAndClear) { m_Count = 0; m_Playing = false; }
            m_Emitting = false; m_Paused = false; m_SinceStop = 0f;
            if (m_Count == 0) m_Playing = false;
        }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Subtree(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Subtree(withChildren)) if (p.m_Playing || p.m_Paused || p.m_Count > 0) return true;
            return false;
        }

        internal override void OnBecameLive() { if (m_Settings.playOnAwake && !m_Playing) PlaySelf(); }
        internal override void OnBecameDead() { m_Playing = m_Paused = m_Emitting = false; m_Count = 0; }

        internal override void EngineUpdate(float deltaTime) { if (m_Playing && !m_Paused) Advance(deltaTime); }

        // Emits at the rate over time after the start delay, for the duration (or forever when looping); then the last particles live out their lifetime.
        void Advance(float deltaTime)
        {
            float dt = deltaTime * m_Settings.simulationSpeed;
            float life = m_Settings.startLifetime.Max, delay = m_Settings.startDelay.Max;
            m_Time += dt;
            if (m_Emitting)
            {
                float active = m_Time - delay;
                if (!m_Settings.loop && active >= m_Settings.duration) { m_Emitting = false; m_SinceStop = active - m_Settings.duration; }
                if (active > 0f && m_Settings.emissionEnabled)
                {
                    m_Emitted += m_Settings.rateOverTime.Max * Math.Min(dt, active);
                    int whole = (int)m_Emitted;
                    m_Emitted -= whole;
                    m_Count = Math.Min(m_Settings.maxParticles, Math.Max(m_Count, Math.Min(m_Count + whole, (int)Math.Ceiling(m_Settings.rateOverTime.Max * life))));
                }
            }
            else
            {
                m_SinceStop += dt;
                if (m_SinceStop >= life) { m_Count = 0; m_Playing = false; }
                else if (life > 0f) m_Count = (int)(m_Count * (1f - m_SinceStop / life));
            }
        }
    }
}
