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
        public string path { get { return m_Data == null ? "" : "Assets/Scenes/" + m_Data.Name + ".unity"; } }
        public int buildIndex { get { return m_Data?.BuildIndex ?? -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.IsLoaded; } }
        public bool isDirty { get { return false; } }
        public int handle { get { return m_Data?.Handle ?? 0; } }
        public int rootCount { get { return Roots().Count(); } }
        public bool IsValid() { return m_Data != null; }

        IEnumerable<GameObject> Roots()
        {
            SceneData d = m_Data;
            return GameObject.s_All.Where(g => d != null && !g.m_Destroyed && g.m_Transform.m_Parent == null && g.m_Scene == d);
        }
        public GameObject[] GetRootGameObjects() { return Roots().ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(Roots()); }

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

        // Stand-in only: the scene names of the build settings, in build-index order (index 0 is the first scene).
        public static void SetBuildScenes(params string[] names)
        {
            s_BuildScenes.Clear();
            s_BuildScenes.AddRange(names);
        }
        public static int sceneCountInBuildSettings { get { return s_BuildScenes.Count; } }
        static int BuildIndexOf(string name)
        {
            int i = s_BuildScenes.IndexOf(name);
            if (i < 0) { s_BuildScenes.Add(name); i = s_BuildScenes.Count - 1; }
            return i;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int loadedSceneCount { get { return s_Loaded.Count(s => s.IsLoaded); } }
        public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.IsLoaded || !s_Loaded.Contains(scene.m_Data)) return false;
            Scene old = GetActiveScene();
            ActiveSceneData = scene.m_Data;
            if (old != scene) Raise(() => activeSceneChanged?.Invoke(old, scene));
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.Name == name)); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(s_Loaded.FirstOrDefault(s => s.BuildIndex == buildIndex)); }
        public static Scene CreateScene(string sceneName)
        {
            SceneData d = new SceneData { Name = sceneName, BuildIndex = -1, IsLoaded = true };
            s_Loaded.Add(d);
            return new Scene(d);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go != null && scene.m_Data != null && go.transform.parent == null) go.MoveToScene(scene.m_Data);
        }

        // Loads happen at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, new AsyncOperation()); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Queue(sceneName, mode, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        static string NameOf(int index)
        {
            if (index < 0 || index >= s_BuildScenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded: not in the build settings"); return null; }
            return s_BuildScenes[index];
        }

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

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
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
