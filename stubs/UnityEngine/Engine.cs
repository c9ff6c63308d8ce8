// Stand-in for the Unity engine: the player loop (life cycle, frame clock, coroutines, Invoke, deferred Destroy, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public static class Engine
    {
        /// <summary>
        /// Every frame advances Time by this fixed step, whereas Unity's frame time varies.
        /// </summary>
        public const float FrameTime = 0.05f;
        internal static int BuildingAsset;
        static int _defer;
        static bool _inFrame;
        static string _pendingScene;
        static AsyncOperation _async;
        static string _asyncScene;
        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        static readonly HashSet<Assembly> _booted = new HashSet<Assembly>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        internal static string SceneName = "";
        public static bool QuitRequested { get; set; }

        class Invocation { public MonoBehaviour Owner; public string Method; public float At; }

        /// Runs every [RuntimeInitializeOnLoadMethod] of the game's assembly once (scene and prefab registrations).
        public static void Boot(Assembly game)
        {
            if (!_booted.Add(game)) return;
            foreach (Type type in game.GetTypes())
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)) m.Invoke(null, null);
        }

        public static void RegisterScene(string name, Action build) { Scenes[name] = build; }

        internal static List<GameObject> Roots() { return _roots; }
        internal static void AddRoot(GameObject go) { if (!go._isAsset && !_roots.Contains(go)) _roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { _roots.Remove(go); }

        internal static void SwapToRect(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = new RectTransform();
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            rt._children.AddRange(old._children);
            foreach (Transform c in old._children) c._parent = rt;
            go.ReplaceTransform(rt);
        }

        // ---- life cycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b) || c.gameObject._isAsset) return;
            _behaviours.Add(b);
            // While a Deferred build is running, Awake and OnEnable for a new component wait until
            // the build ends, whereas Unity calls Awake inside AddComponent.
            if (_defer == 0 && c.gameObject.activeInHierarchy) Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (!b._awoken) { b._awoken = true; Call(b, "Awake", null); }
            if (b && b.enabled && !b._onEnabled && b.gameObject.activeInHierarchy) { b._onEnabled = true; Call(b, "OnEnable", null); }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go._components.ToArray()) if (c is Behaviour b && b) Awaken(b);
            foreach (Transform t in go.transform._children.ToArray()) ActivateTree(t.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour b && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
            foreach (Transform t in go.transform._children.ToArray()) if (t.gameObject._activeSelf) DeactivateTree(t.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was && _defer == 0) ActivateTree(go);
            else if (!now && was) DeactivateTree(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy || !b._awoken) return;
            if (b.enabled) Awaken(b);
            else if (b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
        }

        /// Builds objects without running their life cycle until the outermost call ends (scene loads, instantiation).
        internal static void Deferred(Action build, List<GameObject> created)
        {
            _defer++;
            try { build(); }
            finally { _defer--; }
            if (_defer > 0) return;
            foreach (GameObject go in created) Cloner.FillPlaceholders(go);
            foreach (GameObject go in created) if (go) ActivateTree(go);
        }
        internal static bool Deferring { get { return _defer > 0; } }

        // ---- messages ----
        static MethodInfo Find(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            MethodInfo m;
            if (_methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length == args) { m = c; break; }
            _methods[key] = m;
            return m;
        }

        internal static object Call(Component c, string name, object arg)
        {
            MethodInfo m = arg != null ? Find(c.GetType(), name, 1) : null;
            object[] args = m != null ? new[] { arg } : null;
            if (m == null) m = Find(c.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- coroutines and Invoke ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { _routine = routine, _owner = owner };
            Advance(co);
            if (!co._done) _coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co._routine.MoveNext()) { co._done = true; return; }
            }
            catch (Exception e) { co._done = true; Debug.LogException(e); return; }
            object y = co._routine.Current;
            if (y is WaitForSeconds w) co._wait = Time.time + w._seconds;
            else if (y is IEnumerator inner) co._wait = StartCoroutine(co._owner, inner);
            else co._wait = y;
            co._frame = Time.frameCount;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co._done || !co._owner || !co._owner.gameObject.activeInHierarchy) { co._done = true; _coroutines.Remove(co); continue; }
                object w = co._wait;
                bool ready = endOfFrame ? w is WaitForEndOfFrame
                    : w is float at ? Time.time >= at
                    : w is Coroutine inner ? inner._done
                    : w is AsyncOperation op ? op.isDone
                    : !(w is WaitForEndOfFrame) && co._frame < Time.frameCount;
                if (!ready) continue;
                Advance(co);
                if (co._done) _coroutines.Remove(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.time + time });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { _invokes.RemoveAll(i => i.Owner == (object)owner && i.Method == method); }

        static void RunInvokes()
        {
            foreach (Invocation i in _invokes.ToArray())
            {
                if (!i.Owner) { _invokes.Remove(i); continue; }
                if (Time.time + 1e-4f < i.At) continue;
                _invokes.Remove(i);
                Call(i.Owner, i.Method, null);
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float delay) { _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                Transform p = go.transform._parent;
                if (p != null) p._children.Remove(go.transform); else RemoveRoot(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b._onEnabled) { b._onEnabled = false; Call(b, "OnDisable", null); }
                if (c is Behaviour b2 && b2._awoken) Call(b2, "OnDestroy", null);
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                if (c is Behaviour b3) _behaviours.Remove(b3);
            }
            else obj._destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform._children.ToArray()) DestroyTree(t.gameObject);
            foreach (Component c in go._components.ToArray())
            {
                if (c is Behaviour b && b._awoken && !b._destroyed) Call(b, "OnDestroy", null);
                c._destroyed = true;
                if (c is Behaviour b2) _behaviours.Remove(b2);
            }
            go._destroyed = true;
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in _destroys.ToArray())
            {
                if (d.Value > Time.time + 1e-4f) continue;
                _destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // ---- frames ----
        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames && !QuitRequested; f++) Frame();
        }

        static void Frame()
        {
            _inFrame = true;
            Time.Advance(FrameTime);
            Input.BeginFrame();
            Behaviour[] all = _behaviours.ToArray();
            foreach (Behaviour b in all)
                if (b && b is MonoBehaviour && !b._started && b.isActiveAndEnabled) { b._started = true; Call(b, "Start", null); }
            foreach (Behaviour b in all) if (b && b._started && b.isActiveAndEnabled) Call(b, "Update", null);
            foreach (Behaviour b in all) if (b && !(b is MonoBehaviour) && b.isActiveAndEnabled) Call(b, "Tick", null);
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in all) if (b && b._started && b.isActiveAndEnabled) Call(b, "LateUpdate", null);
            // OnGUI is called once per frame here, whereas Unity may call it several times per
            // frame, once for each GUI event.
            foreach (Behaviour b in all) if (b && b._started && b.isActiveAndEnabled) Call(b, "OnGUI", null);
            RunCoroutines(true);
            RunDestroys();
            _inFrame = false;
            if (_async != null && !_async.isDone)
            {
                // Progress rises in fixed steps of 0.3 per frame and caps at 0.9, then the scene
                // loads at the end of the frame in which allowSceneActivation is true, rather than
                // after real loading time.
                _async.progress = Math.Min(0.9f, _async.progress + 0.3f);
                if (_async.progress >= 0.9f && _async.allowSceneActivation) { _pendingScene = _asyncScene; _async.progress = 1f; _async.isDone = true; }
            }
            if (_pendingScene != null) { string s = _pendingScene; _pendingScene = null; LoadNow(s); }
        }

        // ---- scenes ----
        internal static void LoadScene(string name)
        {
            if (!Scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            if (_inFrame) _pendingScene = name; else LoadNow(name);
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!Scenes.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered.");
            _asyncScene = name;
            return _async = new AsyncOperation();
        }

        static void LoadNow(string name)
        {
            foreach (GameObject root in _roots.ToArray()) DestroyNow(root);
            _roots.Clear(); _behaviours.Clear(); _coroutines.Clear(); _invokes.Clear(); _destroys.Clear();
            SceneName = name;
            Deferred(Scenes[name], new List<GameObject>());
            foreach (GameObject go in _roots.ToArray()) Cloner.FillPlaceholders(go);
            foreach (GameObject go in _roots.ToArray()) if (go) ActivateTree(go);
        }
    }
}
