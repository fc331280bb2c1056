// Stand-in for the Unity player's frame loop (stand-in only API): step frames, run the lifecycle, reset the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static float s_FixedAccumulator;
        static bool s_InStep;

        // Exceptions thrown by script callbacks: logged, kept here, and rethrown when RethrowExceptions is set.
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool RethrowExceptions { get; set; }
        // Set by Application.Quit; the host decides to stop.
        public static bool QuitRequested { get; internal set; }
        // Raised by Reset before the world is cleared, so other stand-ins can drop their statics.
        public static event Action Resetting;

        public static void Run(int frames, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            if (s_InStep) throw new InvalidOperationException("PlayerLoop.Step called from inside a frame");
            s_InStep = true;
            try
            {
                Time.Advance(deltaTime);
                Input.NextFrame();
                SceneManager.ProcessPending();

                s_FixedAccumulator += Time.deltaTime;
                int fixedSteps = 0;
                while (s_FixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 10)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    fixedSteps++;
                    Time.AdvanceFixed();
                    Time.inFixedTimeStep = true;
                    CallAll("FixedUpdate", true);
                    Time.inFixedTimeStep = false;
                    Coroutines.Resume(Coroutine.Wait.Fixed);
                }
                if (fixedSteps == 10) s_FixedAccumulator = 0f;

                foreach (MonoBehaviour mb in MonoBehaviour.s_Awake.ToArray())
                    if (IsRunning(mb) && !mb.m_Started) mb.RunStart();
                CallAll("Update", true);
                Coroutines.Resume(Coroutine.Wait.Frame);
                foreach (GameObject go in GameObject.s_All.ToArray())
                {
                    if (!go.m_Live || go.m_Destroyed) continue;
                    foreach (Component c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && !(c is Behaviour b && !b.enabled) && go.m_Live)
                        {
                            try { c.EngineUpdate(Time.deltaTime); } catch (Exception e) { Report(e); }
                        }
                }
                CallAll("LateUpdate", true);
                Coroutines.Resume(Coroutine.Wait.EndOfFrame);
                ProcessDestroys();
            }
            finally { s_InStep = false; }
        }

        static bool IsRunning(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_EnableSent && mb.m_GameObject != null && mb.m_GameObject.m_Live; }

        static void CallAll(string message, bool startedOnly)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_Awake.ToArray())
                if (IsRunning(mb) && (!startedOnly || mb.m_Started) && Messages.Has(mb, message)) Messages.Call(mb, message);
        }
        public static void SendApplicationQuit()
        {
            SendToAll("OnApplicationQuit", null);
            Application.RaiseQuitting();
            PlayerPrefs.Save();
        }
        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in MonoBehaviour.s_Awake.ToArray())
                if (IsRunning(mb)) Messages.Send(mb, message, arg);
        }

        // Destroys every object and scene and puts the stand-in's statics back to their start state.
        public static void Reset()
        {
            try { Resetting?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            bool rethrow = RethrowExceptions;
            RethrowExceptions = false;
            // OnDestroy handlers may create objects (e.g. a lazy singleton's Instance): destroy those too.
            for (int pass = 0; pass < 5 && GameObject.s_All.Any(go => !go.m_Destroyed); pass++)
                foreach (GameObject go in GameObject.s_All.ToArray())
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                    {
                        try { go.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
                    }
            foreach (ScriptableObject so in ScriptableObject.s_Live.ToArray())
            {
                try { so.DestroyNow(); } catch (Exception e) { Debug.LogException(e); }
            }
            RethrowExceptions = rethrow;
            GameObject.s_All.Clear();
            MonoBehaviour.s_Awake.Clear();
            ScriptableObject.s_Live.Clear();
            Coroutines.s_Running.Clear();
            s_DestroyQueue.Clear();
            s_FixedAccumulator = 0f;
            Exceptions.Clear();
            QuitRequested = false;
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
        }

        // ---- internals used by Object / MonoBehaviour ----
        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
            if (RethrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            obj.m_DestroyQueued = true;
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }
        static void ProcessDestroys()
        {
            foreach (var entry in s_DestroyQueue.ToArray())
            {
                if (entry.Value > Time.timeAsDouble + 1e-6) continue;
                s_DestroyQueue.Remove(entry);
                if (!entry.Key.m_Destroyed) entry.Key.DestroyNow();
            }
        }
    }
}
