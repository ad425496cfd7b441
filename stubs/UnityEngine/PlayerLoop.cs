// Stand-in for the Unity engine (UnityEngine): the headless player loop (Engine), Time, coroutines and Invoke; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Drives the headless player: each frame runs pending Starts, FixedUpdate steps, Update, coroutines,
    /// Invoke/InvokeRepeating, built-in components (animation, audio, particles, navigation), LateUpdate, OnGUI,
    /// destroys, WaitForEndOfFrame coroutines and a pending level load. Time advances FrameStep per frame.
    /// </summary>
    public static class Engine
    {
        /// <summary>Unscaled seconds one frame lasts (default 1/30 s).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>When true, exceptions thrown by scripts propagate out of Frame() instead of being logged.</summary>
        public static bool ThrowExceptions;
        public static event Action FrameStarted;
        public static event Action FrameEnded;

        internal static bool s_InFrame, s_InFixed, s_InEndOfFrame;
        internal static int s_FixedSeq;
        public static bool InFrame { get { return s_InFrame; } }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Seconds(float s)
        {
            int n = Math.Max(1, (int)Math.Ceiling(s / FrameStep - 1e-4));
            Frames(n);
        }
        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        }

        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Frame called from inside a frame");
            s_InFrame = true;
            try
            {
                Time.Advance(FrameStep);
                if (FrameStarted != null) FrameStarted();
                World.QueueDueTimedDestroys();
                Scheduler.RunStarts();
                int steps = 0;
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f && steps++ < 10)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    s_InFixed = true;
                    try
                    {
                        Physics.Step(Time.fixedDeltaTime);
                        CallScripts("FixedUpdate");
                        s_FixedSeq++;
                        Scheduler.RunCoroutines(Scheduler.Wait.Fixed);
                    }
                    finally { s_InFixed = false; }
                }
                if (steps >= 10) Time.s_FixedTime = Time.s_Time;
                CallScripts("Update");
                Scheduler.RunCoroutines(Scheduler.Wait.NextFrame);
                Scheduler.RunInvokes();
                foreach (Component c in World.Components.Where(x => !(x is MonoBehaviour)).ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (c.m_Destroyed || (b != null && !b.m_OnEnableCalled) || !c.gameObject.activeInHierarchy) continue;
                    Lifecycle.Safe(c.EngineUpdate);
                }
                CallScripts("LateUpdate");
                CallScripts("OnGUI");
                World.ProcessDestroyQueue();
                s_InEndOfFrame = true;
                try { Scheduler.RunCoroutines(Scheduler.Wait.EndOfFrame); } finally { s_InEndOfFrame = false; }
                World.ProcessDestroyQueue();
                SceneLoader.ProcessPending();
                World.Compact();
                Scheduler.Compact();
                PlayerPrefs.FlushIfDirty();
                if (FrameEnded != null) FrameEnded();
            }
            finally { s_InFrame = false; s_InFixed = false; }
        }

        static void CallScripts(string message)
        {
            foreach (Component c in World.Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || !mb.m_OnEnableCalled || !mb.m_Started || !mb.m_Enabled) continue;
                MethodInfo m = Messages.Find(mb.GetType(), message, null);
                if (m != null && m.GetParameters().Length == 0) Messages.Invoke(mb, m, null);
            }
        }

        /// <summary>Sends a message with the given argument to every script in the scene (e.g. OnApplicationPause).</summary>
        public static void Broadcast(string message, object arg = null)
        {
            foreach (GameObject g in World.Objects) Messages.Send(g, message, arg);
        }

        internal static void HandleException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (ThrowExceptions) ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e);
        }

        /// <summary>Destroys every object (kept ones too), forgets coroutines, invokes and cached assets, resets Time, Input and the loaded level.</summary>
        public static void Reset()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Reset called from inside a frame");
            bool t = ThrowExceptions;
            ThrowExceptions = false;
            try { World.DestroyAll(false); } finally { ThrowExceptions = t; }
            World.ClearQueues();
            Scheduler.Clear();
            Time.Reset();
            Input.ResetAll();
            Physics.Reset();
            SceneLoader.Reset();
            Resources.ClearCache();
            Debug.errorCount = 0;
        }
    }

    public static class Time
    {
        internal static float s_Time, s_Delta, s_Unscaled, s_UnscaledDelta, s_FixedTime, s_Real, s_LevelLoad;
        internal static int s_Frame;
        static float s_TimeScale = 1f;

        public static float time { get { return Engine.s_InFixed ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return Engine.s_InFixed ? fixedDeltaTime : s_Delta; } }
        /// <summary>
        /// Unlike Unity, which averages recent frame times, this stub's smoothDeltaTime is the
        /// current frame's deltaTime with no smoothing.
        /// </summary>
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
        public static int frameCount { get { return s_Frame; } }
        public static int renderedFrameCount { get { return s_Frame; } }
        /// <summary>
        /// Unlike Unity, where realtimeSinceStartup follows the wall clock, this stub advances it
        /// by exactly FrameStep per frame in Advance. WaitForSecondsRealtime therefore waits for
        /// simulated frames, not real seconds.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Real; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoad; } }
        /// <summary>
        /// This stub only stores captureFramerate. Advance never reads it, so each frame still
        /// advances by Engine.FrameStep. In Unity, a nonzero value makes each frame advance by
        /// 1/captureFramerate.
        /// </summary>
        public static int captureFramerate { get; set; }

        internal static void Advance(float step)
        {
            s_Frame++;
            s_UnscaledDelta = step;
            s_Unscaled += step;
            s_Real += step;
            s_Delta = Math.Min(step, maximumDeltaTime) * s_TimeScale;
            s_Time += s_Delta;
        }
        internal static void Reset()
        {
            s_Time = s_Delta = s_Unscaled = s_UnscaledDelta = s_FixedTime = s_Real = s_LevelLoad = 0f;
            s_Frame = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    // ---- yield instructions ----
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_P;
        public WaitUntil(Func<bool> predicate) { m_P = predicate; }
        public override bool keepWaiting { get { return !m_P(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_P;
        public WaitWhile(Func<bool> predicate) { m_P = predicate; }
        public override bool keepWaiting { get { return m_P(); } }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End; } }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_Done = true; m_Progress = 1f; if (completed != null) completed(this); }
    }

    /// <summary>A running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Scheduler.Wait m_Wait;
        internal float m_Until;
        internal int m_Frame;
        internal Func<bool> m_Ready;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;
        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        internal enum Wait { None, NextFrame, Seconds, Fixed, EndOfFrame, Routine, Custom }
        sealed class InvokeEntry { public MonoBehaviour owner; public string name; public float time; public float repeat; public bool dead; }

        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Clear() { s_PendingStart.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); }
        internal static void Compact() { s_Coroutines.RemoveAll(c => c.m_Done); s_Invokes.RemoveAll(i => i.dead); }

        // ---- Start ----
        internal static void QueueStart(MonoBehaviour mb) { s_PendingStart.Add(mb); }
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 10 && s_PendingStart.Count > 0; pass++)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_OnEnableCalled) continue;
                    mb.m_Started = true;
                    IEnumerator r = Messages.Call(mb, "Start") as IEnumerator;
                    if (r != null && !mb.m_Destroyed) Start(mb, r, "Start");
                }
            }
        }

        // ---- coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed) { Debug.LogError("Coroutine couldn't be started because the behaviour is destroyed"); return null; }
            if (owner.m_GameObject != null && !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_MethodName = name, m_Root = routine };
            co.m_Stack.Push(routine);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            for (int guard = 0; !co.m_Done; guard++)
            {
                if (guard > 1000000) { Debug.LogError("Coroutine " + co.m_MethodName + " never yields; stopped."); Finish(co); return; }
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Finish(co); Engine.HandleException(e); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                if (Classify(co, top.Current)) return;
            }
        }

        /// <summary>Sets what the coroutine waits for; false when it should go on at once.</summary>
        static bool Classify(Coroutine co, object y)
        {
            int f = Time.frameCount;
            co.m_Frame = f + 1;
            co.m_Ready = null;
            if (y == null) { co.m_Wait = Wait.NextFrame; return true; }
            if (y is WaitForSeconds) { co.m_Wait = Wait.Seconds; co.m_Until = Time.time + ((WaitForSeconds)y).m_Seconds; return true; }
            if (y is WaitForFixedUpdate) { co.m_Wait = Wait.Fixed; co.m_Frame = Engine.s_FixedSeq; return true; }
            if (y is WaitForEndOfFrame) { co.m_Wait = Wait.EndOfFrame; co.m_Frame = Engine.s_InEndOfFrame ? f + 1 : f; return true; }
            Coroutine other = y as Coroutine;
            if (other != null)
            {
                if (other.m_Done) return false;
                co.m_Wait = Wait.Routine;
                other.m_Waiters.Add(co);
                return true;
            }
            CustomYieldInstruction cy = y as CustomYieldInstruction;
            if (cy != null) { co.m_Wait = Wait.Custom; co.m_Ready = () => !cy.keepWaiting; return true; }
            IEnumerator nested = y as IEnumerator;
            if (nested != null) { co.m_Stack.Push(nested); return false; }
            AsyncOperation op = y as AsyncOperation;
            if (op != null) { co.m_Wait = Wait.Custom; co.m_Ready = () => op.isDone; return true; }
            PropertyInfo isDone = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
            if (isDone != null && isDone.PropertyType == typeof(bool))
            {
                co.m_Wait = Wait.Custom;
                co.m_Ready = () => (bool)isDone.GetValue(y, null);
                return true;
            }
            co.m_Wait = Wait.NextFrame;
            return true;
        }

        internal static void RunCoroutines(Wait phase)
        {
            int f = Time.frameCount;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                bool go = false;
                switch (co.m_Wait)
                {
                    case Wait.NextFrame: go = phase == Wait.NextFrame && f >= co.m_Frame; break;
                    case Wait.Seconds: go = phase == Wait.NextFrame && f >= co.m_Frame && Time.time >= co.m_Until; break;
                    case Wait.Custom:
                        if (phase == Wait.NextFrame && f >= co.m_Frame)
                        {
                            try { go = co.m_Ready(); } catch (Exception e) { Finish(co); Engine.HandleException(e); }
                        }
                        break;
                    case Wait.Fixed: go = phase == Wait.Fixed && Engine.s_FixedSeq > co.m_Frame; break;
                    case Wait.EndOfFrame: go = phase == Wait.EndOfFrame && f >= co.m_Frame; break;
                }
                if (go && !co.m_Done) Step(co);
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            foreach (Coroutine w in co.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Wait.Routine) Step(w);
            co.m_Waiters.Clear();
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in owner.m_Coroutines.ToArray()) if (which(co)) Finish(co);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry e in s_Invokes) if (e.owner == (object)owner && (name == null || e.name == name)) e.dead = true;
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Any(e => !e.dead && e.owner == (object)owner && (name == null || e.name == name));
        }
        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.OrderBy(x => x.time).ToArray())
            {
                for (int n = 0; n < 100 && !e.dead && e.time <= Time.time; n++)
                {
                    if (e.owner.m_Destroyed) { e.dead = true; break; }
                    MethodInfo m = Messages.Find(e.owner.GetType(), e.name, null);
                    if (m == null || m.GetParameters().Length != 0) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called."); e.dead = true; break; }
                    if (e.repeat < 0f) e.dead = true;
                    else if (e.repeat == 0f) e.time = Time.time + 1e-6f;
                    else e.time += e.repeat;
                    Messages.Invoke(e.owner, m, null);
                    if (e.repeat == 0f) break;
                }
            }
        }
    }
}
