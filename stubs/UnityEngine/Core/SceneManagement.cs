// Stand-in for UnityEngine.SceneManagement: named scenes that load empty (filled by sceneLoaded handlers), Single/Additive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    internal sealed class SceneData
    {
        static int s_NextHandle = 1;
        public readonly int Handle = s_NextHandle++;
        public string Name;
        public int BuildIndex;
        public bool IsLoaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.Name; } set { if (m_Data != null) m_Data.Name = value; } }
        public int buildIndex { get { return m_Data?.BuildIndex ?? -1; } }
        public int handle { get { return m_Data?.Handle ?? 0; } }
        public bool IsValid() { return m_Data != null; }

        IEnumerable<GameObject> Roots()
        {
            SceneData d = m_Data;
            return GameObject.s_All.Where(g => d != null && !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_Scene == d);
        }
        public GameObject[] GetRootGameObjects() { return Roots().ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public bool Equals(Scene other) { return m_Data == other.m_Data; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    public static class SceneManager
    {
        public const string DefaultSceneName = "Main";
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<string> s_BuildScenes = new List<string> { DefaultSceneName };
        static readonly List<Action> s_Pending = new List<Action>();
        internal static SceneData ActiveSceneData;
        internal static SceneData DontDestroyScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        // Stand-in only: back to one loaded, active scene named DefaultSceneName (build index 0). Event handlers are kept.
        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", BuildIndex = -1, IsLoaded = true };
            ActiveSceneData = new SceneData { Name = s_BuildScenes.Count > 0 ? s_BuildScenes[0] : DefaultSceneName, BuildIndex = 0, IsLoaded = true };
            s_Loaded.Add(ActiveSceneData);
        }
        static int BuildIndexOf(string name)
        {
            int i = s_BuildScenes.IndexOf(name);
            if (i < 0) { s_BuildScenes.Add(name); i = s_BuildScenes.Count - 1; }
            return i;
        }
        public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.IsLoaded || !s_Loaded.Contains(scene.m_Data)) return false;
            Scene old = GetActiveScene();
            ActiveSceneData = scene.m_Data;
            if (old != scene) Raise(() => activeSceneChanged?.Invoke(old, scene));
            return true;
        }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.Name == name)); }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go != null && scene.m_Data != null && go.transform.parent == null) go.MoveToScene(scene.m_Data);
        }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, new AsyncOperation()); }

        static void Queue(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            if (sceneName == null) return;
            op.m_Progress = 0.9f;
            s_Pending.Add(() =>
            {
                if (!op.allowSceneActivation) return;
                s_Pending.RemoveAt(0);
                DoLoad(sceneName, mode);
                op.Complete();
            });
        }

        internal static void ProcessPending()
        {
            while (s_Pending.Count > 0)
            {
                int before = s_Pending.Count;
                s_Pending[0]();
                if (s_Pending.Count == before) break;
            }
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            SceneData d = new SceneData { Name = sceneName, BuildIndex = BuildIndexOf(sceneName) };
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Loaded.ToArray()) Unload(old, false);
                s_Loaded.Clear();
            }
            s_Loaded.Add(d);
            Scene oldActive = GetActiveScene();
            if (mode == LoadSceneMode.Single) ActiveSceneData = d;
            d.IsLoaded = true;
            Time.LevelLoaded();
            Scene scene = new Scene(d);
            if (mode == LoadSceneMode.Single) Raise(() => activeSceneChanged?.Invoke(oldActive, scene));
            Raise(() => sceneLoaded?.Invoke(scene, mode));
        }

        static void Unload(SceneData d, bool pickActive)
        {
            foreach (GameObject go in new Scene(d).GetRootGameObjects()) go.DestroyNow();
            d.IsLoaded = false;
            s_Loaded.Remove(d);
            if (pickActive && ActiveSceneData == d && s_Loaded.Count > 0) SetActiveScene(new Scene(s_Loaded[0]));
            Raise(() => sceneUnloaded?.Invoke(new Scene(d)));
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene, UnloadSceneOptions.None); }
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data)) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (s_Loaded.Count == 1) { Debug.LogError("Unloading the last loaded scene " + scene.name + " is not supported"); return null; }
            AsyncOperation op = new AsyncOperation();
            SceneData d = scene.m_Data;
            s_Pending.Add(() =>
            {
                s_Pending.RemoveAt(0);
                if (s_Loaded.Contains(d)) Unload(d, true);
                op.Complete();
            });
            return op;
        }

        static void Raise(Action a)
        {
            try { a(); } catch (Exception e) { PlayerLoop.Report(e); }
        }
    }
}
