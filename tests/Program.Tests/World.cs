// Shared test set-up: a fresh world, save folder and game singletons for each test, stepped through the stand-in's loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelraTia.CyteTec;
using TelraTia.Voiceovers.VoiceoverResources;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "ProgramTests", Guid.NewGuid().ToString("N"));

    protected World()
    {
        PlayerLoop.Reset();
        ResetGameSingletons();
        // One save folder for the run (the game keeps paths it read once in statics), emptied before each test.
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
        Directory.CreateDirectory(SaveFolder);
        Application.persistentDataPath = SaveFolder;
        PlayerPrefs.DeleteAll();
        PlayerLoop.RethrowExceptions = true;
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        ResetGameSingletons();
    }

    /// <summary>Ends the app as a kill would and clears the world; the save folder stays for the next start.</summary>
    protected static void Restart()
    {
        PlayerLoop.SendApplicationQuit();
        PlayerLoop.Reset();
        ResetGameSingletons();
    }

    /// <summary>Hosts a component on a new GameObject, as a scene would.</summary>
    protected static T Host<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        PlayerLoop.Run(count, deltaTime);
    }

    protected static void Seconds(float seconds, float deltaTime = 1f / 30f)
    {
        PlayerLoop.Run(Mathf.CeilToInt(seconds / deltaTime), deltaTime);
    }

    /// <summary>Sets a serialized field as the scene file would.</summary>
    protected static void Set(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    protected static T Get<T>(object target, string field)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    #region Scene content, data and input, as the tests share them

    /// <summary>A child GameObject at a local position, as the scene's hierarchy holds it.</summary>
    protected static GameObject Child(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A child GameObject holding a new component of the type.</summary>
    protected static T Child<T>(GameObject parent, string name, float x = 0f, float y = 0f) where T : Component
    {
        return Child(parent, name, x, y).AddComponent<T>();
    }

    /// <summary>Fills a scene when it loads, as its scene file would (once, or at every load); dropped with the world.</summary>
    protected static void OnLoad(string sceneName, bool once, Action<Scene> fill)
    {
        Action<Scene, LoadSceneMode> handler = null;
        Action unsubscribe = null;
        unsubscribe = () => { SceneManager.sceneLoaded -= handler; PlayerLoop.Resetting -= unsubscribe; };
        PlayerLoop.Resetting += unsubscribe;
        SceneManager.sceneLoaded += handler = (scene, mode) =>
        {
            if (scene.name != sceneName) return;
            if (once) unsubscribe();
            fill(scene);
        };
    }

    /// <summary>Fills the named scene at each load, as its scene file would: a root in the scene, to which build adds the
    /// components before they wake.</summary>
    protected static void OnLoad(string sceneName, Action<GameObject> build)
    {
        OnLoad(sceneName, false, scene =>
        {
            GameObject root = new GameObject(sceneName + "Root");
            root.SetActive(false);
            SceneManager.MoveGameObjectToScene(root, scene);
            build(root);
            root.SetActive(true);
        });
    }

    /// <summary>A tappable button: a UIButton with a box collider of the given half size.</summary>
    protected static UIButton Button(GameObject go, float halfSize)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(halfSize * 2, halfSize * 2);
        return go.AddComponent<UIButton>();
    }

    /// <summary>A PelviMex over an Animator holding the named clips; each clip tells PelviMex when it ends.</summary>
    protected static PelviMex Animated(GameObject go, params string[] clipNames)
    {
        Animator animator = go.AddComponent<Animator>();
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        List<AnimationClip> clips = new List<AnimationClip>();
        foreach (string clipName in clipNames)
        {
            AnimationClip clip = new AnimationClip { name = clipName };
            clip.AddEvent(new AnimationEvent { functionName = PelviMex.ON_ANIMATION_END_CALLBACK_NAME, time = clip.length });
            clips.Add(clip);
        }
        controller.animationClips = clips.ToArray();
        animator.runtimeAnimatorController = controller;
        return go.AddComponent<PelviMex>();
    }

    /// <summary>A voiceover asset at Resources/Voiceovers/&lt;key&gt;, as the game's data holds it.</summary>
    protected static Voiceover PlaceVO(string key, AudioClip clip, float delay = 0f, float disable = 0f, bool queueable = false, VoiceoverResource.ePriority priority = VoiceoverResource.ePriority.DEFAULT)
    {
        Voiceover vo = ScriptableObject.CreateInstance<Voiceover>();
        vo.name = key;
        Set(vo, "m_AudioClip", clip);
        vo.DelayDuration = delay;
        vo.DisableDuration = disable;
        vo.IsQueueable = queueable;
        vo.Priority = priority;
        Resources.Place(string.Format(VoiceoverEventHandler.PATH_SINGLE_VOICEOVER, key), vo);
        return vo;
    }

    /// <summary>A data server document, as the server would have saved it.</summary>
    protected static void ServerDocument(string key, string json)
    {
        string dir = Path.Combine(Application.persistentDataPath, "DataServer");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, key + ".json"), json);
    }

    /// <summary>AppLauncher's store and network start, with the native reachability plugin answering "online".</summary>
    protected static void StartStore()
    {
        SaveManager.Instance.Load();
        PackDefinition.Instance.Initialize();
        InAppStore.Instance.InitStore("YOUR_STORE_LICENSE_KEY");
        LandanoInternetReachability.Instance.InternetIsReachableCallback("true");
        // As AdvertisementHelper.Initialize and AppLauncher bind them, to this start (not to an earlier test's)
        AdvertisementHelper.IsPaidUser = InAppStoreController.Instance.HasUserPurchasedProducts;
        AdvertisementHelper.IsFreeLoopCompleted = () => SaveManager.Instance.IsFirstLoopComplete;
    }

    /// <summary>The services AppLauncher starts before the flow, its circle transition, then the flow at SPLASH, as at each start of the app.</summary>
    protected static void Launch()
    {
        // AchievementManager's finalizer clears its static instance: let the ones dropped by earlier tests go first.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        MainMenuContext.m_ContextDone = false;
        SaveManager.Instance.Load();
        AchievementManager.m_UseEncryptionSaving = false;
        AchievementManager.Instance.Initialize();
        PackDefinition.Instance.Initialize();
        InAppStore.Instance.InitStore("YOUR_STORE_LICENSE_KEY");
        ConfigurationManager.Instance.Initialize();
        GameObject circle = new GameObject("CircleTransitionManager");
        circle.SetActive(false);
        CircleTransitionManager transition = circle.AddComponent<CircleTransitionManager>();
        GameObject overlay = Child(circle, "Overlay");
        overlay.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(100f, 100f, 0f)) };
        overlay.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("TelraTia/Unlit Transparent"));
        Set(transition, "m_Overlay", overlay);
        circle.SetActive(true);
        FlowManager.Instance.Launch("XML/Flow", "SPLASH", false);
        Frames(5);
    }

    /// <summary>The flow started at the view.</summary>
    protected static void LaunchAt(string firstView)
    {
        FlowManager.Instance.Launch("XML/Flow", firstView, false);
        Frames(10);
    }

    /// <summary>A tap (finger down, then up) on a world position, seen by the camera (the game's main camera unless told).</summary>
    protected static void Tap(Vector3 world, Camera camera = null)
    {
        Vector3 screen = (camera ?? CameraManager.Instance.MainCamera).WorldToScreenPoint(world);
        Input.SetMouse(screen, true);
        Frames(1);
        Input.SetMouse(screen, false);
        Frames(1);
    }

    /// <summary>A tap on a world position seen by the GUI camera (popups and the UI layer).</summary>
    protected static void TapUI(Vector3 world)
    {
        Tap(world, CameraManager.Instance.GUICamera);
    }

    /// <summary>A finger tap on the object, through the main camera (one is made if none) and TouchManager.</summary>
    protected static void Tap(Component target)
    {
        if (Camera.main == null)
        {
            Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.orthographic = true;
            cam.transform.position = new Vector3(0, 0, -10);
        }
        if (target.GetComponent<Collider2D>() == null) target.gameObject.AddComponent<BoxCollider2D>();
        Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
        Input.SetTouches(new Touch(0, screen, TouchPhase.Began));
        Frames(1);
        Input.SetTouches(new Touch(0, screen, TouchPhase.Ended));
        Frames(1);
        Input.SetTouches();
        Frames(2);
    }

    /// <summary>A finger drag through TouchManager, from one world point to another, seen by the main camera.</summary>
    protected static void Drag(Vector3 from, Vector3 to)
    {
        Camera camera = CameraManager.Instance.MainCamera;
        Input.SetMouse(camera.WorldToScreenPoint(from), true);
        Frames(1);
        for (int i = 1; i <= 5; i++)
        {
            Input.SetMouse(camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / 5f)), true);
            Frames(1);
        }
        Input.SetMouse(camera.WorldToScreenPoint(to), false);
        Frames(1);
    }

    #endregion

    // Plain C# singletons of the game (not scene objects) would live across tests: drop them.
    static void ResetGameSingletons()
    {
        foreach (Type t in typeof(TypeSafeEnum).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition || typeof(Component).IsAssignableFrom(t)) continue;
            foreach (string name in new[] { "m_Instance", "s_Instance", "instance", "_instance", "m_instance" })
            {
                FieldInfo f = t.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null || f.FieldType != t || f.IsInitOnly) continue;
                // Some of them null their static in a finalizer: keep the dropped one's from racing the next test's.
                object old = f.GetValue(null);
                if (old != null) GC.SuppressFinalize(old);
                f.SetValue(null, null);
            }
        }
    }
}
