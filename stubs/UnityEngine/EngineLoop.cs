// Stand-in for the engine's player loop: EngineLoop (driven by the host and tests), Time, and the object-life bookkeeping behind them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public static float FrameDeltaTime = 1f / 60f;
        public static event Action OnFrame;
        public static event Action OnReset;

        public static void Reset()
        {
            Engine.Epoch++;
            Engine.Clear();
            Time.ResetClock();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            Physics.ResetState();
            Engine.Safe(() => OnReset?.Invoke());
        }

        public static void Step()
        {
            Engine.inStep = true;
            try { Engine.Frame(() => Engine.RaiseEach(OnFrame)); }
            finally { Engine.inStep = false; }
        }

        public static void Run(float seconds, bool paced)
        {
            int frames = Math.Max(seconds > 0 ? 1 : 0, (int)Math.Round(seconds / FrameDeltaTime));
            var sw = Stopwatch.StartNew();
            for (int i = 1; i <= frames; i++)
            {
                Step();
                if (paced)
                {
                    var ahead = i * FrameDeltaTime - sw.Elapsed.TotalSeconds;
                    if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }

        // The app going to the background (true) and coming back (false): OnApplicationPause(bool) to every active script that defines it.
        public static void ApplicationPause(bool pause)
        {
            foreach (var o in Engine.FindAll(typeof(Behaviour), false))
                if (o is Behaviour b && b.live) Engine.Call(b, Engine.Msg(b.GetType()).ApplicationPause, pause);
        }

        public static IEnumerable<GameObject> RootObjects()
        {
            foreach (var s in SceneManager.LoadedScenes(true))
                foreach (var g in s.roots.ToArray()) if (g.IsAlive) yield return g;
        }
    }

    public static class Time
    {
        internal static float frameTime, fixedTimeV, unscaledTimeV, dt, udt;
        internal static bool inFixed;
        public static float time => inFixed ? fixedTimeV : frameTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This is simulated time: the sum of FrameDeltaTime over the frames stepped. It is not
        /// wall-clock time as in Unity, so it does not move between frames or while a paced Run
        /// sleeps.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTimeV;
        public static int frameCount { get; internal set; }
        internal static void ResetClock()
        {
            frameTime = fixedTimeV = unscaledTimeV = dt = udt = 0; inFixed = false;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    // The engine's bookkeeping: object life, message dispatch, the frame.
    static class Engine
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static int Epoch = 1;
        internal static bool inStep;
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<(float at, Object obj)> delayedDestroys = new List<(float, Object)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<Behaviour> updaters = new List<Behaviour>();

        internal static void Clear()
        {
            pendingDestroys.Clear(); delayedDestroys.Clear(); coroutines.Clear(); asyncOps.Clear();
            startQueue.Clear(); updaters.Clear();
        }

        // ---- messages ----
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
            /// <summary>
            /// Unity also sends messages that have no entry here, such as OnCollisionStay,
            /// OnApplicationFocus and OnApplicationQuit. This table cannot look them up.
            /// </summary>
            public MethodInfo TriggerEnter, TriggerExit, TriggerStay, CollisionEnter, CollisionExit, ApplicationPause;
            public int order; public bool updates;
        }
        static readonly Dictionary<Type, Messages> msgCache = new Dictionary<Type, Messages>();
        internal static Messages Msg(Type t)
        {
            if (msgCache.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                FixedUpdate = Find(t, "FixedUpdate"), LateUpdate = Find(t, "LateUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                TriggerEnter = Find(t, "OnTriggerEnter", typeof(Collider)), TriggerExit = Find(t, "OnTriggerExit", typeof(Collider)),
                TriggerStay = Find(t, "OnTriggerStay", typeof(Collider)),
                CollisionEnter = Find(t, "OnCollisionEnter", typeof(Collision)), CollisionExit = Find(t, "OnCollisionExit", typeof(Collision)),
                ApplicationPause = Find(t, "OnApplicationPause", typeof(bool)),
                order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0
            };
            m.updates = m.Update != null || m.FixedUpdate != null || m.LateUpdate != null;
            return msgCache[t] = m;
        }
        // A message is found by name on the most derived type first, at any visibility; with its parameter, or without one.
        static MethodInfo Find(Type t, string name, Type param = null)
        {
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var x = t; x != null && x != typeof(Behaviour) && x != typeof(Component); x = x.BaseType)
            {
                var m = (param != null ? x.GetMethod(name, f, null, new[] { param }, null) : null) ?? x.GetMethod(name, f, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static void Call(Object target, MethodInfo m, object arg = null)
        {
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                // Here, any message whose method returns an IEnumerator is started as a coroutine.
                // Unity does this only for some messages, such as Start, and not for Awake or
                // Update.
                if (r is System.Collections.IEnumerator e && target is MonoBehaviour mb && mb.IsAlive) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
        internal static void Safe(Action a) { try { a(); } catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); } catch (Exception e) { Debug.LogException(e); } }
        internal static void RaiseEach(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) Safe(h);
        }

        // ---- object life ----
        static void Subtree(Transform t, List<GameObject> into)
        {
            if (!t.IsAlive) return;
            into.Add(t.go);
            foreach (var c in t.children.ToArray()) Subtree(c, into);
        }

        // Brings every behaviour under g in line with whether it is active: Awake, OnEnable, OnDisable; stops coroutines of what went inactive.
        internal static void Reconcile(GameObject g)
        {
            var list = new List<GameObject>(); Subtree(g.tr, list);
            foreach (var x in list)
                foreach (var c in x.components.ToArray())
                    if (c is Behaviour b && b.IsAlive && b.go == x) ReconcileBehaviour(b);
        }

        internal static void ReconcileBehaviour(Behaviour b)
        {
            var g = b.go; bool act = g.IsAlive && g.activeInHierarchy;
            var m = Msg(b.GetType());
            if (act && !b.awoken)
            {
                b.awoken = true; Call(b, m.Awake);
                if (!b.IsAlive) return;
                act = g.IsAlive && g.activeInHierarchy;
            }
            bool want = act && b.enabledFlag && b.IsAlive;
            if (want && !b.live)
            {
                b.live = true;
                if (m.updates && !b.inUpdateList) AddUpdater(b, m.order);
                if (!b.started && !b.startQueued) { b.startQueued = true; startQueue.Add(b); }
                Call(b, m.OnEnable);
            }
            else if (!want && b.live) { b.live = false; Call(b, m.OnDisable); }
            if (!act && b is MonoBehaviour mb) StopCoroutines(mb);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            if (mb.coroutines.Count > 0) mb.StopAllCoroutines();
        }

        static void AddUpdater(Behaviour b, int order)
        {
            b.inUpdateList = true;
            int i = updaters.Count;
            while (i > 0 && Msg(updaters[i - 1].GetType()).order > order) i--;
            updaters.Insert(i, b);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is Collider col) Physics.Register(col);
        }

        internal static Type StopType(Type t) =>
            typeof(MonoBehaviour).IsAssignableFrom(t) ? typeof(MonoBehaviour) : typeof(Behaviour).IsAssignableFrom(t) ? typeof(Behaviour) : typeof(Component);

        internal static void DestroyNow(Object o)
        {
            if (!o.IsAlive) return;
            if (o is GameObject g)
            {
                var list = new List<GameObject>(); Subtree(g.tr, list);
                foreach (var x in list)
                    foreach (var c in x.components.ToArray())
                        if (c is Behaviour b && b.live) { b.live = false; Call(b, Msg(b.GetType()).OnDisable); }
                foreach (var x in list)
                    foreach (var c in x.components.ToArray())
                    {
                        if (c is MonoBehaviour mb) StopCoroutines(mb);
                        if (c is Behaviour b && b.awoken && !b.destroyed) { b.awoken = false; Call(b, Msg(b.GetType()).OnDestroy); }
                    }
                foreach (var x in list)
                {
                    foreach (var c in x.components) { c.destroyed = true; if (c is Collider col) Physics.Unregister(col); }
                    x.destroyed = true;
                }
                g.tr.parentT?.children.Remove(g.tr);
                g.MoveToScene(null);
                return;
            }
            if (o is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (o is Component comp)
            {
                if (comp is Behaviour b)
                {
                    if (b.live) { b.live = false; Call(b, Msg(b.GetType()).OnDisable); }
                    if (b is MonoBehaviour mb) StopCoroutines(mb);
                    if (b.awoken) { b.awoken = false; Call(b, Msg(b.GetType()).OnDestroy); }
                }
                if (comp is Collider col) Physics.Unregister(col);
                comp.destroyed = true;
                comp.go?.components.Remove(comp);
                return;
            }
            o.destroyed = true;
        }

        internal static void ProcessDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
                if (delayedDestroys[i].at <= Time.time) { pendingDestroys.Add(delayedDestroys[i].obj); delayedDestroys.RemoveAt(i); }
            while (pendingDestroys.Count > 0)
            {
                var o = pendingDestroys[0]; pendingDestroys.RemoveAt(0);
                DestroyNow(o);
            }
        }

        // ---- serialized defaults ----
        static readonly Assembly stubAssembly = typeof(Object).Assembly;
        internal static void ApplySerializedDefaults(object c, int depth = 0)
        {
            if (depth > 6) return;
            foreach (var f in Cloner.Fields(c.GetType(), typeof(object)))
            {
                if (f.DeclaringType.Assembly == stubAssembly || f.IsInitOnly || f.IsNotSerialized) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                if (f.GetValue(c) != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                         && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && !ft.IsGenericTypeDefinition)
                {
                    var v = Activator.CreateInstance(ft); f.SetValue(c, v);
                    if (ft.Assembly != stubAssembly) ApplySerializedDefaults(v, depth + 1);
                }
            }
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            foreach (var s in SceneManager.LoadedScenes(true))
                foreach (var r in s.roots.ToArray()) Walk(r.tr, includeInactive, list);
            return list;
        }
        static void Walk(Transform t, bool inc, List<GameObject> into)
        {
            if (!t.IsAlive || (!inc && !t.go.activeSelfFlag)) return;
            into.Add(t.go);
            foreach (var c in t.children) Walk(c, inc, into);
        }
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var g in AllGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (c.IsAlive && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- the frame ----
        internal static void Frame(Action onFrame)
        {
            ProcessDestroys();
            SceneManager.ProcessPending();
            Time.udt = EngineLoop.FrameDeltaTime;
            // Each frame has the fixed length FrameDeltaTime, not the time measured since the last
            // frame as in Unity. With the default 1/60 and timeScale 1, deltaTime is 1/60 every
            // frame unless timeScale or maximumDeltaTime changes.
            Time.dt = Math.Min(EngineLoop.FrameDeltaTime, Time.maximumDeltaTime) * Time.timeScale;
            Time.frameCount++;
            Time.unscaledTimeV += Time.udt;
            Time.frameTime += Time.dt;
            RunStarts();

            float fdt = Time.fixedDeltaTime;
            while (fdt > 0 && Time.fixedTimeV + fdt <= Time.frameTime + 1e-5f)
            {
                Time.fixedTimeV += fdt; Time.inFixed = true;
                try
                {
                    RunUpdaters(m => m.FixedUpdate);
                    Physics.Simulate(fdt);
                    RunCoroutines(Phase.Fixed);
                }
                finally { Time.inFixed = false; }
            }

            RunStarts();
            RunUpdaters(m => m.Update);
            foreach (var op in asyncOps.ToArray()) { Safe(() => op.tick?.Invoke(op)); if (op.isDone) asyncOps.Remove(op); }
            RunCoroutines(Phase.Update);
            onFrame();
            RunUpdaters(m => m.LateUpdate);
            RunCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessPending();
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 8 && startQueue.Count > 0; guard++)
            {
                var batch = startQueue.ToArray(); startQueue.Clear();
                foreach (var b in batch)
                {
                    b.startQueued = false;
                    if (!b.IsAlive || !b.live || b.started) continue;
                    b.started = true; Call(b, Msg(b.GetType()).Start);
                }
            }
        }

        static void RunUpdaters(Func<Messages, MethodInfo> pick)
        {
            int n = updaters.Count;
            for (int i = 0; i < n && i < updaters.Count; i++)
            {
                var b = updaters[i];
                if (!b.live || !b.started || !b.IsAlive) continue;
                var m = pick(Msg(b.GetType()));
                if (m != null) Call(b, m);
            }
            updaters.RemoveAll(b => { bool drop = !b.live || !b.IsAlive; if (drop) b.inUpdateList = false; return drop; });
        }

        static void RunCoroutines(Phase phase)
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                var c = coroutines[i];
                if (c.done || !c.owner.IsAlive) { c.done = true; continue; }
                bool ready;
                try { ready = c.Ready(phase); } catch (Exception e) { Debug.LogException(e); c.Stop(); continue; }
                if (ready) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

    }
}
