// Stand-in for the Unity engine's player loop (no Unity class of this name): the host API that registers scenes,
// runs frames (Start/Update/coroutines/Invoke/LateUpdate/OnGUI/destroy) and keeps the registry of live objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class SceneEntry { public int Index; public string Name; public Action Build; }
        sealed class PendingLoad { public int Index; public LoadSceneMode Mode; public AsyncOperation Op; }
        sealed class DestroyEntry { public Object Target; public double Due; }
        sealed class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Due; public float Repeat; public bool Cancelled; }

        static readonly Dictionary<int, SceneEntry> scenes = new Dictionary<int, SceneEntry>();
        static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        static readonly List<Camera> cameras = new List<Camera>();
        static readonly HashSet<object> sorted = new HashSet<object>();   // the lists above that are in scene order
        static long registered;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly List<Object> otherObjects = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> destroyQueue = new List<DestroyEntry>();
        static readonly HashSet<int> loadedScenes = new HashSet<int>();
        static int activeScene = -1;
        static int buildingScene = -1;
        static double fixedAccumulator;
        static bool quitHandled;

        public static bool QuitRequested { get; internal set; }

        /// Folder that Resources.Load reads.
        public static string DataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src", "Data");

        /// Folder returned by Application.persistentDataPath (PlayerPrefs and saves live here).
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "whaling-game-persistent");

        /// What Debug.isDebugBuild answers (a release build by default).
        public static bool IsDebugBuild { get; set; }

        /// Exceptions thrown by scripts' callbacks and coroutines (logged and swallowed as Unity does).
        public static readonly List<Exception> ScriptErrors = new List<Exception>();

        public static event Action BeforeUpdate;

        public static IEnumerable<GameObject> AllGameObjects
        {
            get
            {
                foreach (GameObject go in gameObjects.ToArray())
                    if (!go.isDestroyed && !go.isAsset && !go.transform.root.gameObject.isAsset) yield return go;
            }
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new SceneEntry { Index = buildIndex, Name = name, Build = build };
        }

        /// Calls a message (e.g. "OnApplicationFocus", true) on every behaviour of every active GameObject, as the engine does for application events.
        public static void SendToAll(string methodName, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.isDestroyed && b.gameObject.activeInHierarchy) CallMessage(b, methodName, arg, arg != null);
        }

        /// A GameObject that is an asset (like a prefab): never active in the scene, kept across loads, only a source for Instantiate.
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.isDestroyed && go.transform.parent == null) DestroyNow(go);
            foreach (ScriptableObject so in scriptableObjects.ToArray()) DestroyNow(so);
            foreach (Object o in otherObjects.ToArray()) o.isDestroyed = true;
            foreach (Coroutine c in coroutines) c.Stop();
            gameObjects.Clear();
            components.Clear();
            colliders2D.Clear();
            cameras.Clear();
            behaviours.Clear();
            scriptableObjects.Clear();
            otherObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            loadedScenes.Clear();
            activeScene = -1;
            buildingScene = -1;
            fixedAccumulator = 0;
            QuitRequested = false;
            quitHandled = false;
            ScriptErrors.Clear();
            Debug.ErrorCount = 0;
            Debug.WarningCount = 0;
            Resources.ClearCache();
            Time.Reset();
            Input.HostReset();
        }

        public static void Frame()
        {
            Time.Advance();
            Input.HostBeginFrame();
            RunPendingLoads();
            Action before = BeforeUpdate;
            if (before != null) before();
            StartPass();
            FixedPass();
            CallOnStarted("Update");
            ResumeCoroutines(false);
            RunInvokes();
            StartPass();
            CallOnStarted("LateUpdate");
            GUI.HostBeginOnGUI();
            // OnGUI runs once per frame here. Unity calls it several times per frame, once for
            // each GUI event such as Layout and Repaint.
            try { CallOnStarted("OnGUI"); }
            finally { GUI.HostEndOnGUI(); }
            ResumeCoroutines(true);
            FlushDestroyQueue();
            if (QuitRequested && !quitHandled)
            {
                quitHandled = true;
                foreach (MonoBehaviour b in behaviours.ToArray())
                    if (!b.isDestroyed) CallMessage(b, "OnApplicationQuit", null, false);
                PlayerPrefs.Save();
            }
            Input.HostEndFrame();
        }

        // ---------------- registry ----------------

        internal static int ActiveSceneIndex { get { return buildingScene >= 0 ? buildingScene : activeScene; } }
        internal static int CurrentActiveScene { get { return activeScene; } }
        internal static bool IsSceneLoaded(int index) { return loadedScenes.Contains(index); }

        internal static string SceneName(int index)
        {
            SceneEntry e;
            return scenes.TryGetValue(index, out e) ? e.Name : "";
        }

        internal static int SceneIndexByName(string name)
        {
            foreach (SceneEntry e in scenes.Values)
                if (e.Name == name || Path.GetFileNameWithoutExtension(e.Name) == name) return e.Index;
            return -1;
        }

        internal static int SceneCountInBuild { get { return scenes.Count; } }

        internal static void Register(GameObject go) { go.registration = registered++; gameObjects.Add(go); }

        internal static void Register(ScriptableObject so) { scriptableObjects.Add(so); }

        internal static void RegisterAsset(Object o) { otherObjects.Add(o); }

        internal static void RegisterComponent(Component c)
        {
            components.Add(c);
            Collider2D collider = c as Collider2D;
            if (collider != null) { colliders2D.Add(collider); sorted.Remove(colliders2D); }
            if (c is Camera) { cameras.Add((Camera)c); sorted.Remove(cameras); }
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null) behaviours.Add(b);
        }

        /// The 2D colliders of live scene objects, in the order of their objects (as AllGameObjects lists them) and components.
        internal static List<Collider2D> SceneColliders2D() { return InSceneOrder(colliders2D); }

        /// The cameras of live scene objects, in the same order.
        internal static List<Camera> SceneCameras() { return InSceneOrder(cameras); }

        static List<T> InSceneOrder<T>(List<T> list) where T : Component
        {
            // Kept sorted: a component added to an older object goes before the newer objects' ones.
            if (!sorted.Contains(list))
            {
                list.Sort((a, b) => a.gameObject.registration != b.gameObject.registration
                    ? a.gameObject.registration.CompareTo(b.gameObject.registration)
                    : a.gameObject.components.IndexOf(a).CompareTo(b.gameObject.components.IndexOf(b)));
                sorted.Add(list);
            }
            return list.FindAll(c => !c.isDestroyed && !c.gameObject.isDestroyed && !c.gameObject.isAsset && !c.transform.root.gameObject.isAsset);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.isDestroyed) yield return go;
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in gameObjects)
            {
                if (go.isDestroyed || go.transform.parent != null) continue;
                if (go.transform == t) return i;
                i++;
            }
            return -1;
        }

        internal static List<GameObject> RootObjects(int sceneIndex)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in gameObjects)
                if (!go.isDestroyed && !go.isAsset && go.transform.parent == null && go.sceneIndex == sceneIndex) list.Add(go);
            return list;
        }

        /// Objects of a type: GameObjects, components, ScriptableObjects; all=false keeps active GameObjects' ones only.
        internal static IEnumerable<Object> EnumerateObjects(Type type, bool all)
        {
            // Index loops: the lists only grow while this runs (removal happens in Compact, between passes).
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    GameObject go = gameObjects[i];
                    if (!go.isDestroyed && (all || go.activeInHierarchy)) yield return go;
                }
            }
            if (typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)) || type.IsInterface)
            {
                for (int i = 0; i < components.Count; i++)
                {
                    Component c = components[i];
                    if (!c.isDestroyed && type.IsInstanceOfType(c) && (all || c.gameObject.activeInHierarchy)) yield return c;
                }
            }
            for (int i = 0; i < scriptableObjects.Count; i++)
            {
                ScriptableObject so = scriptableObjects[i];
                if (!so.isDestroyed && type.IsInstanceOfType(so)) yield return so;
            }
            if (all)
            {
                for (int i = 0; i < otherObjects.Count; i++)
                {
                    Object o = otherObjects[i];
                    if (!o.isDestroyed && type.IsInstanceOfType(o)) yield return o;
                }
            }
        }

        static void Compact()
        {
            gameObjects.RemoveAll(o => o.isDestroyed);
            components.RemoveAll(o => o.isDestroyed);
            colliders2D.RemoveAll(o => o.isDestroyed);
            cameras.RemoveAll(o => o.isDestroyed);
            behaviours.RemoveAll(o => o.isDestroyed);
            scriptableObjects.RemoveAll(o => o.isDestroyed);
            otherObjects.RemoveAll(o => o.isDestroyed);
            coroutines.RemoveAll(c => c.Done);
            invokes.RemoveAll(i => i.Cancelled || i.Owner.isDestroyed);
        }

        // ---------------- activation (Awake / OnEnable / OnDisable) ----------------

        internal static void SyncHierarchy(GameObject go)
        {
            if (go.isDestroyed) return;
            foreach (Component c in go.components.ToArray()) SyncComponent(c);
            foreach (Transform child in go.transform.ChildList.ToArray()) SyncHierarchy(child.gameObject);
        }

        internal static void SyncComponent(Component c)
        {
            // While a scene is built, Awake and OnEnable wait until all its objects exist and hold
            // the values the scene set, as in a scene load.
            if (c.isDestroyed || buildingScene >= 0) return;
            GameObject go = c.gameObject;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.awoken && go.activeInHierarchy)
            {
                c.awoken = true;
                if (mb != null) CallMessage(mb, "Awake", null, false);
            }
            if (c.isDestroyed) return;
            bool active = go.activeInHierarchy;
            Behaviour b = c as Behaviour;
            bool shouldBeEnabled = active && c.awoken && (b == null || b.enabled);
            if (shouldBeEnabled && !c.enabledCalled)
            {
                c.enabledCalled = true;
                if (mb != null) CallMessage(mb, "OnEnable", null, false);
            }
            else if (!shouldBeEnabled && c.enabledCalled)
            {
                c.enabledCalled = false;
                if (mb != null) CallMessage(mb, "OnDisable", null, false);
                if (mb != null && !go.activeInHierarchy) StopCoroutines(mb, x => true);
            }
        }

        internal static IEnumerable<Type> RequiredComponents(Type t)
        {
            foreach (object a in t.GetCustomAttributes(true))
            {
                if (a.GetType().Name != "RequireComponent") continue;
                foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.FieldType != typeof(Type)) continue;
                    Type req = f.GetValue(a) as Type;
                    if (req != null) yield return req;
                }
            }
        }

        // ---------------- frame passes ----------------

        static void StartPass()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                // A behaviour destroyed before its first frame gets no Start, as in the engine.
                if (b.started || b.isDestroyed || b.destroyPending || !b.enabledCalled) continue;
                b.started = true;
                CallMessage(b, "Start", null, false);
            }
        }

        static void FixedPass()
        {
            if (Time.fixedDeltaTime <= 0f) return;
            fixedAccumulator += Time.fixedStep * (double)Time.timeScale;
            int steps = 0;
            while (fixedAccumulator + 1e-7 >= Time.fixedDeltaTime && steps < 10)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.FixedTimeNow += Time.fixedDeltaTime;
                steps++;
                Time.InFixedUpdate = true;
                try
                {
                    CallOnStarted("FixedUpdate");
                    if (Physics2D.autoSimulation) Physics2D.Simulate(Time.fixedDeltaTime);
                }
                finally { Time.InFixedUpdate = false; }
            }
            // After ten catch-up steps the leftover time is dropped. Unity limits catch-up by
            // Time.maximumDeltaTime rather than by a step count.
            if (steps == 10) fixedAccumulator = 0;
        }

        static void CallOnStarted(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!b.started || b.isDestroyed || !b.enabledCalled) continue;
                CallMessage(b, message, null, false);
            }
        }

        // ---------------- messages by reflection ----------------

        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] FindMethods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                methodCache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition())) continue; // overridden lower down
                    list.Add(m);
                }
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        static MethodInfo PickMethod(Type type, string name, object arg, bool hasArg)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in FindMethods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (zero == null) zero = m; }
                else if (one == null)
                {
                    Type pt = ps[0].ParameterType;
                    if (arg == null ? (!pt.IsValueType || !hasArg) : pt.IsInstanceOfType(arg)) one = m;
                }
            }
            if (hasArg) return one ?? zero;
            return zero ?? one;
        }

        /// Calls a message on a behaviour; an IEnumerator result is started as a coroutine. False if no such method.
        internal static bool CallMessage(object target, string name, object arg, bool hasArg)
        {
            MethodInfo m = PickMethod(target.GetType(), name, arg, hasArg);
            if (m == null) return false;
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                object a = arg;
                if (a == null && ps[0].ParameterType.IsValueType) a = Activator.CreateInstance(ps[0].ParameterType);
                args = new object[] { a };
            }
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportScriptError(e.InnerException ?? e);
                return true;
            }
            catch (Exception e)
            {
                ReportScriptError(e);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null && !mb.isDestroyed && mb.gameObject.activeInHierarchy)
                StartCoroutine(mb, routine, name);
            return true;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = PickMethod(target.GetType(), name, arg, arg != null);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
            try
            {
                return (IEnumerator)m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ReportScriptError(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            if (go.isDestroyed || !go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                received |= CallMessage(mb, name, value, value != null);
            }
            return received;
        }

        internal static void ReportScriptError(Exception e)
        {
            ScriptErrors.Add(e);
            Debug.LogException(e);
        }

        // ---------------- coroutines ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Owner == (object)owner && !c.Done && match(c)) c.Stop();
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner.isDestroyed) { c.Stop(); continue; }
                if (endOfFrame ? c.Kind == Coroutine.WaitKind.EndOfFrame : c.Ready()) c.Step();
            }
            coroutines.RemoveAll(c => c.Done);
        }

        // ---------------- Invoke ----------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.TimeNow + delay, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method)) return true;
            return false;
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.Cancelled || e.Owner.isDestroyed) { e.Cancelled = true; continue; }
                if (Time.TimeNow + 1e-6 < e.Due) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat;
                else e.Cancelled = true;
                if (!CallMessage(e.Owner, e.Method, null, false))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
            invokes.RemoveAll(i => i.Cancelled);
        }

        // ---------------- destruction ----------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                if (obj.destroyPending) return;
                obj.destroyPending = true;
            }
            destroyQueue.Add(new DestroyEntry { Target = obj, Due = delay <= 0f ? double.NegativeInfinity : Time.TimeNow + delay });
        }

        static void FlushDestroyQueue()
        {
            for (int round = 0; round < 10 && destroyQueue.Count > 0; round++)
            {
                List<DestroyEntry> due = destroyQueue.FindAll(e => Time.TimeNow + 1e-6 >= e.Due);
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(e => due.Contains(e));
                foreach (DestroyEntry e in due)
                    if (!e.Target.isDestroyed) DestroyNow(e.Target);
            }
            Compact();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Transform tr = obj as Transform;
            if (tr != null)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                obj.destroyPending = false;
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c.enabledCalled)
                {
                    c.enabledCalled = false;
                    if (c is MonoBehaviour) CallMessage(c, "OnDisable", null, false);
                }
                if (c.awoken && c is MonoBehaviour) CallMessage(c, "OnDestroy", null, false);
                MarkComponentDestroyed(c);
                if (c.gameObject != null) c.gameObject.DetachComponent(c);
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                CallMessage(so, "OnDisable", null, false);
                CallMessage(so, "OnDestroy", null, false);
            }
            obj.isDestroyed = true;
        }

        static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c.isDestroyed || !c.enabledCalled) continue;
                    c.enabledCalled = false;
                    if (c is MonoBehaviour) CallMessage(c, "OnDisable", null, false);
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                    if (!c.isDestroyed && c.awoken && c is MonoBehaviour) CallMessage(c, "OnDestroy", null, false);
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components) MarkComponentDestroyed(c);
                go.isDestroyed = true;
            }
            Transform p = root.transform.parent;
            if (p != null) p.ChildList.Remove(root.transform);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.ChildList) Collect(child.gameObject, into);
        }

        static void MarkComponentDestroyed(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                CancelInvokes(mb, null);
            }
            c.isDestroyed = true;
        }

        // ---------------- scenes ----------------

        internal static AsyncOperation RequestLoad(int index, LoadSceneMode mode)
        {
            if (index < 0) return null;
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            PendingLoad p = new PendingLoad { Index = index, Mode = mode, Op = new AsyncOperation() };
            pendingLoads.Add(p);
            return p.Op;
        }

        static void RunPendingLoads()
        {
            // Every queued request, from a plain or an async load, is built whole at the start of
            // the next Frame. Unity may spread LoadSceneAsync over several frames and holds
            // activation while allowSceneActivation is false.
            while (pendingLoads.Count > 0)
            {
                PendingLoad p = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(p);
            }
        }

        static void LoadNow(PendingLoad p)
        {
            SceneEntry entry = scenes[p.Index];
            if (p.Mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (go.isDestroyed || go.isAsset || go.transform.parent != null || go.dontDestroyOnLoad) continue;
                    DestroyNow(go);
                }
                Compact();
                loadedScenes.Clear();
                activeScene = p.Index;
                Time.LevelLoadTime = Time.TimeNow;
            }
            loadedScenes.Add(p.Index);
            buildingScene = p.Index;
            try
            {
                if (entry.Build != null) entry.Build();
            }
            catch (Exception e)
            {
                ReportScriptError(e);
            }
            finally
            {
                buildingScene = -1;
            }
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (go.isAsset || go.transform.parent != null) continue;
                try { SyncHierarchy(go); }
                catch (Exception e) { ReportScriptError(e); }
            }
            p.Op.Complete();
            if (p.Mode == LoadSceneMode.Single)
            {
                foreach (MonoBehaviour b in behaviours.ToArray())
                {
                    if (b.isDestroyed || !b.gameObject.activeInHierarchy) continue;
                    CallMessage(b, "OnLevelWasLoaded", p.Index, true);
                }
            }
        }
    }
}
