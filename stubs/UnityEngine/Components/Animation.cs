// Stand-in for UnityEngine.AnimationClip, AnimationEvent and the legacy Animation/AnimationState: clips animate nothing but play for their length and fire their events by message.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.DontRequireReceiver;

        // The one value a receiver gets: the first parameter that was set, else none.
        internal object Parameter
        {
            get
            {
                if (!string.IsNullOrEmpty(stringParameter)) return stringParameter;
                if ((object)objectReferenceParameter != null) return objectReferenceParameter;
                if (floatParameter != 0f) return floatParameter;
                if (intParameter != 0) return intParameter;
                return null;
            }
        }
        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
    }

    public sealed class AnimationClip : Object
    {
        // A blank clip (a placeholder for missing animation) lasts half a second.
        internal const float BlankLength = 0.5f;
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        // Stand-in: the length is what the clip's curves would span; set it where a scene's clip would give it.
        public float length { get; set; } = BlankLength;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

        public AnimationEvent[] events
        {
            get { return m_Events.Select(e => e.Copy()).ToArray(); }
            set { m_Events.Clear(); if (value != null) foreach (AnimationEvent e in value) AddEvent(e); }
        }
        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            m_Events.Add(evt.Copy());
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        // Sends the messages of the events passed going from 'from' to 'to' (either way); 'from' itself counts when the clip has just started.
        internal void FireEvents(GameObject target, float from, float to, bool includeFrom)
        {
            if (target == null || m_Events.Count == 0) return;
            bool forward = to >= from;
            foreach (AnimationEvent e in m_Events.ToArray())
            {
                bool inside = forward ? (e.time > from || (includeFrom && e.time == from)) && e.time <= to
                                      : (e.time < from || (includeFrom && e.time == from)) && e.time >= to;
                if (inside && !string.IsNullOrEmpty(e.functionName) && target.activeInHierarchy)
                    target.SendMessage(e.functionName, e.Parameter, e.messageOptions);
            }
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationState
    {
        internal bool m_Started;
        internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; wrapMode = clip.wrapMode; }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip.length; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return m_States.Any(s => s.enabled); } }

        public AnimationState this[string name] { get { return GetState(name); } }
        AnimationState GetState(string name) { return m_States.FirstOrDefault(s => s.name == name); }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = GetState(newName);
            if (s != null) m_States.Remove(s);
            m_States.Add(new AnimationState(clip, newName) { wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode });
        }
        public AnimationClip GetClip(string name) { AnimationState s = GetState(name); return s != null ? s.clip : null; }
        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = GetState(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (AnimationState o in m_States) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0f; }
            if (!s.enabled) { s.time = s.speed < 0f ? s.length : 0f; s.m_Started = false; }
            s.enabled = true; s.weight = 1f;
            return true;
        }

        internal override void OnBecameLive() { if (enabled && playAutomatically && m_Clip != null) Play(); }

        internal override void EngineUpdate(float deltaTime)
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled) continue;
                float len = s.length, from = s.time, to = from + deltaTime * s.speed;
                bool first = !s.m_Started, forward = s.speed >= 0f;
                s.m_Started = true;
                if (len > 0f && (forward ? to < len : to > 0f)) { s.time = to; s.clip.FireEvents(gameObject, from, to, first); continue; }
                float edge = forward ? len : 0f;
                s.clip.FireEvents(gameObject, from, edge, first);
                if (!s.enabled) continue;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                float rest = len > 0f ? Math.Abs(to - edge) % len : 0f;
                if (mode == WrapMode.Loop)
                {
                    float start = forward ? 0f : len;
                    s.time = start + (forward ? rest : -rest);
                    s.clip.FireEvents(gameObject, start, s.time, true);
                }
                else if (mode == WrapMode.PingPong)
                {
                    s.speed = -s.speed;
                    s.time = edge + (forward ? -rest : rest);
                    s.clip.FireEvents(gameObject, edge, s.time, false);
                }
                else if (mode == WrapMode.ClampForever) s.time = edge;
                else { s.enabled = false; s.time = 0f; }
            }
        }
    }
}
