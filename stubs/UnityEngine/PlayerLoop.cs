// Stand-in for the engine's player loop: it calls the message methods (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy ...) by reflection as the engine does, runs coroutines and Invoke
// calls, destroys objects at the end of the frame and applies scene loads. A host program (the Player,
// a test) calls Frame() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        class State { public bool awoken, started, enabled; }
        class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator top;
            public string methodName;
            public object wait;
            public float resumeAt;
            public bool endOfFrame;
        }
        class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        static readonly Dictionary<Component, State> states = new Dictionary<Component, State>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        // As the engine does, Start is looked for only on behaviours not yet started, and Update and LateUpdate
        // are called only on behaviours whose class has one.
        static readonly HashSet<Behaviour> unstarted = new HashSet<Behaviour>();
        static readonly Dictionary<Type, bool> ticked = new Dictionary<Type, bool>();
        static bool startsDue;

        /// <summary>Seconds a frame advances the game clock; the engine's default frame is 1/30 s here.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Frame()
        {
            // The clock moves by the fixed FrameTime every frame rather than by measured real time
            // as in the engine.
            Time.Advance(FrameTime);
            // Behaviours made by a Start are started too before the frame's first Update.
            for (int pass = 0; pass < 100 && startsDue; pass++)
            {
                startsDue = false;
                Behaviour[] pending = unstarted.Where(b => IsRunning(b) && states.TryGetValue(b, out State s) && !s.started).ToArray();
                if (pending.Length == 0) break;
                foreach (Behaviour b in pending)
                    if (IsRunning(b) && states.TryGetValue(b, out State s) && !s.started)
                    {
                        s.started = true;
                        unstarted.Remove(b);
                        if (Call(b, "Start", null) is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                    }
            }
            // Only Update and LateUpdate are sent each frame; FixedUpdate, OnGUI and the physics
            // and rendering messages are never called by this loop, unlike the engine.
            Behaviour[] live = states.Keys.OfType<Behaviour>().Where(b => Ticked(b.GetType()) && IsRunning(b)).ToArray();
            // Update runs in the order of the states dictionary; the DefaultExecutionOrder
            // attribute and the project's script execution order, which the engine honours, are
            // not consulted.
            foreach (Behaviour b in live) if (IsRunning(b)) Call(b, "Update", null);
            RunInvocations();
            StepRoutines(false);
            foreach (Behaviour b in live) if (IsRunning(b)) Call(b, "LateUpdate", null);
            StepRoutines(true);
            ApplyDestroys();
            SceneManager.ApplyPendingLoad();
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; true if it holds.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause / OnApplicationQuit / OnLevelWasLoaded to every running behaviour.</summary>
        public static void SendApplicationMessage(string methodName, object value)
        {
            foreach (Behaviour b in Running().ToArray()) Call(b, methodName, value);
        }

        static IEnumerable<Behaviour> Running()
        {
            return states.Keys.OfType<Behaviour>().Where(IsRunning);
        }
        static bool IsRunning(Behaviour b)
        {
            return !Object.IsNull(b) && b.enabled && b.gameObject.activeInHierarchy && states.ContainsKey(b);
        }

        internal static void Added(Component c)
        {
            if (states.ContainsKey(c)) return;
            var s = new State();
            states[c] = s;
            if (!(c is Behaviour b)) return;
            unstarted.Add(b);
            startsDue = true;
            s.awoken = true;
            Call(c, "Awake", null);
            if (!Object.IsNull(c) && b.enabled && b.gameObject.activeInHierarchy) { s.enabled = true; Call(c, "OnEnable", null); }
        }

        internal static void Removed(Component c, bool wasActive)
        {
            if (!states.TryGetValue(c, out State s)) return;
            if (s.enabled) { s.enabled = false; Call(c, "OnDisable", null); }
            if (s.awoken) Call(c, "OnDestroy", null);
            states.Remove(c);
            if (c is Behaviour b) unstarted.Remove(b);
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (!states.TryGetValue(b, out State s)) { if (value) Added(b); return; }
            if (value && !s.enabled) { s.enabled = true; startsDue = true; Call(b, "OnEnable", null); }
            else if (!value && s.enabled) { s.enabled = false; Call(b, "OnDisable", null); }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.isAsset) return;
            startsDue |= active;
            var objects = new List<GameObject>();
            Collect(go, objects);
            foreach (GameObject g in objects)
                foreach (Component c in g.Components.ToArray())
                {
                    if (active)
                    {
                        if (!states.ContainsKey(c)) Added(c);
                        else if (c is Behaviour b && b.enabled) EnabledChanged(b, true);
                    }
                    else if (c is Behaviour b && states.TryGetValue(c, out State s) && s.enabled)
                    {
                        s.enabled = false;
                        Call(c, "OnDisable", null);
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                }
        }
        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.Children.ToArray())
                if (t.gameObject.activeSelf) Collect(t.gameObject, into);
        }

        /// <summary>Calls a message method by name, public or not, taking the value if it has one parameter.</summary>
        internal static object Call(object target, string methodName, object value)
        {
            MethodInfo m = Method(target.GetType(), methodName);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static MethodInfo Method(Type type, string methodName)
        {
            MethodInfo m;
            if (!methodCache.TryGetValue((type, methodName), out m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                methodCache[(type, methodName)] = m;
            }
            return m;
        }
        static bool Ticked(Type type)
        {
            bool has;
            if (!ticked.TryGetValue(type, out has)) ticked[type] = has = Method(type, "Update") != null || Method(type, "LateUpdate") != null;
            return has;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var r = new Routine { owner = owner, handle = new Coroutine(), top = routine, methodName = methodName };
            r.handle.routine = routine;
            routines.Add(r);
            Step(r);
            return r.handle;
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { Stop(r => r.owner == owner && r.handle == c); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { Stop(r => r.owner == owner && (r.handle.routine == e || r.top == e)); }
        internal static void StopCoroutine(MonoBehaviour owner, string name) { Stop(r => r.owner == owner && r.methodName == name); }
        internal static void StopAllCoroutines(MonoBehaviour owner) { Stop(r => r.owner == owner); }
        static void Stop(Predicate<Routine> match)
        {
            foreach (Routine r in routines.Where(x => match(x)).ToArray()) { r.handle.done = true; routines.Remove(r); }
        }

        static void StepRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r) || r.endOfFrame != endOfFrame) continue;
                if (Object.IsNull(r.owner) || !r.owner.gameObject.activeInHierarchy) { r.handle.done = true; routines.Remove(r); continue; }
                if (!Ready(r)) continue;
                Step(r);
            }
        }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= r.resumeAt;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= r.resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Step(Routine r)
        {
            r.wait = null;
            r.endOfFrame = false;
            while (true)
            {
                bool more;
                try { more = r.top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (!more)
                {
                    if (r.stack.Count == 0) { Finish(r); return; }
                    r.top = r.stack.Pop();
                    continue;
                }
                object y = r.top.Current;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: r.wait = w; r.resumeAt = Time.time + w.seconds; return;
                    case WaitForSecondsRealtime w: r.wait = w; r.resumeAt = Time.realtimeSinceStartup + w.waitTime; return;
                    case WaitForEndOfFrame _: r.endOfFrame = true; return;
                    case Coroutine c: if (c.done) continue; r.wait = c; return;
                    case AsyncOperation op: if (op.isDone) continue; r.wait = op; return;
                    case IEnumerator nested: r.stack.Push(r.top); r.top = nested; continue;
                    default: return;
                }
            }
        }
        static void Finish(Routine r) { r.handle.done = true; routines.Remove(r); }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invocations.Any(i => i.owner == owner && i.method == method);
        }
        static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (Object.IsNull(i.owner)) { invocations.Remove(i); continue; }
                if (Time.time < i.at || !i.owner.isActiveAndEnabled) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invocations.Remove(i);
                Call(i.owner, i.method, null);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        static void ApplyDestroys()
        {
            foreach (KeyValuePair<Object, float> p in pendingDestroy.ToArray())
                if (Time.time >= p.Value) { pendingDestroy.Remove(p); Object.DestroyNow(p.Key); }
        }

        /// <summary>Destroys every object, as when the player quits; used between runs of a host.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.Live.ToArray()) g.DestroyHierarchy();
            routines.Clear(); invocations.Clear(); pendingDestroy.Clear(); states.Clear(); unstarted.Clear();
            SceneManager.ResetScenes();
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal IEnumerator routine; internal bool done; }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        float until = -1f;
        public override bool keepWaiting
        {
            get { if (until < 0f) until = Time.realtimeSinceStartup + waitTime; return Time.realtimeSinceStartup < until; }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneWhen;
        public bool isDone { get { return doneWhen == null || doneWhen(); } }
        /// <summary>
        /// progress is only 0 or 1 here, while the engine reports intermediate values while an
        /// operation is running.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
    }
}
