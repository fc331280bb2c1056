// Stand-in for UnityEngine.ParticleSystem (its modules and min/max values) and ParticleSystemRenderer: no particles are drawn; a system plays for its duration plus its particles' lifetime unless it loops.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12, Rectangle = 18 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Material trailMaterial { get; set; }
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
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get { return curve; } set { curve = value; } }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves: return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curve != null ? curve.Evaluate(time) : 0f, lerpFactor) * curveMultiplier;
                    default: return constantMax;
                }
            }
            // The longest value it can take: how long a particle may live.
            internal float Max { get { return mode == ParticleSystemCurveMode.Curve || mode == ParticleSystemCurveMode.TwoCurves ? curveMultiplier : Math.Max(constantMin, constantMax); } }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get { return colorMax; } set { colorMax = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public Color Evaluate(float time) { return Evaluate(time, 1f); }
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    default: return colorMax;
                }
            }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public float rotation { get; set; }
        }

        // ---- modules: views on the system's settings, as in Unity ----
        internal sealed class Settings
        {
            public float duration = 5f, simulationSpeed = 1f, gravityModifierMultiplier;
            public bool loop = true, playOnAwake = true, prewarm;
            public MinMaxCurve startDelay = 0f, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopBehavior stopAction;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f, rateOverDistance = 0f;
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f;
            public Vector3 shapeScale = Vector3.one, shapePosition, shapeRotation;
        }

        public struct MainModule
        {
            readonly Settings s;
            internal MainModule(Settings settings) { s = settings; }
            public float duration { get { return s.duration; } set { s.duration = value; } }
            public bool loop { get { return s.loop; } set { s.loop = value; } }
            public bool prewarm { get { return s.prewarm; } set { s.prewarm = value; } }
            public bool playOnAwake { get { return s.playOnAwake; } set { s.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value; } }
            public float startDelayMultiplier { get { return s.startDelay.constantMax; } set { s.startDelay = value; } }
            public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value; } }
            public float startLifetimeMultiplier { get { return s.startLifetime.constantMax; } set { s.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value; } }
            public float startSpeedMultiplier { get { return s.startSpeed.constantMax; } set { s.startSpeed = value; } }
            public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value; } }
            public float startSizeMultiplier { get { return s.startSize.constantMax; } set { s.startSize = value; } }
            public MinMaxCurve startRotation { get { return s.startRotation; } set { s.startRotation = value; } }
            public MinMaxCurve gravityModifier { get { return s.gravityModifier; } set { s.gravityModifier = value; } }
            public MinMaxGradient startColor { get { return s.startColor; } set { s.startColor = value; } }
            public float simulationSpeed { get { return s.simulationSpeed; } set { s.simulationSpeed = value; } }
            public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
            public ParticleSystemScalingMode scalingMode { get { return s.scalingMode; } set { s.scalingMode = value; } }
            public ParticleSystemStopBehavior stopAction { get { return s.stopAction; } set { s.stopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly Settings s;
            internal EmissionModule(Settings settings) { s = settings; }
            public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return s.rateOverTime; } set { s.rateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return s.rateOverTime.constantMax; } set { s.rateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return s.rateOverDistance; } set { s.rateOverDistance = value; } }
        }

        public struct ShapeModule
        {
            readonly Settings s;
            internal ShapeModule(Settings settings) { s = settings; }
            public bool enabled { get { return s.shapeEnabled; } set { s.shapeEnabled = value; } }
            public ParticleSystemShapeType shapeType { get { return s.shapeType; } set { s.shapeType = value; } }
            public float radius { get { return s.radius; } set { s.radius = value; } }
            public float angle { get { return s.angle; } set { s.angle = value; } }
            public float arc { get { return s.arc; } set { s.arc = value; } }
            public Vector3 scale { get { return s.shapeScale; } set { s.shapeScale = value; } }
            public Vector3 position { get { return s.shapePosition; } set { s.shapePosition = value; } }
            public Vector3 rotation { get { return s.shapeRotation; } set { s.shapeRotation = value; } }
        }

        Settings m_Settings = new Settings();
        bool m_Playing, m_Paused, m_Emitting;
        float m_Time, m_SinceStop, m_Emitted;
        int m_Count;

        public MainModule main { get { return new MainModule(m_Settings); } }
        public EmissionModule emission { get { return new EmissionModule(m_Settings); } }
        public ShapeModule shape { get { return new ShapeModule(m_Settings); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public bool isEmitting { get { return m_Playing && !m_Paused && m_Emitting; } }
        public float time { get { return m_Time; } set { m_Time = Math.Max(0f, value); } }
        public int particleCount { get { return m_Count; } }
        public float totalTime { get { return m_Time; } }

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
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Subtree(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Subtree(withChildren)) p.m_Count = 0; }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Subtree(withChildren)) if (p.m_Playing || p.m_Paused || p.m_Count > 0) return true;
            return false;
        }
        public void Emit(int count) { m_Count = Math.Min(m_Settings.maxParticles, m_Count + Math.Max(0, count)); if (!m_Playing) { m_Playing = true; m_Emitting = false; m_SinceStop = 0f; } }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Subtree(withChildren))
            {
                if (restart) { p.m_Time = 0f; p.m_Count = 0; p.m_Emitted = 0f; p.m_Playing = true; p.m_Emitting = true; }
                p.Advance(t);
                p.m_Paused = true;
            }
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Count);
            for (int i = 0; i < n; i++) particles[i] = new Particle { position = transform.position, remainingLifetime = m_Settings.startLifetime.Max, startLifetime = m_Settings.startLifetime.Max, startColor = m_Settings.startColor.color, startSize = m_Settings.startSize.Max };
            return n;
        }
        public void SetParticles(Particle[] particles, int size) { m_Count = Math.Max(0, Math.Min(size, particles.Length)); }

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
