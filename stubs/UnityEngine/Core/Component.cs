// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: the parts every component shares.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        // Engine-side per-frame work (audio, animation, particles ...); called by PlayerLoop on live components.
        internal virtual void EngineUpdate(float deltaTime) { }
        // Lifecycle hooks: the object became active in the world / stopped being so / is being destroyed.
        internal virtual void OnBecameLive() { }
        internal virtual void OnBecameDead() { }
        internal virtual void OnDestroyed() { }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (this is Transform) { Debug.LogError("Destroying the Transform component is not allowed"); return; }
            if (m_GameObject != null && m_GameObject.m_Live) OnBecameDead();
            OnDestroyed();
            m_GameObject?.m_Components.Remove(this);
            m_Destroyed = true;
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && m_GameObject.m_Live && !m_Destroyed) OnEnabledChanged(value);
            }
        }

        internal virtual void OnEnabledChanged(bool value) { }
    }
}
