// Stand-in for UnityEngine.MonoBehaviour: lifecycle messages, Invoke and coroutines.
using System;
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

        public bool useGUILayout { get; set; } = true;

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
            PlayerLoop.CancelInvokes(this, null);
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

        // ---- Invoke ----
        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { PlayerLoop.CancelInvokes(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvokes(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }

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
        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public static void print(object message) { Debug.Log(message); }
    }
}
