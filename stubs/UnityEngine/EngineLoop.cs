// Stand-in for the Unity engine's player loop: the frame loop the host drives, message dispatch,
// coroutines, Invoke, deferred destruction and scene loading through builders the host registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class SceneEntry { public int index; public string name; public Action build; }
        class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public float resumeAt;
            public bool endOfFrame;
            public int lastFrame = -1;
            public bool lastInEndPhase;
        }
        class Invocation { public MonoBehaviour owner; public string method; public float at; }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<SceneEntry> _scenes = new List<SceneEntry>();
        static readonly List<Routine> _routines = new List<Routine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> _deferred = new List<Component>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int _deferDepth;
        static SceneEntry _pendingScene;
        static float _fixedAccumulator;
        static bool _inEndPhase;
        internal static int creatingAssets;
        internal static int activeSceneHandle;
        internal static string activeSceneName = "";

        /// <summary>Raised before each frame's Update so the host can feed input.</summary>
        public static event Action BeforeFrame;
        /// <summary>Raised by Reset (and kept by it), for stand-ins holding state between frames: web requests in flight, remote settings.</summary>
        internal static event Action Resetting;

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            _scenes.RemoveAll(s => s.index == buildIndex);
            _scenes.Add(new SceneEntry { index = buildIndex, name = name, build = build });
        }

        /// <summary>Destroys every object and clears the clock, the scenes' state and the pending work (for a fresh start).</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            // An object made by an OnDestroy meanwhile (a singleton asked for) goes in the next pass.
            for (int pass = 0; pass < 3 && _objects.Count > 0; pass++)
                foreach (GameObject go in _objects.ToList()) if (go != null && go.transform.parent == null) go.DestroyNow();
            _objects.Clear(); _routines.Clear(); _invokes.Clear(); _destroyQueue.Clear(); _deferred.Clear();
            _pendingScene = null; _deferDepth = 0; _fixedAccumulator = 0; activeSceneHandle = 0; activeSceneName = "";
            Time.Reset();
            Input.Reset();
            BeforeFrame = null;
            SceneManager.ClearEvents();
        }

        internal static IEnumerable<string> SceneNames() { return _scenes.OrderBy(s => s.index).Select(s => s.name); }

        internal static void RequestScene(int index, string name, bool additive)
        {
            SceneEntry entry = name == null ? _scenes.FirstOrDefault(s => s.index == index) : _scenes.FirstOrDefault(s => s.name == name);
            if (entry == null) { Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (additive) Build(entry, LoadSceneMode.Additive);
            else _pendingScene = entry;
        }

        /// <summary>Loads a registered scene at once, as Unity does with the first scene of the build.</summary>
        public static void LoadSceneNow(int index)
        {
            RequestScene(index, null, false);
            FlushScene();
        }

        static void FlushScene()
        {
            SceneEntry entry = _pendingScene;
            if (entry == null) return;
            _pendingScene = null;
            foreach (GameObject go in _objects.ToList())
                if (go.transform.parent == null && !go._dontDestroy) go.DestroyNow();
            _routines.RemoveAll(r => r.owner._destroyed);
            Build(entry, LoadSceneMode.Single);
        }

        static void Build(SceneEntry entry, LoadSceneMode mode)
        {
            // These are set on additive loads too, so the added scene becomes the active one here;
            // Unity's additive load leaves the active scene unchanged.
            activeSceneHandle = entry.index;
            activeSceneName = entry.name;
            Time.levelLoadTime = Time.time;
            BeginDeferAwake();
            try { entry.build?.Invoke(); }
            finally { EndDeferAwake(); }
            SceneManager.RaiseLoaded(new Scene(entry.index), mode);
        }

        public static void Frame() { Frame(1f / 60f); }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            BeforeFrame?.Invoke();
            Input.BeginFrame();
            RunStarts();
            _fixedAccumulator += Time.deltaTime;
            // This stub doesn't cap the steps by Time.maximumDeltaTime as Unity does: Frame(1f)
            // with a fixedDeltaTime of 0.02 runs all 50 FixedUpdate calls in that one frame.
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Broadcast("Update");
            RunInvokes();
            ResumeRoutines(false);
            Broadcast("LateUpdate");
            // OnGUI goes out once per frame here; Unity calls it at least twice per frame, for
            // layout and for repaint, and again for each input event.
            Broadcast("OnGUI");
            ResumeRoutines(true);
            RunDestroys();
            FlushScene();
        }

        public static void RunSeconds(float seconds, float frame = 1f / 60f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += frame) Frame(frame);
        }

        /// <summary>Sends OnApplicationQuit and OnApplicationPause/Focus as the device would.</summary>
        public static void Quit() { Broadcast("OnApplicationQuit"); }
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); Broadcast("OnApplicationFocus", !paused); }

        internal static void Register(GameObject go) { _objects.Add(go); }
        internal static void Unregister(GameObject go) { _objects.Remove(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(o => !o._destroyed).ToList(); }

        internal static IEnumerable<Component> Behaviours(GameObject go, bool deep)
        {
            foreach (Component c in go.components.ToList()) yield return c;
            if (deep) foreach (Transform child in go.transform.Children().ToList()) foreach (Component c in Behaviours(child.gameObject, true)) yield return c;
        }

        internal static void BeginDeferAwake() { _deferDepth++; }
        internal static void EndDeferAwake()
        {
            if (--_deferDepth > 0) return;
            var list = _deferred.ToList();
            _deferred.Clear();
            foreach (Component c in list) if (!c._destroyed && c.gameObject.activeInHierarchy) Activated(c);
        }

        internal static void Activated(Component c)
        {
            if (_deferDepth > 0) { if (!_deferred.Contains(c)) _deferred.Add(c); return; }
            if (!c._awoken)
            {
                c._awoken = true;
                SendMessageTo(c, "Awake");
                if (c._destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (c.isEnabledForMessages) SendMessageTo(c, "OnEnable");
        }

        internal static void Deactivated(Component c)
        {
            if (c._awoken && c.isEnabledForMessages) SendMessageTo(c, "OnDisable");
            _routines.RemoveAll(r => r.owner == (object)c);
        }

        /// <summary>
        /// Makes a change that may activate or deactivate part of go's hierarchy (SetActive, SetParent):
        /// components active before and not after get OnDisable, those active after and not before get
        /// Awake/OnEnable.
        /// </summary>
        internal static void ChangeActive(GameObject go, Action change)
        {
            var before = new HashSet<Component>(Behaviours(go, true).Where(c => c.gameObject.activeInHierarchy));
            change();
            foreach (Component c in before) if (!c.gameObject.activeInHierarchy) Deactivated(c);
            foreach (Component c in Behaviours(go, true).ToList())
                if (c.gameObject.activeInHierarchy && !before.Contains(c)) Activated(c);
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            Dictionary<string, MethodInfo> table;
            if (!_methods.TryGetValue(type, out table)) _methods[type] = table = new Dictionary<string, MethodInfo>();
            string key = name + "/" + args;
            MethodInfo found;
            if (table.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition);
            return table[key] = found;
        }

        internal static object InvokeMethod(object target, string name, object value)
        {
            MethodInfo m = FindMethod(target.GetType(), name, value == null ? 0 : 1) ?? FindMethod(target.GetType(), name, value == null ? 1 : 0);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        /// <summary>Calls the named method (any visibility, base classes included); true if there was one.</summary>
        internal static bool SendMessageTo(object target, string name, object value = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name, 1);
            MethodInfo m0 = FindMethod(target.GetType(), name, 0);
            if (m == null && m0 == null) return false;
            object result;
            try { result = m != null && (value != null || m0 == null) ? m.Invoke(target, new[] { value }) : m0.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return true; }
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            return true;
        }

        static void Broadcast(string message, object value = null)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour mb && mb.enabled && !mb._destroyed && mb._started && go.activeInHierarchy)
                        SendMessageTo(mb, message, value);
            }
        }

        static void RunStarts()
        {
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour mb && !mb._started && mb._awoken && mb.enabled && !mb._destroyed && go.activeInHierarchy)
                    {
                        mb._started = true;
                        SendMessageTo(mb, "Start");
                    }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var r = new Routine { owner = owner, handle = new Coroutine() };
            r.handle.routine = routine;
            r.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                r.handle.done = true;
                return r.handle;
            }
            _routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object which)
        {
            // A string stops any of the owner's routines whose iterator type name holds the method
            // name in angle brackets, however it was started; Unity's StopCoroutine(string) stops
            // only coroutines started with that string.
            foreach (Routine r in _routines.Where(r => r.owner == (object)owner && (r.handle == which || r.handle.routine == which ||
                         (which is string s && r.handle.routine.GetType().Name.Contains("<" + s + ">")))).ToList())
            { r.handle.done = true; _routines.Remove(r); }
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Routine r in _routines.Where(r => r.owner == (object)owner).ToList()) { r.handle.done = true; _routines.Remove(r); }
            _invokes.RemoveAll(i => i.owner == (object)owner);
        }

        static bool Ready(Routine r, bool endOfFrame)
        {
            if (r.endOfFrame != endOfFrame) return false;
            object w = r.waitingOn;
            if (r.lastFrame == Time.frameCount && (!endOfFrame || r.lastInEndPhase)) return false;
            if (w == null) return Time.time >= r.resumeAt;
            if (w is Coroutine c) return c.done;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        static void ResumeRoutines(bool endOfFrame)
        {
            foreach (Routine r in _routines.ToList())
            {
                if (!_routines.Contains(r)) continue;
                if (r.owner._destroyed || !r.owner.gameObject.activeInHierarchy) { _routines.Remove(r); r.handle.done = true; continue; }
                if (Ready(r, endOfFrame)) { _inEndPhase = endOfFrame; Step(r); _inEndPhase = false; }
            }
        }

        static void Step(Routine r)
        {
            r.lastFrame = Time.frameCount;
            r.lastInEndPhase = _inEndPhase;
            r.endOfFrame = false;
            r.waitingOn = null;
            r.resumeAt = 0;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); break; }
                if (!_routines.Contains(r)) return;
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) r.resumeAt = Time.time + ws.seconds;
                else if (y is WaitForEndOfFrame) r.endOfFrame = true;
                else if (y is Coroutine || y is CustomYieldInstruction || y is AsyncOperation) r.waitingOn = y;
                else r.resumeAt = 0;
                return;
            }
            r.handle.done = true;
            _routines.Remove(r);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            _invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time });
        }

        static void RunInvokes()
        {
            foreach (Invocation i in _invokes.ToList())
            {
                if (i.at > Time.time || !_invokes.Contains(i)) continue;
                if (i.owner._destroyed) { _invokes.Remove(i); continue; }
                _invokes.Remove(i);
                InvokeMethod(i.owner, i.method, null);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (var pair in _destroyQueue.ToList())
            {
                if (pair.Value > Time.time) continue;
                _destroyQueue.Remove(pair);
                // A Transform in the queue is dropped silently; Unity refuses to destroy a
                // Transform and logs an error.
                if (!(pair.Key is Transform)) pair.Key.DestroyNow();
            }
        }
    }
}
