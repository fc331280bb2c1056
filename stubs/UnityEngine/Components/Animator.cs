// Stand-in for UnityEngine.Animator, RuntimeAnimatorController, AnimatorOverrideController, AnimatorStateInfo: one state per clip, entered by Play/CrossFade or by a trigger of the state's name; a state plays for its clip's length and fires the clip's events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] m_Clips = new AnimationClip[0];

        // Stand-in: what the controller asset holds. Each clip is a state of the clip's name, reached by a trigger of that name.
        public virtual AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } set { m_Clips = value == null ? new AnimationClip[0] : (AnimationClip[])value.Clone(); } }
        // Stand-in: the state entered when the Animator starts (none when null), and the float parameter, if any, that multiplies every state's speed.
        public virtual string defaultState { get; set; }
        public virtual string speedParameter { get; set; }

        // State names in order, and the clip each plays.
        internal virtual IEnumerable<KeyValuePair<string, AnimationClip>> States()
        {
            foreach (AnimationClip c in m_Clips) if (c != null) yield return new KeyValuePair<string, AnimationClip>(c.name, c);
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        readonly List<string> m_Extra = new List<string>();

        public AnimatorOverrideController() { }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public override string defaultState { get { return runtimeAnimatorController != null ? runtimeAnimatorController.defaultState : base.defaultState; } set { base.defaultState = value; } }
        public override string speedParameter { get { return runtimeAnimatorController != null ? runtimeAnimatorController.speedParameter : base.speedParameter; } set { base.speedParameter = value; } }

        // Indexed by the original clip's name; null puts the original back.
        public AnimationClip this[string name]
        {
            get { AnimationClip c; if (m_Overrides.TryGetValue(name, out c)) return c; return Original(name); }
            set
            {
                if (value == null) { m_Overrides.Remove(name); m_Extra.Remove(name); return; }
                m_Overrides[name] = value;
                if (Original(name) == null && !m_Extra.Contains(name)) m_Extra.Add(name);
            }
        }

        AnimationClip Original(string name)
        {
            return runtimeAnimatorController == null ? null : runtimeAnimatorController.States().Where(s => s.Key == name).Select(s => s.Value).FirstOrDefault();
        }
        internal override IEnumerable<KeyValuePair<string, AnimationClip>> States()
        {
            if (runtimeAnimatorController != null)
                foreach (var s in runtimeAnimatorController.States())
                {
                    AnimationClip c;
                    yield return new KeyValuePair<string, AnimationClip>(s.Key, m_Overrides.TryGetValue(s.Key, out c) ? c : s.Value);
                }
            foreach (string name in m_Extra.ToArray()) yield return new KeyValuePair<string, AnimationClip>(name, m_Overrides[name]);
        }
        public override AnimationClip[] animationClips { get { return States().Select(s => s.Value).ToArray(); } set { } }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;

        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
        public float length { get { return m_Length; } }
    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly List<int> m_Triggers = new List<int>();
        string m_State;
        AnimationClip m_Clip;
        float m_Time;
        bool m_Started;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; EnterDefault(); }
        }
        public float speed { get; set; } = 1f;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool isInitialized { get { return m_Controller != null && gameObject != null && gameObject.activeInHierarchy; } }
        public int layerCount { get { return m_Controller != null ? 1 : 0; } }

        // Unity's hash of a state or parameter name (any stable hash serves: only equality is used).
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                return (int)h;
            }
        }

        // ---- parameters ----
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Triggers.Remove(id); m_Triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Triggers.Remove(id); }

        // ---- states ----
        KeyValuePair<string, AnimationClip>? FindState(int hash)
        {
            if (m_Controller == null) return null;
            foreach (var s in m_Controller.States())
                if (StringToHash(s.Key) == hash || StringToHash("Base Layer." + s.Key) == hash) return s;
            return null;
        }

        void Enter(KeyValuePair<string, AnimationClip> state, float normalizedTime)
        {
            bool same = m_State == state.Key;
            m_State = state.Key;
            m_Clip = state.Value;
            float len = m_Clip != null ? m_Clip.length : 0f;
            if (float.IsNegativeInfinity(normalizedTime)) { if (!same) { m_Time = 0f; m_Started = false; } }
            else { m_Time = normalizedTime * len; m_Started = false; }
        }
        void EnterDefault()
        {
            m_State = null; m_Clip = null; m_Time = 0f; m_Started = false;
            string def = m_Controller != null ? m_Controller.defaultState : null;
            if (def != null) { var s = FindState(StringToHash(def)); if (s != null) Enter(s.Value, 0f); }
        }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = FindState(stateNameHash);
            if (s == null) { Debug.LogWarning("Animator.Play: state could not be found"); return; }
            Enter(s.Value, normalizedTime);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            var s = FindState(StringToHash(stateName));
            if (s == null) return;
            float len = s.Value.Value != null ? s.Value.Value.length : 0f;
            Enter(s.Value, float.IsNegativeInfinity(fixedTime) ? fixedTime : (len > 0f ? fixedTime / len : 0f));
        }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, float.NegativeInfinity); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset = float.NegativeInfinity) { PlayInFixedTime(stateName, layer, fixedTimeOffset); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float len = m_Clip != null ? m_Clip.length : 0f;
            return new AnimatorStateInfo { m_Name = m_State, m_Length = len, m_NormalizedTime = len > 0f ? m_Time / len : (m_State != null ? 1f : 0f), m_Speed = speed, m_Loop = m_Clip != null && m_Clip.isLooping };
        }

        public void Rebind() { EnterDefault(); }
        public void StopPlayback() { }

        internal override void OnBecameLive() { if (!keepAnimatorControllerStateOnDisable || m_State == null) EnterDefault(); }

        internal override void EngineUpdate(float deltaTime)
        {
            Step(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime);
        }

        void Step(float deltaTime)
        {
            // A set trigger naming a state is consumed by entering that state.
            for (int i = m_Triggers.Count - 1; i >= 0; i--)
            {
                var s = FindState(m_Triggers[i]);
                if (s == null) continue;
                m_Triggers.RemoveAt(i);
                Enter(s.Value, 0f);
                break;
            }
            if (m_State == null || m_Clip == null) return;

            float mult = 1f, v;
            string sp = m_Controller != null ? m_Controller.speedParameter : null;
            if (!string.IsNullOrEmpty(sp) && m_Floats.TryGetValue(StringToHash(sp), out v)) mult = v;
            float len = m_Clip.length, from = m_Time, to = from + deltaTime * speed * mult;
            bool first = !m_Started;
            m_Started = true;
            AnimationClip clip = m_Clip;
            string state = m_State;
            if (!clip.isLooping || len <= 0f || (to < len && to >= 0f))
            {
                m_Time = to;
                clip.FireEvents(gameObject, from, to, first);
                return;
            }
            // A looping state wraps and goes round again.
            bool forward = to >= from;
            float edge = forward ? len : 0f, start = forward ? 0f : len, rest = Math.Abs(to - edge) % len;
            m_Time = start + (forward ? rest : -rest);
            clip.FireEvents(gameObject, from, edge, first);
            if (m_State == state && m_Clip == clip) clip.FireEvents(gameObject, start, m_Time, true);
        }
    }
}
