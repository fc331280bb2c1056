// Stand-in for Unity's coroutine scheduler and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Coroutine, Async }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        internal double m_ResumeTime;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitAsync;
        internal int m_LastFrame = -1;
        internal bool m_Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_IsDone ? 1f : m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        Action<AsyncOperation> m_Completed;
        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            try { m_Completed?.Invoke(this); } catch (Exception e) { PlayerLoop.Report(e); }
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.m_Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner.m_GameObject != null ? owner.m_GameObject.name : "?") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
        }
        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == (object)owner) Finish(routine);
        }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray()) if (c.m_Owner == (object)owner) Finish(c);
        }

        // Runs the coroutine until its next yield.
        internal static void Advance(Coroutine c)
        {
            c.m_LastFrame = Time.frameCount;
            while (!c.m_Done && c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { PlayerLoop.Report(e); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null: c.m_Wait = Coroutine.Wait.Frame; return;
                    case WaitForSeconds w: c.m_Wait = Coroutine.Wait.Seconds; c.m_ResumeTime = Time.timeAsDouble + w.m_Seconds; return;
                    case WaitForEndOfFrame _: c.m_Wait = Coroutine.Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: c.m_Wait = Coroutine.Wait.Fixed; return;
                    case Coroutine inner:
                        if (inner.m_Done) continue;
                        c.m_Wait = Coroutine.Wait.Coroutine; c.m_WaitCoroutine = inner; return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_Wait = Coroutine.Wait.Async; c.m_WaitAsync = op; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    default: c.m_Wait = Coroutine.Wait.Frame; return;
                }
            }
            Finish(c);
            // A coroutine waiting on this one goes on in the same frame.
            foreach (Coroutine waiter in s_Running.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == Coroutine.Wait.Coroutine && waiter.m_WaitCoroutine == c && OwnerAlive(waiter)) Advance(waiter);
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.m_Owner;
            return !o.m_Destroyed && o.m_GameObject != null && o.m_GameObject.m_Live;
        }

        // Resumes the coroutines waiting for the given phase.
        internal static void Resume(Coroutine.Wait phase)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                bool ready;
                if (phase == Coroutine.Wait.EndOfFrame || phase == Coroutine.Wait.Fixed) ready = c.m_Wait == phase;
                else if (c.m_LastFrame == Time.frameCount) ready = false;
                else switch (c.m_Wait)
                {
                    case Coroutine.Wait.Frame: ready = true; break;
                    case Coroutine.Wait.Seconds: ready = Time.timeAsDouble >= c.m_ResumeTime - 1e-6; break;
                    case Coroutine.Wait.Coroutine: ready = c.m_WaitCoroutine.m_Done; break;
                    case Coroutine.Wait.Async: ready = c.m_WaitAsync.isDone; break;
                    default: ready = false; break;
                }
                if (ready) Advance(c);
            }
        }
    }
}
