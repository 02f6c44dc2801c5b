// Part of the stand-in for the Unity engine: the runtime (frame loop, lifecycle, coroutines, scenes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal readonly string name;
        internal bool loaded = true;
        internal SceneData(string name) { this.name = name; }
    }

    public static class Engine
    {
        internal static GameObject s_constructingFor;
        internal static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        internal static readonly List<Component> s_components = new List<Component>();
        static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> s_loaded = new List<SceneData>();
        static readonly List<(string name, LoadSceneMode mode)> s_pendingLoads = new List<(string, LoadSceneMode)>();
        static readonly List<(SceneData scene, AsyncOperation op)> s_pendingUnloads = new List<(SceneData, AsyncOperation)>();
        internal static readonly SceneData s_dontDestroyScene = new SceneData("DontDestroyOnLoad");
        static readonly Dictionary<string, Object> s_resources = new Dictionary<string, Object>();
        static readonly List<Object> s_pendingDestroy = new List<Object>();
        static readonly List<(Object obj, double due)> s_delayedDestroy = new List<(Object, double)>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static bool s_building;
        static SceneData s_buildScene;
        static bool s_removeDestroyed;

        internal static int s_frame;
        internal static double s_time;
        internal static float s_deltaTime;
        static double s_fixedAccum;
        internal const float FixedStep = 0.02f;

        internal static Vector3 s_mousePosition;
        internal static bool s_mouseHeld, s_mouseDown, s_mouseUp;

        sealed class InvokeEntry { internal MonoBehaviour owner; internal string name; internal double due; }

        public static System.IO.TextWriter Output { get; set; } = Console.Out;

        internal static void WriteLine(string line) => Output.WriteLine(line);
        internal static void Log(object message) => WriteLine("log: " + message);
        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Log(e.ToString());
        }

        // ---------- Engine API ----------
        public static void RegisterScene(string name, Action build) => s_sceneBuilders[name] = build;
        public static void RegisterResource(string name, Object asset) => s_resources[name] = asset;
        internal static Object LoadResource(string name) => name != null && s_resources.TryGetValue(name, out Object o) && !Object.IsNull(o) ? o : null;

        public static void PressMouse(Vector3 screenPosition) { s_mousePosition = screenPosition; s_mouseHeld = true; s_mouseDown = true; }
        public static void MoveMouse(Vector3 screenPosition) { s_mousePosition = screenPosition; }
        public static void ReleaseMouse() { if (s_mouseHeld) s_mouseUp = true; s_mouseHeld = false; }

        public static void SetFocus(bool focus)
        {
            foreach (Component c in s_components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && mb._awoken) Send(mb, "OnApplicationFocus", focus);
        }

        public static void Step(float deltaTime)
        {
            s_frame++;
            s_deltaTime = deltaTime;
            s_time += deltaTime;

            // (1) scene loads
            ProcessSceneLoads();

            // (2) Start for new components
            foreach (Component c in s_components.ToArray())
                if (c is MonoBehaviour mb && !mb._started && mb._awoken && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    object r = Call(mb, "Start");
                    if (r is IEnumerator e && mb.isActiveAndEnabled) StartCoroutine(mb, e);
                }

            // (3) fixed steps
            s_fixedAccum += deltaTime;
            // Unity caps catch-up with its maximum allowed timestep, but this loop runs as many
            // fixed steps as the accumulated time covers, so a deltaTime of 0.1 gives five
            // FixedUpdate and Physics.Step passes in one frame.
            while (s_fixedAccum >= FixedStep - 1e-6)
            {
                s_fixedAccum -= FixedStep;
                s_deltaTime = FixedStep;
                SendToAll("FixedUpdate");
                try { Physics.Step(FixedStep); } catch (Exception e) { LogException(e); }
            }
            s_deltaTime = deltaTime;

            // (4) Update
            SendToAll("Update");

            // (5) coroutines and invokes
            RunCoroutines();
            RunInvokes();

            // (6) LateUpdate
            SendToAll("LateUpdate");

            // (7) end-of-frame destroys and unloads
            ProcessDestroys();
            ProcessUnloads();
            if (s_removeDestroyed) RemoveDestroyed();

            // (8) one-frame input flags
            s_mouseDown = false;
            s_mouseUp = false;
        }

        public static void Reset()
        {
            foreach (Component c in s_components) c._destroyed = true;
            foreach (GameObject go in s_gameObjects) go._destroyed = true;
            s_components.Clear();
            s_gameObjects.Clear();
            s_loaded.Clear();
            s_pendingLoads.Clear();
            s_pendingUnloads.Clear();
            s_pendingDestroy.Clear();
            s_delayedDestroy.Clear();
            s_resources.Clear();
            s_sceneBuilders.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_building = false;
            s_buildScene = null;
            s_removeDestroyed = false;
            s_frame = 0;
            s_time = 0;
            s_deltaTime = 0;
            s_fixedAccum = 0;
            s_mousePosition = Vector3.zero;
            s_mouseHeld = s_mouseDown = s_mouseUp = false;
            PlayerPrefs.DeleteAll();
            Application.s_reachability = null;
            Random.ResetState();
        }

        // ---------- registration and lifecycle ----------
        internal static void RegisterGameObject(GameObject go)
        {
            go._scene = s_building ? s_buildScene : (s_loaded.Count > 0 ? s_loaded[0] : null);
            s_gameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c) => s_components.Add(c);

        internal static void ComponentAdded(Component c)
        {
            if (s_building) return;
            FillDefaults(c);
            Refresh(c);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c)
        {
            if (s_building || c._destroyed || c._gameObject == null || c._gameObject._destroyed) return;
            bool active = c._gameObject.activeInHierarchy;
            if (active && !c._awoken)
            {
                c._awoken = true;
                try { c.EngineAwake(); } catch (Exception e) { LogException(e); }
                if (c is MonoBehaviour m) Call(m, "Awake");
                if (c._destroyed || c._gameObject._destroyed) return;
                active = c._gameObject.activeInHierarchy;
            }
            bool should = active && c._awoken && c.IsEnabledSelf;
            if (should && !c._live)
            {
                c._live = true;
                try { c.EngineEnable(); } catch (Exception e) { LogException(e); }
                if (c is MonoBehaviour m) Call(m, "OnEnable");
            }
            else if (!should && c._live)
            {
                c._live = false;
                try { c.EngineDisable(); } catch (Exception e) { LogException(e); }
                if (c is MonoBehaviour m) Call(m, "OnDisable");
            }
            if (!active && c is MonoBehaviour mb) StopEverything(mb);
        }

        static void SendToAll(string message)
        {
            foreach (Component c in s_components.ToArray())
                if (c is MonoBehaviour mb && mb._started && !mb._destroyed && FindMethod(mb.GetType(), message, 0) != null && mb.isActiveAndEnabled)
                    Call(mb, message);
        }

        // ---------- reflection messages ----------
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount) { found = m; break; }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (Exception e) { LogException(e); return null; }
        }

        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m == null) return;
            try { m.Invoke(mb, new[] { arg }); }
            catch (Exception e) { LogException(e); }
        }

        // ---------- serialized defaults ----------
        static readonly Dictionary<Type, List<FieldInfo>> s_serialized = new Dictionary<Type, List<FieldInfo>>();

        internal static void FillDefaults(Component c)
        {
            Type type = c.GetType();
            if (!s_serialized.TryGetValue(type, out List<FieldInfo> fields))
            {
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (f.IsNotSerialized) continue;
                        Type ft = f.FieldType;
                        // Only string, array and List<> fields get defaults here, whereas Unity's
                        // serializer also creates instances of serializable custom classes that
                        // are left null.
                        if (ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
                            fields.Add(f);
                    }
                s_serialized[type] = fields;
            }
            foreach (FieldInfo f in fields)
            {
                if (f.GetValue(c) != null) continue;
                Type ft = f.FieldType;
                object v = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft);
                f.SetValue(c, v);
            }
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner._destroyed || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Log($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _routine = routine };
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co._routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (co._done) return;
            if (!more) { Finish(co); return; }
            object y = co._routine.Current;
            co._waitFrame = s_frame;
            co._resumeTime = 0;
            co._waitFor = null;
            if (y is WaitForSeconds w) co._resumeTime = s_time + w._seconds;
            else if (y is Coroutine inner) co._waitFor = inner;
            else if (y is IEnumerator nested) co._waitFor = StartCoroutine(co._owner, nested);
        }

        static void Finish(Coroutine co)
        {
            co._done = true;
            s_coroutines.Remove(co);
        }

        // Repeats passes so that a coroutine waiting for one that finished this frame goes on in the
        // same frame; each coroutine resumes at most once a frame (Advance sets _waitFrame).
        static void RunCoroutines()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (Coroutine co in s_coroutines.ToArray())
                {
                    if (co._done) continue;
                    MonoBehaviour o = co._owner;
                    if (o._destroyed || o._gameObject == null || !o._gameObject.activeInHierarchy) { Finish(co); continue; }
                    if (s_frame <= co._waitFrame) continue;
                    if (co._resumeTime > 0 && s_time + 1e-6 < co._resumeTime) continue;
                    if (co._waitFor != null && !co._waitFor._done) continue;
                    Advance(co);
                    progress = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co._owner == owner) Finish(co);
        }

        static void StopEverything(MonoBehaviour mb)
        {
            StopAllCoroutines(mb);
            s_invokes.RemoveAll(i => i.owner == mb);
        }

        // ---------- invokes ----------
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay) =>
            s_invokes.Add(new InvokeEntry { owner = owner, name = name, due = s_time + delay });

        internal static void CancelInvoke(MonoBehaviour owner) =>
            s_invokes.RemoveAll(i => i.owner == owner);

        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(i) || s_time + 1e-6 < i.due) continue;
                s_invokes.Remove(i);
                if (i.owner._destroyed) continue;
                if (FindMethod(i.owner.GetType(), i.name, 0) == null)
                    Log($"Trying to Invoke method: {i.owner.GetType().Name}.{i.name} couldn't be called.");
                else Call(i.owner, i.name);
            }
        }

        // ---------- destroying ----------
        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (!s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay <= 0f) QueueDestroy(obj);
            else if (!Object.IsNull(obj)) s_delayedDestroy.Add((obj, s_time + delay));
        }

        static void ProcessDestroys()
        {
            for (int i = 0; i < s_delayedDestroy.Count; i++)
                if (s_time + 1e-6 >= s_delayedDestroy[i].due) { QueueDestroy(s_delayedDestroy[i].obj); s_delayedDestroy.RemoveAt(i--); }
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                CollectTree(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray()) Disable(c);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray()) SendDestroy(c);
                go.transform.DetachForDestroy();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components) { c._destroyed = true; if (c is MonoBehaviour mb) StopEverything(mb); }
                    g._destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { Log("Destroying the transform component is not permitted."); return; }
                Disable(c);
                SendDestroy(c);
                c._destroyed = true;
                if (c is MonoBehaviour mb) StopEverything(mb);
                c._gameObject?._components.Remove(c);
            }
            else obj._destroyed = true;
            s_removeDestroyed = true;
        }

        static void Disable(Component c)
        {
            if (!c._live || c._destroyed) return;
            c._live = false;
            try { c.EngineDisable(); } catch (Exception e) { LogException(e); }
            if (c is MonoBehaviour m) Call(m, "OnDisable");
        }

        static void SendDestroy(Component c)
        {
            if (c._destroyed) return;
            try { c.EngineDestroy(); } catch (Exception e) { LogException(e); }
            if (c._awoken && c is MonoBehaviour m) Call(m, "OnDestroy");
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform._children.ToArray()) CollectTree(t._gameObject, list);
        }

        static void RemoveDestroyed()
        {
            s_removeDestroyed = false;
            s_gameObjects.RemoveAll(g => g._destroyed);
            s_components.RemoveAll(c => c._destroyed);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (Object.IsNull(go)) return;
            go.transform.root._gameObject._scene = s_dontDestroyScene;
        }

        // ---------- finding ----------
        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                foreach (GameObject go in s_gameObjects.ToArray())
                    if (!go._destroyed && (includeInactive || go.activeInHierarchy) && go is T t) yield return t;
            if (typeof(T) == typeof(GameObject)) yield break;
            foreach (Component c in s_components.ToArray())
                if (!c._destroyed && c is T t && (includeInactive || c._gameObject.activeInHierarchy)) yield return t;
        }

        // ---------- scenes ----------
        internal static void QueueLoad(string name, LoadSceneMode mode) => s_pendingLoads.Add((name, mode));

        static void ProcessSceneLoads()
        {
            while (s_pendingLoads.Count > 0)
            {
                var (name, mode) = s_pendingLoads[0];
                s_pendingLoads.RemoveAt(0);
                if (!s_sceneBuilders.TryGetValue(name, out Action build))
                {
                    Log($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                    continue;
                }
                if (mode == LoadSceneMode.Single)
                    foreach (SceneData sd in s_loaded.ToArray()) UnloadNow(sd);
                var scene = new SceneData(name);
                s_loaded.Add(scene);
                int first = s_components.Count;
                s_building = true;
                s_buildScene = scene;
                try { build(); }
                catch (Exception e) { LogException(e); }
                finally { s_building = false; s_buildScene = null; }
                var created = s_components.GetRange(first, s_components.Count - first);
                foreach (Component c in created) if (!c._destroyed) FillDefaults(c);
                foreach (Component c in s_components.ToArray()) Refresh(c);
            }
        }

        internal static AsyncOperation QueueUnload(string name)
        {
            SceneData sd = s_loaded.Find(s => s.name == name && s.loaded);
            if (sd == null) { Log("Scene to unload is invalid"); return null; }
            var op = new AsyncOperation();
            s_pendingUnloads.Add((sd, op));
            return op;
        }

        static void ProcessUnloads()
        {
            while (s_pendingUnloads.Count > 0)
            {
                var (sd, op) = s_pendingUnloads[0];
                s_pendingUnloads.RemoveAt(0);
                UnloadNow(sd);
                op.isDone = true;
            }
            ProcessDestroys();
        }

        static void UnloadNow(SceneData sd)
        {
            if (!sd.loaded) return;
            sd.loaded = false;
            s_loaded.Remove(sd);
            foreach (GameObject go in s_gameObjects.ToArray())
                if (!go._destroyed && go.transform._parent == null && go._scene == sd) DestroyNow(go);
        }

    }
}
