// Stand-in for UnityEngine.ScriptableObject: data assets; Awake/OnEnable when created or loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();
        internal bool m_EnableSent;

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }

        // Creates the asset, lets fill set its data (as a loaded asset file would), then sends Awake and OnEnable.
        internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) { Debug.LogError("CreateInstance: " + type + " is not a concrete ScriptableObject"); return null; }
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            fill?.Invoke(so);
            so.Activate();
            return so;
        }
        internal void Activate()
        {
            s_Live.Add(this);
            Messages.Call(this, "Awake");
            if (m_Destroyed) return;
            m_EnableSent = true;
            Messages.Call(this, "OnEnable");
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (m_EnableSent) { m_EnableSent = false; Messages.Call(this, "OnDisable"); }
            Messages.Call(this, "OnDestroy");
            s_Live.Remove(this);
            m_Destroyed = true;
        }
    }
}
