// Stand-in for UnityEngine.MonoBehaviour: lifecycle messages and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_Awake = new List<MonoBehaviour>();
        internal bool m_Awoken;
        internal bool m_EnableSent;
        internal bool m_Started;
        internal bool m_Starting;

        internal override void OnBecameLive()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                s_Awake.Add(this);
                Messages.Call(this, "Awake");
                if (m_Destroyed || !m_GameObject.m_Live) return;
            }
            if (enabled && !m_EnableSent)
            {
                m_EnableSent = true;
                Messages.Call(this, "OnEnable");
            }
        }

        internal override void OnBecameDead()
        {
            if (m_EnableSent)
            {
                m_EnableSent = false;
                Messages.Call(this, "OnDisable");
            }
            Coroutines.StopAll(this);
        }

        internal override void OnEnabledChanged(bool value)
        {
            if (value && !m_EnableSent) { m_EnableSent = true; Messages.Call(this, "OnEnable"); }
            else if (!value && m_EnableSent) { m_EnableSent = false; Messages.Call(this, "OnDisable"); }
        }

        internal override void OnDestroyed()
        {
            Coroutines.StopAll(this);
            if (m_Awoken) Messages.Call(this, "OnDestroy");
            s_Awake.Remove(this);
        }

        // Runs Start once, before the first Update; an IEnumerator Start runs as a coroutine.
        internal void RunStart()
        {
            if (m_Started || m_Starting) return;
            m_Starting = true;
            object r = Messages.Call(this, "Start");
            m_Started = true;
            if (r is IEnumerator e && !m_Destroyed) StartCoroutine(e);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Messages.CallWith(this, methodName, value);
            if (r is IEnumerator e) return Coroutines.Start(this, e, methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }
}
