// Stand-in for Unity's player loop, MonoBehaviour, coroutines, Invoke and Time.
// The host (the start program, the tests) drives it with PlayerLoop.RunFrame(s), an addition to Unity's surface.
// Each frame advances Time by a fixed step, then runs Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate,
// end-of-frame coroutines, and the destroys queued during the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    /// <summary>
    /// isDone starts true, so a coroutine that yields a new AsyncOperation does not wait for it; in
    /// Unity isDone stays false until the operation finishes.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone = true; }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float waitUntil;
        internal bool stopped, done, endOfFrame;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)PlayerLoop.clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class PlayerLoop
    {
        /// <summary>The fixed step by which each frame advances Time.</summary>
        public const float FrameStep = 0.02f;
        internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        class Timed { public float at; public float repeat; public MonoBehaviour owner; public string method; public Action action; }
        static readonly List<Timed> timed = new List<Timed>();
        static readonly List<Action> frameHooks = new List<Action>();

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            float dt = FrameStep * Time.timeScale;
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            CallStarts();
            // FixedUpdate runs exactly once per frame here, before Update; Unity runs it zero or
            // more times per frame, as fixed timesteps fall due.
            Each("FixedUpdate");
            Each("Update");
            foreach (Action hook in frameHooks.ToArray()) hook();
            RunTimed();
            StepCoroutines(false);
            Each("LateUpdate");
            StepCoroutines(true);
            FlushDestroys();
        }
        /// <summary>Runs n frames.</summary>
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        /// <summary>Runs frames until the condition holds or maxFrames have run; true if it holds. Each frame also lets
        /// a millisecond of real time pass, so that answers from the network (downloads, server calls) can arrive.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }
        /// <summary>Registers a callback run every frame after Update (the stand-in's own libraries use it).</summary>
        public static void AddFrameHook(Action hook) { frameHooks.Add(hook); }
        public static void RemoveFrameHook(Action hook) { frameHooks.Remove(hook); }


        internal static void Added(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(mb);
        }
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Messages.Call(mb, "Awake"); }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }
        internal static void Removed(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (mb.awoken && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable");
            if (mb.awoken) Messages.Call(mb, "OnDestroy");
            behaviours.Remove(mb);
            StopCoroutines(mb, x => true);
            CancelInvoke(mb, null);
        }
        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!active) { if (mb.awoken && mb.enabled) { Messages.Call(mb, "OnDisable"); StopCoroutines(mb, x => true); } }
                else if (mb.gameObject.activeInHierarchy) Wake(mb);
            }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Messages.Call(mb, "OnEnable"); else Messages.Call(mb, "OnDisable");
        }
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in q) o.DestroyNow();
            }
        }
        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy; }
        static void CallStarts()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && Live(mb)) { mb.started = true; Messages.Call(mb, "Start"); }
        }
        static void Each(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Live(mb) && Messages.Find(mb.GetType(), message) != null) Messages.Call(mb, message);
        }

        internal static void Schedule(float delay, Action action) { timed.Add(new Timed { at = Time.time + delay, repeat = -1f, action = action }); }
        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat) { timed.Add(new Timed { at = Time.time + delay, repeat = repeat, owner = mb, method = method }); }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { timed.RemoveAll(t => t.owner == (object)mb && (method == null || t.method == method)); }
        static void RunTimed()
        {
            foreach (Timed t in timed.ToArray())
            {
                if (t.at > Time.time + 1E-4f) continue;
                if (t.owner != null && t.owner.destroyed) { timed.Remove(t); continue; }
                if (t.repeat > 0f) t.at += t.repeat; else timed.Remove(t);
                if (t.action != null) t.action(); else if (t.owner.gameObject.activeInHierarchy) Messages.Call(t.owner, t.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, root = routine };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner && which(c)) c.stopped = true;
        }
        static bool Ready(Coroutine c)
        {
            object w = c.waitingFor;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time + 1E-4f >= c.waitUntil;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).done || ((Coroutine)w).stopped;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return true;
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.owner.destroyed) { c.stopped = true; coroutines.Remove(c); continue; }
                if (c.endOfFrame != endOfFrame || !Ready(c)) continue;
                Advance(c);
                if (c.done || c.stopped) coroutines.Remove(c);
            }
        }
        static void Advance(Coroutine c)
        {
            while (true)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                IEnumerator e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.done = true; return; }
                if (c.stopped) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                c.waitingFor = y; c.endOfFrame = false;
                if (y is IEnumerator && !(y is CustomYieldInstruction)) { c.stack.Push((IEnumerator)y); continue; }
                if (y is CustomYieldInstruction) { if (((CustomYieldInstruction)y).keepWaiting) { c.stack.Push(new Waiter((CustomYieldInstruction)y)); c.waitingFor = null; return; } continue; }
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                if (y is WaitForEndOfFrame) c.endOfFrame = true;
                return;
            }
        }
        class Waiter : IEnumerator
        {
            readonly CustomYieldInstruction y;
            public Waiter(CustomYieldInstruction y) { this.y = y; }
            public object Current { get { return null; } }
            public bool MoveNext() { return y.keepWaiting; }
            public void Reset() { }
        }

        /// <summary>Destroys every object, as leaving the scene does; for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            behaviours.Clear(); coroutines.Clear(); timed.Clear(); destroyQueue.Clear(); frameHooks.Clear();
        }
    }
}
