// Stand-in for the Unity player loop: lifecycle messages by method name, coroutines, Invoke,
// destruction at the end of the frame, scene loading through the host's builders, and a
// SynchronizationContext so that await continuations run between frames on the host's thread.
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
    internal sealed class FrameContext : SynchronizationContext
    {
        internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static FrameContext context = new FrameContext();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static int building;
        internal static float fixedAccumulator;
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action<float>> fixedSteps = new List<Action<float>>();
        internal static readonly List<Action<float>> frameSteps = new List<Action<float>>();

        internal static IEnumerable<GameObject> AllObjects() => objects.Where(o => !o.destroyed).ToList();

        internal static void Reset()
        {
            foreach (var root in objects.Where(o => !o.destroyed && o.transform.parent == null).ToList()) DestroyNow(root);
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
            context = new FrameContext(); // a new run: the last run's pending awaits never resume
            activeScene = ""; pendingScene = null; building = 0; fixedAccumulator = 0;
            fixedSteps.Clear(); frameSteps.Clear(); Physics2D.Reset();
        }

        internal static void Register(GameObject go) => objects.Add(go);

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        internal static bool Has(object target, string name) => Method(target.GetType(), name) != null;

        // Calls a message by name; an exception is logged and the frame goes on.
        internal static object Call(object target, string name, object[] args)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var callArgs = ps.Length == 0 ? null : ps.Select((p, i) => args != null && i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try
            {
                var result = m.Invoke(target, callArgs);
                // Only Start and OnEnable returning IEnumerator become coroutines here; Unity also
                // runs messages such as the collision and trigger ones as coroutines when they
                // return IEnumerator, while here that result is just returned.
                if (result is IEnumerator routine && target is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator) && (name == "Start" || name == "OnEnable"))
                    StartCoroutine(mb, routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Message(GameObject go, string name, params object[] args)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList())
                if (!mb.destroyed) Call(mb, name, args);
        }

        // Awake and OnEnable for the objects of a tree that are active in the hierarchy.
        internal static void Activate(GameObject go)
        {
            if (building > 0 || go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
                if (mb.enabled && !mb.enabledCalled && !mb.destroyed) { mb.enabledCalled = true; Call(mb, "OnEnable", null); }
            }
            else if (c is IEngineComponent ec) ec.OnActivate();
        }

        static void Sleep(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", null); }
            StopInactive();
            foreach (Transform child in go.transform)
                if (child.gameObject.active) Sleep(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (building > 0) return;
            if (nowActive) Activate(go); else Sleep(go);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (building > 0 || !(b is MonoBehaviour mb) || !mb.awoken) return;
            if (value && !mb.enabledCalled) { mb.enabledCalled = true; Call(mb, "OnEnable", null); }
            if (!value && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", null); }
        }

        internal static void ComponentAdded(Component c)
        {
            if (building == 0 && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole object; Unity refuses with an
                // error and leaves both the Transform and its object in place.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable", null); }
                if (mb.awoken) Call(mb, "OnDestroy", null);
                coroutines.ForEach(r => { if (r.owner == mb) r.done = true; });
                invokes.RemoveAll(i => i.mb == mb);
            }
            (c as IEngineComponent)?.OnRemove();
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void StopInactive() => coroutines.ForEach(c => { if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) c.done = true; });

        static void Step(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: co.waitUntil = Time.time + w.seconds; return;
                    case IEnumerator nested: co.stack.Push(nested); continue;
                    case Coroutine other: co.stack.Push(WaitFor(other)); return;
                    // Any other yielded value, null included, resumes at the next frame's
                    // coroutine pass here; Unity resumes a WaitForFixedUpdate after the next fixed
                    // step and a WaitForEndOfFrame later in the same frame.
                    default: co.waitUntil = 0; return;
                }
            }
            co.done = true;
        }

        static IEnumerator WaitFor(Coroutine other)
        {
            while (!other.done) yield return null;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat) => invokes.Add((mb, method, Time.time + delay, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.mb == mb && (method == null || i.method == method));

        static List<MonoBehaviour> Running() => objects.Where(o => !o.destroyed && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        internal static void Pump()
        {
            for (int n = 0; n < 100000 && context.queue.TryDequeue(out var item); n++)
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Frame(float realDelta)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Time.Advance(realDelta);
                Pump();
                foreach (var mb in Running().Where(b => !b.started)) { mb.started = true; if (!mb.destroyed) Call(mb, "Start", null); }

                var frameDelta = Time.deltaTime;
                fixedAccumulator += frameDelta;
                while (fixedAccumulator >= Time.fixedDeltaTime)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    // Only deltaTime switches for the fixed steps; Time.time stays at the frame's
                    // time here, whereas Unity returns fixedTime inside FixedUpdate.
                    Time.deltaTime = Time.fixedDeltaTime;
                    foreach (var mb in Running()) if (!mb.destroyed) Call(mb, "FixedUpdate", null);
                    Physics2D.Step(Time.fixedDeltaTime);
                    foreach (var step in fixedSteps.ToList()) step(Time.fixedDeltaTime);
                }
                Time.deltaTime = frameDelta;

                foreach (var mb in Running().Where(b => b.started)) if (!mb.destroyed) Call(mb, "Update", null);

                foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
                {
                    invokes.Remove(inv);
                    if (inv.repeat >= 0) invokes.Add((inv.mb, inv.method, inv.at + Math.Max(inv.repeat, 0.001f), inv.repeat));
                    if (!inv.mb.destroyed && inv.mb.isActiveAndEnabled) Call(inv.mb, inv.method, null);
                }
                foreach (var co in coroutines.ToList())
                    if (!co.done && co.waitUntil <= Time.time) Step(co);
                coroutines.RemoveAll(c => c.done);

                foreach (var step in frameSteps.ToList()) step(Time.deltaTime);
                foreach (var mb in Running().Where(b => b.started)) if (!mb.destroyed) Call(mb, "LateUpdate", null);
                Pump();

                foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToList())
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.obj);
                }
                if (pendingScene != null) LoadNow();
                Input.EndFrame();
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal static void LoadNow()
        {
            var name = pendingScene;
            pendingScene = null;
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var root in AllObjects().Where(o => o.transform.parent == null && !o.persistent)) DestroyNow(root);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            activeScene = name;
            var before = new HashSet<GameObject>(objects);
            building++;
            try { build(); }
            finally { building--; }
            foreach (var root in objects.Where(o => !before.Contains(o) && o.transform.parent == null).ToList()) Activate(root);
        }
    }

    // Engine components that react to activation or removal (colliders, animators...).
    internal interface IEngineComponent
    {
        void OnActivate();
        void OnRemove();
    }
}
