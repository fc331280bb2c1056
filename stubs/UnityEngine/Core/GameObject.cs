// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal SceneData m_Scene;
        internal bool m_IsAsset;
        internal bool m_Live;
        bool m_ActiveSelf = true;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            base.name = name ?? "";
            m_IsAsset = asset;
            m_Scene = asset ? null : SceneManager.ActiveSceneData;
            m_Transform = new Transform();
            Attach(m_Transform);
            s_All.Add(this);
            RefreshLive();
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public Scene scene { get { return new Scene(Root.m_Scene); } }
        internal GameObject Root { get { return m_Transform.root.gameObject; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return !m_Destroyed; }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        public bool isStatic { get; set; }
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshLive();
        }

        internal void SetActiveSilently(bool value) { m_ActiveSelf = value; }

        // ---- life ----
        internal bool InWorld { get { return !m_Destroyed && !Root.m_IsAsset; } }

        // Brings every object of this subtree in line with its active state: Awake/OnEnable or OnDisable.
        // The whole hierarchy turns live (or dead) at once, as in Unity; then its components hear of it, parents first.
        internal void RefreshLive()
        {
            List<GameObject> changed = new List<GameObject>();
            CollectLiveChanges(changed);
            foreach (GameObject go in changed)
            {
                bool live = go.m_Live;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed || c.m_GameObject != go || go.m_Live != live) continue;
                    if (live) c.OnBecameLive(); else c.OnBecameDead();
                }
            }
        }

        void CollectLiveChanges(List<GameObject> changed)
        {
            bool live = InWorld && activeInHierarchy;
            if (live != m_Live)
            {
                m_Live = live;
                changed.Add(this);
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
                if (!child.m_Destroyed) child.m_GameObject.CollectLiveChanges(changed);
        }

        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
        }

        // ---- components ----
        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent: " + type + " is not a concrete Component"); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                return ReplaceTransform(type);
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null) return GetComponent(type);
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (m_Live) c.OnBecameLive();
            return c;
        }

        Component ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.CopyFrom(old);
            m_Components[m_Components.IndexOf(old)] = t;
            t.m_GameObject = this;
            m_Transform = t;
            old.m_Destroyed = true;
            return t;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect(typeof(T), false, 0, true).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return Collect(type, true, 1, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), true, 0, includeInactive).Cast<T>().ToArray(); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // mode 0: all, mode 1: first only (yield order is depth first, self first).
        IEnumerable<Component> Collect(Type type, bool children, int mode, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (Component c in m_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { yield return c; if (mode == 1) yield break; }
            if (!children) yield break;
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                foreach (Component c in child.m_GameObject.Collect(type, true, 0, includeInactive))
                { yield return c; if (mode == 1) yield break; }
            }
        }

        // ---- find ----
        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in s_All.ToArray()) if (go.m_Live && !go.m_Destroyed) yield return go;
        }
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string first = i < 0 ? path : path.Substring(0, i);
                foreach (GameObject go in LiveObjects())
                {
                    if (go.m_Transform.m_Parent != null || go.name != first) continue;
                    if (i < 0) return go;
                    Transform t = go.m_Transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return LiveObjects().FirstOrDefault(go => go.name == name);
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return LiveObjects().Where(go => go.m_Tag == tag).ToArray(); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal bool Deliver(string methodName, object value)
        {
            bool any = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) any |= Messages.Send(mb, methodName, value);
            return any;
        }

        internal IEnumerable<GameObject> Subtree()
        {
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (GameObject go in child.m_GameObject.Subtree()) yield return go;
        }

        // ---- destruction ----
        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            GameObject[] all = Subtree().ToArray();
            foreach (GameObject go in all)
                if (go.m_Live)
                    foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed) c.OnBecameDead();
            foreach (GameObject go in all)
            {
                go.m_Live = false;
                foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed) c.OnDestroyed();
            }
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            foreach (GameObject go in all)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                s_All.Remove(go);
            }
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
