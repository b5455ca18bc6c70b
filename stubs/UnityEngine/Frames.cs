// Stand-in for Unity's player loop: the host steps frames with a simulated deltaTime. A frame runs
// scene operations, Start, Update, Invoke, coroutines, UniTask's loop work, the main-thread
// SynchronizationContext's continuations, tweens, LateUpdate, camera rendering, OnGUI, end-of-frame
// coroutines and pending destroys. Also Time, Coroutine, the yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Host calls that drive the stand-in engine.</summary>
    public static class Frames
    {
        public const float DefaultDeltaTime = 1f / 60f;
        private static readonly MainThreadContext Context = new MainThreadContext();
        private static readonly List<Component> Live = new List<Component>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        private static readonly List<Func<bool>> LoopItems = new List<Func<bool>>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly List<(Object target, float time)> TimedDestroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static int _wakeSuspended;

        internal static event Action OnEarlyUpdate;
        internal static event Action OnLateTick;
        internal static event Action OnRender;
        internal static event Action OnFrameEnd;
        internal static event Action OnReset;

        static Frames() => Reset();

        /// <summary>Runs one frame of deltaTime simulated seconds.</summary>
        public static void Step(float deltaTime = DefaultDeltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            Time.Advance(deltaTime);
            OnEarlyUpdate?.Invoke();
            SceneManager.Tick();
            foreach (var c in Running()) if (!c.started && IsRunning(c)) { c.started = true; Invoke(c, "Start"); }
            foreach (var c in Running()) if (c.started && IsRunning(c)) Invoke(c, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var item in LoopItems.ToList())
            {
                if (!Guard(item)) LoopItems.Remove(item);
            }
            Context.Drain();
            OnLateTick?.Invoke();
            foreach (var c in Running()) if (c.started && IsRunning(c)) Invoke(c, "LateUpdate");
            OnRender?.Invoke();
            // Called once per frame here; Unity calls OnGUI at least twice per frame, for layout
            // and repaint, plus once for each input event.
            foreach (var c in Running()) if (IsRunning(c)) Invoke(c, "OnGUI");
            RunCoroutines(true);
            // Pending destroys take effect after rendering and OnGUI here; Unity carries them out
            // after the Update loop but before rendering.
            ProcessDestroys();
            OnFrameEnd?.Invoke();
        }

        /// <summary>Steps the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// <summary>Steps frames until the condition holds; false when maxFrames pass first. Each frame
        /// also lets a millisecond of real time pass, for work that waits on the wall clock.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step(deltaTime);
                Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Forgets every object, scene, coroutine and pending work, and starts a fresh active scene.</summary>
        public static void Reset()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            foreach (var go in GameObject.All)
            {
                go.destroyed = true;
                foreach (var c in go.Components) c.destroyed = true;
            }
            GameObject.All.Clear();
            Live.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            LoopItems.Clear();
            PendingDestroys.Clear();
            TimedDestroys.Clear();
            Context.Clear();
            _wakeSuspended = 0;
            Time.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            SceneManager.Reset();
            OnReset?.Invoke();
        }

        internal static void AddLoopItem(Func<bool> item) => LoopItems.Add(item);

        private static bool Guard(Func<bool> item)
        {
            try { return item(); }
            catch (Exception e) { Debug.LogException(e); return false; }
        }

        private static List<Component> Running()
        {
            Live.RemoveAll(c => c.destroyed);
            return Live.ToList();
        }

        private static bool IsRunning(Component c) => !c.destroyed && c.enabledNotified;

        internal static IDisposable SuspendWake()
        {
            _wakeSuspended++;
            return new Resume();
        }

        private sealed class Resume : IDisposable
        {
            public void Dispose() => _wakeSuspended--;
        }

        /// <summary>Brings the life cycle of a hierarchy up to date: Awake and OnEnable for what is now
        /// active, OnDisable for what no longer is.</summary>
        internal static void Wake(GameObject root)
        {
            if (_wakeSuspended > 0 || root.destroyed) return;
            foreach (var go in root.SelfAndDescendants().ToList())
            {
                foreach (var c in go.Components.ToList()) Sync(c);
            }
        }

        private static void Sync(Component c)
        {
            if (c.destroyed) return;
            var go = c.gameObject;
            bool active = go.IsLive && go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Live.Add(c);
                Invoke(c, "Awake");
                if (c.destroyed) return;
                active = go.IsLive && go.activeInHierarchy;
            }
            bool wanted = active && (!(c is Behaviour b) || b.enabled);
            if (wanted && !c.enabledNotified)
            {
                c.enabledNotified = true;
                Invoke(c, "OnEnable");
            }
            else if (!wanted) Disable(c);
        }

        internal static void Disable(Component c)
        {
            if (c.enabledNotified)
            {
                c.enabledNotified = false;
                Invoke(c, "OnDisable");
            }
            if (!(c.gameObject.IsLive && c.gameObject.activeInHierarchy))
            {
                Coroutines.RemoveAll(co => co.owner == c && co.Finish());
            }
        }

        /// <summary>Calls a message method found by name, private ones of base classes included, as Unity does.</summary>
        internal static bool Invoke(object target, string methodName)
        {
            var method = FindMethod(target.GetType(), methodName);
            if (method == null) return false;
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return Methods[(type, name)] = found;
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!PendingDestroys.Contains(obj)) PendingDestroys.Add(obj);
        }

        internal static void DestroyLater(Object obj, float time) => TimedDestroys.Add((obj, time));

        private static void ProcessDestroys()
        {
            foreach (var timed in TimedDestroys.Where(t => t.time <= Time.time).ToList())
            {
                TimedDestroys.Remove(timed);
                DestroyAtEndOfFrame(timed.target);
            }
            for (int round = 0; round < 10 && PendingDestroys.Count > 0; round++)
            {
                var batch = PendingDestroys.ToList();
                PendingDestroys.Clear();
                foreach (var obj in batch) Object.DestroyImmediate(obj);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            Coroutines.Add(co);
            co.Advance();
            if (co.done) Coroutines.Remove(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine routine)
        {
            if (routine != null && Coroutines.Remove(routine)) routine.Finish();
        }

        internal static void StopAll(Component owner)
        {
            Coroutines.RemoveAll(co => co.owner == owner && co.Finish());
            Invokes.RemoveAll(i => i.owner == owner);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (co.done || !co.Ready(endOfFrame)) continue;
                co.Advance();
            }
            Coroutines.RemoveAll(co => co.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float interval) =>
            Invokes.Add(new InvokeEntry { owner = owner, method = method, next = Time.time + delay, interval = interval });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));

        private static void RunInvokes()
        {
            foreach (var entry in Invokes.ToList())
            {
                while (Invokes.Contains(entry) && !entry.owner.destroyed && entry.next <= Time.time)
                {
                    if (entry.interval > 0f) entry.next += entry.interval;
                    else if (entry.interval < 0f) Invokes.Remove(entry);
                    else entry.next = Time.time + Time.deltaTime;
                    Invoke(entry.owner, entry.method);
                }
            }
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float next;
            public float interval;
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _queue =
                new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            /// <summary>
            /// Runs the callback at once on the calling thread; Unity's context, when called from
            /// another thread, queues it and waits for the main thread to run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            internal void Drain()
            {
                for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out var work); n--)
                {
                    try { work.callback(work.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            internal void Clear() => _queue.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Advances by the simulated step rather than by wall-clock time as in Unity.
            realtimeSinceStartup += dt;
            // Not clamped; Unity caps deltaTime at Time.maximumDeltaTime, which is a third of a
            // second by default.
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        public bool isDone { get; private set; }
        public float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        protected internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            _completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _waitFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _stack.Push(routine);
        }

        internal bool Finish()
        {
            done = true;
            return true;
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case null: return !endOfFrame && Time.frameCount > _waitFrame;
                case Coroutine other: return !endOfFrame && other.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Time.frameCount > _waitFrame;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) done = true;
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = current;
                _waitFrame = Time.frameCount;
                if (current is Coroutine co && co.done) continue;
                if (current is AsyncOperation op && op.isDone) continue;
                return;
            }
        }
    }
}
