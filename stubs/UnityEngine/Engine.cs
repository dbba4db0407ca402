// Not part of the engine's API: the host's handle on this engine stand-in. It runs the frame loop (Start, 2D
// triggers, Update, coroutines, LateUpdate, deferred destroys), scene and asset registration, key presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Hooks for the host and the tests: step frames, register scenes and assets, press keys, reset.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static readonly List<BoxCollider2D> colliders = new List<BoxCollider2D>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<Object>> assets = new Dictionary<string, Func<Object>>();
        internal static readonly Dictionary<string, Object> assetCache = new Dictionary<string, Object>();
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> overlaps = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        /// <summary>Not null while a scene build or Instantiate defers Awake/OnEnable of new components.</summary>
        internal static List<Component> deferred;
        internal static int assetDepth;
        internal static double time, unscaledTime;
        internal static float deltaTime, timeScale = 1f;
        internal static int frameCount;

        /// <summary>What Application.internetReachability reports.</summary>
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Registers the builder that SceneManager.LoadScene(_name) runs to create the scene's objects.</summary>
        public static void RegisterScene(string _name, Action _build) => scenes[_name] = _build;

        /// <summary>Registers an asset for Resources.Load(_path); it is built once, in asset mode, on first load.</summary>
        public static void RegisterAsset(string _path, Func<Object> _build)
        {
            assets[_path] = _build;
            assetCache.Remove(_path);
        }

        /// <summary>Runs _build in asset mode: the objects it creates are prefabs (not live) until instantiated.</summary>
        public static T BuildAsset<T>(Func<T> _build) where T : Object
        {
            assetDepth++;
            try { return _build(); }
            finally { assetDepth--; }
        }

        /// <summary>True while some Ping still waits for its answer.</summary>
        public static bool PingInFlight => Ping.inFlight > 0;

        /// <summary>Makes Input.GetKeyDown(_key) true during the next frame.</summary>
        public static void PressKey(KeyCode _key) => keysPressed.Add(_key);

        /// <summary>Sends OnApplicationPause(_paused) to every live script on an active object.</summary>
        public static void SetApplicationPause(bool _paused)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.go.activeInHierarchy && mb.messages.OnApplicationPause != null)
                    Call(mb, mb.messages.OnApplicationPause, _paused);
        }

        /// <summary>One frame: time, Start calls, 2D triggers, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Step()
        {
            // Each frame advances by exactly 1/targetFrameRate seconds, unlike Unity, where
            // deltaTime is the measured length of the previous frame.
            float dt = 1f / Application.targetFrameRate;
            frameCount++;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            keysDown = keysPressed;
            keysPressed = new HashSet<KeyCode>();
            DeliverStarts();
            // 2D triggers are checked once per frame, just before Update, and only new overlaps
            // are reported. Unity instead runs physics on its fixed timestep, zero or several
            // times a frame, and also sends OnTriggerStay2D and OnTriggerExit2D.
            physics();
            for (int i = 0, n = components.Count; i < n; i++)
                if (components[i] is MonoBehaviour mb && mb.started && mb.enabledState && !mb.destroyed && mb.messages.Update != null)
                    Call(mb, mb.messages.Update);
            resumeRoutines();
            for (int i = 0, n = components.Count; i < n; i++)
                if (components[i] is MonoBehaviour mb && mb.started && mb.enabledState && !mb.destroyed && mb.messages.LateUpdate != null)
                    Call(mb, mb.messages.LateUpdate);
            endOfFrame();
            keysDown.Clear();
        }

        /// <summary>Destroys every object (DontDestroyOnLoad ones too) and clears registrations, caches, time and input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            cameras.Clear();
            colliders.Clear();
            routines.Clear();
            pendingDestroys.Clear();
            pendingStarts.Clear();
            scenes.Clear();
            assets.Clear();
            assetCache.Clear();
            overlaps.Clear();
            keysDown.Clear();
            keysPressed.Clear();
            deferred = null;
            assetDepth = 0;
            time = unscaledTime = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            Application.targetFrameRate = 60;
            InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            QuitRequested = false;
        }

        internal static void LoadScene(string _name)
        {
            if (!scenes.TryGetValue(_name, out Action build))
            {
                Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            // The old scene's objects are destroyed and the new scene is built within this call,
            // unlike Unity's SceneManager.LoadScene, which finishes loading in the next frame.
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.keep) DestroyNow(go);
            deferred = new List<Component>();
            List<Component> mine;
            try { build(); }
            finally
            {
                mine = deferred;
                deferred = null;
            }
            Flush(mine);
        }

        internal static Object LoadAsset(string _path)
        {
            if (assetCache.TryGetValue(_path, out Object cached) && !Object.IsNull(cached)) return cached;
            if (!assets.TryGetValue(_path, out Func<Object> build)) return null;
            Object built = BuildAsset(build);
            assetCache[_path] = built;
            return built;
        }

        #region Lifecycle
        /// <summary>The messages a script type implements, found by name (private and inherited ones included).</summary>
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnTriggerEnter2D;
        }

        private static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Messages MessagesOf(Type _type)
        {
            if (messageCache.TryGetValue(_type, out Messages m)) return m;
            m = new Messages
            {
                Awake = FindMethod(_type, "Awake", 0),
                OnEnable = FindMethod(_type, "OnEnable", 0),
                Start = FindMethod(_type, "Start", 0),
                Update = FindMethod(_type, "Update", 0),
                LateUpdate = FindMethod(_type, "LateUpdate", 0),
                OnDisable = FindMethod(_type, "OnDisable", 0),
                OnDestroy = FindMethod(_type, "OnDestroy", 0),
                OnApplicationPause = FindMethod(_type, "OnApplicationPause", 1),
                OnTriggerEnter2D = FindMethod(_type, "OnTriggerEnter2D", 1),
            };
            messageCache[_type] = m;
            return m;
        }

        /// <summary>The instance method of that name and parameter count on the type or a base class below MonoBehaviour.</summary>
        internal static MethodInfo FindMethod(Type _type, string _name, int _params)
        {
            if (methodCache.TryGetValue((_type, _name, _params), out MethodInfo found)) return found;
            for (Type t = _type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == _name && m.GetParameters().Length == _params && !m.IsGenericMethodDefinition) { found = m; break; }
            methodCache[(_type, _name, _params)] = found;
            return found;
        }

        internal static object Call(MonoBehaviour _mb, MethodInfo _m, params object[] _args)
        {
            try { return _m.Invoke(_mb, _args); }
            catch (TargetInvocationException e) { report(e.InnerException ?? e); }
            catch (Exception e) { report(e); }
            return null;
        }

        private static void report(Exception _e) => Console.Error.WriteLine("[exception] " + _e);

        /// <summary>SendMessage: calls _name on every script of _go that has it.</summary>
        internal static void Send(GameObject _go, string _name, object _value)
        {
            if (Object.IsNull(_go) || (_go.live && !_go.activeInHierarchy)) return;
            foreach (Component c in _go.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m1 = FindMethod(mb.GetType(), _name, 1), m0 = FindMethod(mb.GetType(), _name, 0);
                if (m1 == null && m0 == null) continue;
                if (m1 == null) Call(mb, m0);
                else if (tryConvert(_value, m1.GetParameters()[0].ParameterType, out object arg)) Call(mb, m1, arg);
                else report(new ArgumentException("Failed to call function " + _name + " of class " + mb.GetType().Name + " with a " + _value.GetType().Name));
            }
        }

        private static bool tryConvert(object _value, Type _type, out object _arg)
        {
            _arg = _value;
            if (_value == null) { _arg = _type.IsValueType ? Activator.CreateInstance(_type) : null; return true; }
            // As in the engine, a value is passed only to a parameter of its own type (no float to int).
            return _type.IsInstanceOfType(_value);
        }

        /// <summary>Brings a live component's Awake / OnEnable / OnDisable up to date with its activity.</summary>
        internal static void Refresh(Component _c)
        {
            if (_c.destroyed || _c.pendingInit || !_c.go.live) return;
            MonoBehaviour mb = _c as MonoBehaviour;
            if (!_c.awoken && _c.go.activeInHierarchy)
            {
                _c.awoken = true;
                if (mb?.messages.Awake != null) Call(mb, mb.messages.Awake);
                if (_c.destroyed) return;
            }
            bool active = _c.go.activeInHierarchy;
            bool on = active && (!(_c is Behaviour b) || b.enabledSelf);
            if (on == _c.enabledState) return;
            _c.enabledState = on;
            if (mb == null) return;
            if (on)
            {
                if (!mb.startQueued)
                {
                    mb.startQueued = true;
                    pendingStarts.Add(mb);
                }
                if (mb.messages.OnEnable != null) Call(mb, mb.messages.OnEnable);
            }
            else
            {
                if (!active) StopRoutines(mb);
                if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable);
            }
        }

        internal static void RefreshTree(Transform _t)
        {
            foreach (Component c in _t.go.comps.ToArray()) Refresh(c);
            foreach (Transform child in _t.children.ToArray()) RefreshTree(child);
        }

        /// <summary>Ends a deferral: Awake/OnEnable of the collected components, in creation order.</summary>
        internal static void Flush(List<Component> _list)
        {
            foreach (Component c in _list) c.pendingInit = false;
            foreach (Component c in _list) Refresh(c);
        }

        /// <summary>The Start calls a frame begins with (the host also runs them before a tap, which the next frame's event system takes).</summary>
        public static void DeliverStarts()
        {
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            for (int guard = 0; pendingStarts.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.enabledState)
                    {
                        waiting.Add(mb);
                        continue;
                    }
                    mb.started = true;
                    if (mb.messages.Start != null && Call(mb, mb.messages.Start) is IEnumerator routine)
                        StartRoutine(mb, routine, null);
                }
            }
            pendingStarts.AddRange(waiting);
        }
        #endregion

        #region Destroy
        private static void endOfFrame()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                List<Object> due = new List<Object>();
                pendingDestroys.RemoveAll(p =>
                {
                    if (p.at > time + 1e-6) return false;
                    due.Add(p.obj);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            cameras.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyNow(Object _o)
        {
            if (_o.destroyed) return;
            if (_o is GameObject go) destroyTree(go);
            else if (_o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.enabledState)
                    {
                        mb.enabledState = false;
                        if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable);
                    }
                    if (mb.awoken && mb.messages.OnDestroy != null) Call(mb, mb.messages.OnDestroy);
                    StopRoutines(mb);
                }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else _o.destroyed = true;
        }

        private static void destroyTree(GameObject _go)
        {
            List<GameObject> all = new List<GameObject>();
            collect(_go.transform, all);
            Transform root = _go.transform;
            root.parentValue?.children.Remove(root);
            root.parentValue = null;
            foreach (GameObject g in all)
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && mb.enabledState && !mb.destroyed)
                    {
                        mb.enabledState = false;
                        if (mb.messages.OnDisable != null) Call(mb, mb.messages.OnDisable);
                    }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.comps.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.messages.OnDestroy != null) Call(mb, mb.messages.OnDestroy);
                    c.destroyed = true;
                }
                g.destroyed = true;
            }
            foreach (Coroutine co in routines)
                if (co.owner.destroyed) co.done = true;
        }

        private static void collect(Transform _t, List<GameObject> _all)
        {
            _all.Add(_t.go);
            foreach (Transform c in _t.children) collect(c, _all);
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartRoutine(MonoBehaviour _owner, IEnumerator _routine, string _name)
        {
            if (Object.IsNull(_owner) || !_owner.go.live || !_owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner?.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = _owner, methodName = _name };
            co.stack.Push(_routine);
            routines.Add(co);
            advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour _owner)
        {
            foreach (Coroutine co in routines)
                if (co.owner == (object)_owner) co.done = true;
        }

        private static void advance(Coroutine _co)
        {
            _co.lastFrame = frameCount;
            _co.resumeAt = -1;
            _co.waitFor = null;
            while (!_co.done)
            {
                IEnumerator top = _co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    report(e);
                    _co.done = true;
                    return;
                }
                if (_co.done) return;
                if (!more)
                {
                    _co.stack.Pop();
                    if (_co.stack.Count == 0) finish(_co);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    _co.stack.Push(nested);
                    continue;
                }
                if (y is WaitForSeconds w) _co.resumeAt = time + w.seconds;
                else if (y is Coroutine other && !other.done)
                {
                    _co.waitFor = other;
                    other.waiters.Add(_co);
                }
                return;
            }
        }

        private static void finish(Coroutine _co)
        {
            _co.done = true;
            foreach (Coroutine w in _co.waiters.ToArray())
                if (!w.done && w.waitFor == _co && !w.owner.destroyed) advance(w);
        }

        private static void resumeRoutines()
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.waitFor != null || co.lastFrame == frameCount) continue;
                if (co.resumeAt >= 0 && time < co.resumeAt - 1e-6) continue;
                advance(co);
            }
            routines.RemoveAll(c => c.done);
        }
        #endregion

        #region Physics 2D
        private static void physics()
        {
            List<BoxCollider2D> live = new List<BoxCollider2D>();
            List<bool> bodies = new List<bool>();
            foreach (BoxCollider2D c in colliders)
                if (!c.destroyed && c.enabledSelf && c.go.activeInHierarchy)
                {
                    live.Add(c);
                    bodies.Add(hasBody(c.transform));
                }
            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            List<(BoxCollider2D, BoxCollider2D)> entered = new List<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                if (!bodies[i]) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    if (j == i || (bodies[j] && j < i) || live[i].go == live[j].go || !overlap(live[i], live[j])) continue;
                    (BoxCollider2D, BoxCollider2D) pair = i < j ? (live[i], live[j]) : (live[j], live[i]);
                    now.Add(pair);
                    if (!overlaps.Contains(pair)) entered.Add(pair);
                }
            }
            overlaps = now;
            foreach ((BoxCollider2D a, BoxCollider2D b) in entered)
            {
                trigger(a.go, b);
                trigger(b.go, a);
            }
        }

        private static bool hasBody(Transform _t)
        {
            for (; _t != null; _t = _t.parentValue)
                if (_t.go.GetComponent<Rigidbody2D>() != null) return true;
            return false;
        }

        private static bool overlap(BoxCollider2D _a, BoxCollider2D _b)
        {
            // The boxes are compared as axis-aligned rectangles built from position, lossyScale
            // and size, ignoring rotation and any collider offset, which Unity's BoxCollider2D
            // takes into account. Edges closer than 0.001 are not counted as overlapping.
            Vector3 pa = _a.transform.position, pb = _b.transform.position, sa = _a.transform.lossyScale, sb = _b.transform.lossyScale;
            float hx = (Math.Abs(_a.size.x * sa.x) + Math.Abs(_b.size.x * sb.x)) / 2f;
            float hy = (Math.Abs(_a.size.y * sa.y) + Math.Abs(_b.size.y * sb.y)) / 2f;
            return Math.Abs(pa.x - pb.x) < hx - 1e-3f && Math.Abs(pa.y - pb.y) < hy - 1e-3f;
        }

        private static void trigger(GameObject _go, Collider2D _other)
        {
            if (_go.destroyed || !_go.activeInHierarchy) return;
            foreach (Component c in _go.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.messages.OnTriggerEnter2D != null)
                    Call(mb, mb.messages.OnTriggerEnter2D, _other);
        }
        #endregion
    }
}
