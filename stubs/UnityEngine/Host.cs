// Stand-in for the Unity engine (not rebuilt): Host drives the engine (scenes, frames, input) and keeps its bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        // ---- public driver API ----
        public static void RegisterScene(string name, Action build)
        {
            if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
            s_scenes[name] = build;
        }

        // Loads the first scene at once (no OnLevelWasLoaded, as in Unity); loads requested by its Awake/OnEnable follow right after.
        public static void Start(string firstScene)
        {
            LoadNow(firstScene, LoadSceneMode.Single, false);
            ProcessLoads();
        }

        /// <summary>
        /// Each frame advances scaled and unscaled time by exactly 1/60 s, whereas Unity uses the
        /// real elapsed time, so time-based code always sees a steady 60 frames per second.
        /// </summary>
        public static void Frame()
        {
            UnityWebRequest.WaitForInFlight(1f / 60f);
            Time.s_frameCount++;
            Time.s_unscaledDeltaTime = 1f / 60f;
            Time.s_frameDelta = Time.s_unscaledDeltaTime * Time.timeScale;
            Time.s_deltaTime = Time.s_frameDelta;
            Time.s_time += Time.s_frameDelta;
            Time.s_unscaledTime += 1.0 / 60.0;
            Input.BeginFrame();

            RunStarts();
            // Every fixed step that fits into the elapsed time runs here, with no cap like the one
            // Unity applies through maximumDeltaTime.
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time + 1e-6)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                s_fixedSteps++;
                foreach (var c in s_coroutines.ToArray())
                    if (!c.m_done && c.m_kind == Coroutine.Kind.Fixed && c.m_step < s_fixedSteps && Alive(c.m_owner)) Step(c);
                Time.s_deltaTime = Time.s_frameDelta;
            }
            Each("Update");
            RunInvokes();
            RunCoroutines();
            Each("LateUpdate");
            EndOfFrame();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds * 60.0);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Touch(Vector2 screen) { Input.Queue(TouchPhase.Began, screen); }
        public static void Move(Vector2 screen) { Input.Queue(TouchPhase.Moved, screen); }
        public static void Release() { Input.Queue(TouchPhase.Ended, null); }
        public static void PressEscape() { Input.s_escapeQueued = true; }

        // Set by Application.Quit(); the host loop should end when true.
        public static bool QuitRequested;

        public static void SetApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) DestroyGameObject(go);
            s_objects.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear();
            s_startQueue.Clear(); s_destroyQueue.Clear(); s_pendingLoads.Clear();
            s_suspend = 0; s_created = null; s_buildScene = null; s_activeScene = null; s_fixedSteps = 0;
            Time.ResetAll();
            Input.ResetAll();
            UnityWebRequest.AbortAll();
            Resources.s_cache.Clear();
            QuitRequested = false;
        }

        // ---- bookkeeping ----
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<string> s_sceneOrder = new List<string>();
        static readonly List<PendingLoad> s_pendingLoads = new List<PendingLoad>();
        static long s_fixedSteps;
        internal static int s_suspend;              // > 0: a scene is being built or a copy made; nothing awakes
        internal static List<GameObject> s_created; // objects created while building
        internal static string s_buildScene, s_activeScene;
        internal static bool Suspended { get { return s_suspend > 0; } }

        internal class Invocation { public MonoBehaviour owner; public string name; public MethodInfo method; public double due; public bool cancelled; }
        class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
            go.m_scene = s_buildScene ?? s_activeScene;
            if (s_created != null) s_created.Add(go);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags k_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // argc 0/1 = exact parameter count; -1 = 0 or 1 (prefer 0); -2 = 0 or 1 (prefer 1). Most-derived declaration wins.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (s_methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(k_flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (argc >= 0 ? n == argc : n <= 1)
                    {
                        if (found == null || (argc == -1 && n == 0) || (argc == -2 && n == 1)) found = m;
                    }
                }
            }
            s_methodCache[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        internal static void LogException(Exception e) { Debug.LogError(e.ToString()); }

        static object Message(MonoBehaviour b, string name, object arg = null, int argc = 0)
        {
            var m = FindMethod(b.GetType(), name, argc);
            return m == null ? null : Call(b, m, arg);
        }

        static void Broadcast(string name, object arg)
        {
            foreach (var b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_onEnabled) Message(b, name, arg, arg == null ? 0 : 1);
        }

        internal static int SendMessage(GameObject go, string name, object value)
        {
            int n = 0;
            foreach (var c in go.m_components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.m_destroyed) continue;
                var m = FindMethod(b.GetType(), name, value == null ? -1 : -2);
                if (m == null) continue;
                n++;
                Call(b, m, value);
            }
            return n;
        }

        static void Each(string name)
        {
            foreach (var b in s_behaviours.ToArray())
                if (b.m_started && b.m_onEnabled && !b.m_destroyed) Message(b, name);
        }

        // ---- activation ----
        internal static void Sync(Component c, bool active)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.m_destroyed) return;
            if (active)
            {
                if (!b.m_awoken)
                {
                    b.m_awoken = true;
                    Message(b, "Awake");
                    if (b.m_destroyed || !b.gameObject.activeInHierarchy) return;
                }
                if (b.enabled != b.m_onEnabled)
                {
                    b.m_onEnabled = b.enabled;
                    if (b.m_onEnabled && !b.m_started && !b.m_startQueued) { b.m_startQueued = true; s_startQueue.Add(b); }
                    Message(b, b.m_onEnabled ? "OnEnable" : "OnDisable");
                }
            }
            else
            {
                if (b.m_onEnabled) { b.m_onEnabled = false; Message(b, "OnDisable"); }
                StopCoroutines(b, null);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (Suspended || go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray()) Sync(c, go.activeInHierarchy);
            foreach (var t in go.transform.m_children.ToArray()) Refresh(t.gameObject);
        }

        static void RunStarts()
        {
            while (s_startQueue.Count > 0)
            {
                var list = s_startQueue.ToArray();
                s_startQueue.Clear();
                foreach (var b in list)
                {
                    b.m_startQueued = false;
                    if (b.m_destroyed || b.m_started || !b.m_onEnabled) continue;
                    b.m_started = true;
                    var e = Message(b, "Start") as IEnumerator;
                    if (e != null) b.StartCoroutine(e);
                }
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float delay)
        {
            if (!Alive(obj)) return;
            s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject) DestroyGameObject((GameObject)obj);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component) DestroyComponent((Component)obj);
            else obj.m_destroyed = true;
        }

        // OnDisable for the whole hierarchy, then OnDestroy, then everything compares equal to null.
        static void DestroyGameObject(GameObject root)
        {
            if (root.m_dying) return;
            var all = new List<Component>();
            GameObject.Walk(root, true, go => { go.m_dying = true; all.AddRange(go.m_components); });
            foreach (var c in all) { var b = c as MonoBehaviour; if (b != null && b.m_onEnabled) { b.m_onEnabled = false; Message(b, "OnDisable"); } }
            foreach (var c in all) { var b = c as MonoBehaviour; if (b != null && b.m_awoken) Message(b, "OnDestroy"); }
            foreach (var c in all) { Forget(c); c.gameObject.m_destroyed = true; }
            var p = root.transform.m_parent;
            if ((object)p != null) { p.m_children.Remove(root.transform); root.transform.m_parent = null; }
        }

        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && b.m_onEnabled) { b.m_onEnabled = false; Message(b, "OnDisable"); }
            if (b != null && b.m_awoken) Message(b, "OnDestroy");
            c.gameObject.m_components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c.m_destroyed = true;
            var b = c as MonoBehaviour;
            if (b == null) return;
            StopCoroutines(b, null);
            foreach (var i in s_invokes) if (ReferenceEquals(i.owner, b)) i.cancelled = true;
        }

        static void EndOfFrame()
        {
            var due = s_destroyQueue.FindAll(d => d.Value <= Time.s_time + 1e-6);
            s_destroyQueue.RemoveAll(d => d.Value <= Time.s_time + 1e-6);
            foreach (var d in due) DestroyNow(d.Key);
            ProcessLoads();
            s_objects.RemoveAll(o => o.m_destroyed);
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
            s_invokes.RemoveAll(i => i.cancelled);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            var go = owner.gameObject;
            if (owner.m_destroyed || go.m_dying || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_name = name };
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_coroutines)
                if (!c.m_done && ReferenceEquals(c.m_owner, owner) && (match == null || match(c))) c.m_done = true;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                bool more;
                try { more = c.m_routine.MoveNext(); }
                catch (Exception e) { LogException(e); more = false; }
                if (c.m_done) return;
                if (!more) { Finish(c); return; }
                object y = c.m_routine.Current;
                c.m_frame = Time.s_frameCount;
                c.m_wait = null; c.m_op = null;
                // Any yielded value not matched below, null included, resumes one frame later, as
                // Unity does for null.
                c.m_kind = Coroutine.Kind.Frame;
                if (y is WaitForSeconds) { c.m_kind = Coroutine.Kind.Seconds; c.m_until = Time.s_time + ((WaitForSeconds)y).m_seconds; }
                else if (y is WaitForFixedUpdate) { c.m_kind = Coroutine.Kind.Fixed; c.m_step = s_fixedSteps; }
                else if (y is AsyncOperation) { c.m_kind = Coroutine.Kind.Op; c.m_op = (AsyncOperation)y; }
                else if (y is Coroutine || y is IEnumerator)
                {
                    var inner = y as Coroutine ?? StartCoroutine(c.m_owner, (IEnumerator)y, null);
                    if (inner == null || inner.m_done) continue;
                    c.m_kind = Coroutine.Kind.Nested; c.m_wait = inner;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            foreach (var w in s_coroutines.ToArray())
                if (!w.m_done && w.m_kind == Coroutine.Kind.Nested && w.m_wait == c && Alive(w.m_owner)) Step(w);
        }

        static void RunCoroutines()
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.m_done || !Alive(c.m_owner)) continue;
                bool later = Time.s_frameCount > c.m_frame, ready;
                switch (c.m_kind)
                {
                    case Coroutine.Kind.Frame: ready = later; break;
                    case Coroutine.Kind.Seconds: ready = later && Time.s_time + 1e-5 >= c.m_until; break;
                    case Coroutine.Kind.Nested: ready = c.m_wait.m_done; break;
                    case Coroutine.Kind.Op: ready = later && c.m_op.isDone; break;
                    default: ready = false; break;
                }
                if (ready) Step(c);
            }
        }

        // ---- invokes ----
        internal static void Invoke(MonoBehaviour owner, string name, float delay)
        {
            var m = FindMethod(owner.GetType(), name, 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            s_invokes.Add(new Invocation { owner = owner, name = name, method = m, due = Time.s_time + delay });
        }

        static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.cancelled || i.due > Time.s_time + 1e-6) continue;
                if (!Alive(i.owner)) { i.cancelled = true; continue; }
                i.cancelled = true;
                Call(i.owner, i.method, null);
            }
        }

        // ---- scenes ----
        internal static int BuildIndex(string name) { return s_sceneOrder.IndexOf(name); }

        static void UnknownScene(string name) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); }

        internal static bool RequestLoad(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (name == null || !s_scenes.ContainsKey(name)) { UnknownScene(name); return false; }
            if (op == null && mode == LoadSceneMode.Single) s_pendingLoads.RemoveAll(p => p.op == null && p.mode == LoadSceneMode.Single);
            s_pendingLoads.Add(new PendingLoad { name = name, mode = mode, op = op });
            return true;
        }

        // Loads requested while loading (e.g. from Awake) are done right after, as Unity does before the next Update.
        static void ProcessLoads()
        {
            // A chain of loads, each requested by the one before it, runs for at most eight rounds
            // per call. Anything still pending after that waits for the next frame's end, whereas
            // Unity has no such limit.
            for (int round = 0; round < 8; round++)
            {
                var ready = s_pendingLoads.FindAll(p => p.op == null || p.op.allowSceneActivation);
                if (ready.Count == 0) return;
                foreach (var p in ready)
                {
                    s_pendingLoads.Remove(p);
                    LoadNow(p.name, p.mode);
                    if (p.op != null) p.op.m_done = true;
                }
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode, bool levelMessage = true)
        {
            Action build;
            if (name == null || !s_scenes.TryGetValue(name, out build)) { UnknownScene(name); return; }
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in s_objects.ToArray())
                    if (!go.m_destroyed && (object)go.transform.m_parent == null && !go.m_dontDestroy) DestroyGameObject(go);
                s_activeScene = name;
            }
            var created = s_created = new List<GameObject>();
            s_buildScene = name; s_suspend++;
            try { build(); }
            catch (Exception e) { LogException(e); }
            finally { s_suspend--; s_created = null; s_buildScene = null; }
            foreach (var go in created) // awake what the builder made, object by object in creation order
                if (!go.m_destroyed && go.activeInHierarchy)
                    foreach (var c in go.m_components.ToArray()) Sync(c, go.activeInHierarchy);
            if (mode == LoadSceneMode.Single && levelMessage) Broadcast("OnLevelWasLoaded", BuildIndex(name));
        }

        internal static bool UnloadScene(string name)
        {
            bool any = false;
            foreach (var go in s_objects)
                if (!go.m_destroyed && go.m_scene == name && (object)go.transform.m_parent == null && !go.m_dontDestroy) { Destroy(go, 0); any = true; }
            return any;
        }
    }
}
