// Stand-in for the Unity player loop: the frame loop (UnityEngine.Engine, driven by the host), Time,
// coroutines and yield instructions, AsyncOperation, the deep copy behind Object.Instantiate, and
// UnityEngine.SceneManagement (scenes are registered by the host and built in code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Timer { public string method; public double at; public float repeat; }
        internal const int DontDestroyScene = -2;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int active = -1;
        internal static int LoadingScene => active;
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static (int index, AsyncOperation op)? pending;
        static readonly List<(Object o, double at)> destroyQueue = new List<(Object, double)>();
        static bool suspend;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static event Action FrameStarted, FrameEnded;
        public static IEnumerable<GameObject> Roots => objects.Where(g => g.transform.parentT == null).ToList();
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
        public static void Boot(int buildIndex) => Load(buildIndex);
        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }

        // Marks a GameObject tree as an asset (a prefab): out of the scene, no messages, not found;
        // its clones are live. Build it while a scene is being built, or inactive; it is made active.
        public static GameObject Prefab(GameObject go) { MakeAsset(go); go.self = true; return go; }
        internal static void MakeAsset(GameObject go)
        {
            foreach (var g in go.Subtree) g.asset = true;
            objects.RemoveAll(g => g.asset);
        }

        internal static string SceneName(int id) => id == DontDestroyScene ? "DontDestroyOnLoad" : scenes.TryGetValue(id, out var s) ? s.name : null;
        internal static int SceneCount => scenes.Count;

        static void Load(int index)
        {
            if (!scenes.TryGetValue(index, out var s)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded"); return; }
            foreach (var g in objects.Where(g => g.transform.parentT == null && g.sceneId != DontDestroyScene).ToList()) DestroyNow(g);
            active = index;
            Time.levelLoad = Time.t;
            suspend = true;
            try { s.build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { suspend = false; }
            foreach (var g in objects.Where(g => g.sceneId == index).ToList()) foreach (var c in g.comps.ToList()) Refresh(c);
            try { SceneManager.Loaded(new Scene(index)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void Frame()
        {
            Time.frameCount++;
            FrameStarted?.Invoke();
            if (pending is var (index, op))
            {
                if (op == null || op.allowSceneActivation) { pending = null; Load(index); op?.Finish(); }
                else op.progress = 0.9f;
            }
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in Behaviours())
                    if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                    {
                        mb.started = again = true;
                        if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                    }
            }
            var list = Behaviours().Where(b => b.started).ToList();
            // FixedUpdate runs exactly once per frame here, even with timeScale 0. Unity runs it
            // zero or more times a frame, as scaled time builds up in fixedDeltaTime steps.
            foreach (var mb in list) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
            Physics.Step();
            foreach (var mb in list) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
            Resume(false);
            foreach (var mb in Behaviours())
                foreach (var t in mb.invokes.Where(t => t.at <= Time.t + 1e-6).ToList())
                {
                    if (mb.destroyed || !mb.invokes.Contains(t)) continue;
                    if (t.repeat > 0) t.at += t.repeat; else mb.invokes.Remove(t);
                    Call(mb, t.method, null, false);
                }
            foreach (var mb in list) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            Resume(true);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.t + 1e-6).ToList()) { destroyQueue.Remove(d); DestroyNow(d.o); }
            FrameEnded?.Invoke();
            Time.t += Time.deltaTime;
            Time.ut += Time.unscaledDeltaTime;
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList();

        static void Resume(bool endOfFrame)
        {
            var all = Behaviours();
            foreach (var mb in all) mb.routines.RemoveAll(c => c.done);
            foreach (var c in all.SelectMany(b => b.routines).ToList())
                if (!c.done && c.endOfFrame == endOfFrame && c.frame < Time.frameCount + (endOfFrame ? 1 : 0) && (c.wait == null || c.wait())) Step(c);
        }

        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack[c.stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); }
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.RemoveAt(c.stack.Count - 1);
                    if (c.stack.Count == 0) { c.done = true; c.owner.routines.Remove(c); }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2) { c.stack.Add(e2); continue; }
                c.frame = Time.frameCount;
                c.endOfFrame = y is WaitForEndOfFrame;
                double at = Time.t + (y as WaitForSeconds)?.seconds ?? 0, rt = Time.ut + (y as WaitForSecondsRealtime)?.seconds ?? 0;
                c.wait = y switch
                {
                    WaitForSeconds _ => () => Time.t >= at - 1e-6,
                    WaitForSecondsRealtime _ => () => Time.ut >= rt - 1e-6,
                    Coroutine o => () => o.done,
                    AsyncOperation op => () => op.isDone,
                    _ => null
                };
                return;
            }
        }

        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        // Calls a message; exceptions are logged as the engine does. Returns what the method returned.
        internal static object Send(MonoBehaviour mb, string name) => Call(mb, name, null, false);
        internal static object Call(MonoBehaviour mb, string name, object arg, bool require)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) { if (require) Debug.LogError("Method " + name + " not found on " + mb.GetType().Name); return null; }
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            catch (ArgumentException e) { Debug.LogException(e); return null; }
        }
        internal static bool Message(MonoBehaviour mb, string name, object arg)
        {
            if (Method(mb.GetType(), name) == null) return false;
            Call(mb, name, arg, false);
            return true;
        }

        internal static void Refresh(Component c)
        {
            if (suspend || !(c is MonoBehaviour mb) || mb.destroyed || mb.gameObject == null) return;
            bool act = mb.gameObject.activeInHierarchy;
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed) return;
                act = mb.gameObject.activeInHierarchy;
            }
            bool want = act && mb.enabled;
            if (want != mb.onEnabled) { mb.onEnabled = want; Send(mb, want ? "OnEnable" : "OnDisable"); }
            if (!act) mb.StopAllCoroutines();
        }
        internal static void RefreshTree(GameObject go)
        {
            foreach (var g in go.Subtree.ToList()) foreach (var c in g.comps.ToList()) Refresh(c);
        }

        internal static void QueueDestroy(Object o, float t) { if (!(o is null)) destroyQueue.Add((o, Time.t + t)); }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                var tree = go.Subtree.ToList();
                var mbs = tree.SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in mbs) Disable(mb);
                foreach (var mb in mbs) Kill(mb);
                go.transform.parentT?.children.Remove(go.transform);
                foreach (var g in tree) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
                objects.RemoveAll(g => g.destroyed);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) { Disable(mb); Kill(mb); }
                c.gameObject?.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
        static void Disable(MonoBehaviour mb) { if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); } }
        static void Kill(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            mb.invokes.Clear();
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        internal static void Quit()
        {
            QuitRequested = true;
            foreach (var mb in Behaviours()) Send(mb, "OnApplicationQuit");
        }
    }

    public static class Time
    {
        internal static double t, ut, levelLoad;
        /// <summary>
        /// Any value is accepted here, while Unity logs an error for a value outside 0 to 100.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This is fixed at 1/60 s and read-only here. In Unity it can be set and defaults to 0.02
        /// s.
        /// </summary>
        public static float fixedDeltaTime => 1f / 60f;
        /// <summary>
        /// Each frame lasts a fixed 1/60 s here, so unscaled time and realtimeSinceStartup count
        /// frames rather than following the real clock as in Unity.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60f;
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static float realtimeSinceStartup => (float)ut;
        public static float timeSinceLevelLoad => (float)(t - levelLoad);
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly List<IEnumerator> stack = new List<IEnumerator>();
        internal bool done, endOfFrame;
        internal int frame;
        internal Func<bool> wait;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Add(routine); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { isDone = true; progress = 1f; }
    }

    static class Cloner
    {
        static readonly Assembly StubAsm = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? place)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var o = original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(src, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            root.name = src.name + "(Clone)";
            var rt = root.transform;
            if (parent != null) { rt.parentT = parent; parent.children.Add(rt); }
            if (place is var (pos, rot)) { rt.position = pos; rt.rotation = rot; }
            else if (parent != null && worldStays) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
            if (parent != null && parent.gameObject.asset) Engine.MakeAsset(root);
            Engine.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.self = src.self;
            if (src.transform.GetType() != typeof(Transform)) go.ReplaceTransform((Transform)Activator.CreateInstance(src.transform.GetType(), true));
            go.transform.CopyLocal(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.comps.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.comps.Add(n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children)
            {
                var t = CopyTree(ch.gameObject, map).transform;
                t.parentT = go.transform;
                go.transform.children.Add(t);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst).enabledRaw = b.enabled;
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                && t != typeof(Component) && t != typeof(Transform) && t != typeof(Object); t = t.BaseType)
            {
                bool stub = t.Assembly == StubAsm;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub || !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        static bool Serialized(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType())
            || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0])
            || t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && (t.Assembly == StubAsm || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            // A null reference stays null in the clone here. Unity's serializer fills a null field
            // of a serializable plain class with a new instance.
            if (v == null || v is string || v is ValueType || v is Delegate) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            var type = v.GetType();
            if (v is Array a)
            {
                if (a.Rank != 1) return v;
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) n.Add(CopyValue(x, map));
                return n;
            }
            if (!Serialized(type)) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            // The copy is registered before its fields are filled, so two fields holding the same
            // plain object share one copy in the clone. Unity's serializer gives each field its
            // own copy unless SerializeReference is used.
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int id;
        internal Scene(int id) { this.id = id; }
        public int buildIndex => id >= 0 ? id : -1;
        public string name => Engine.SceneName(id);
        public bool isLoaded => id == Engine.active || id == Engine.DontDestroyScene;
        public GameObject[] GetRootGameObjects() { int i = id; return Engine.objects.Where(g => g.transform.parentT == null && g.sceneId == i).ToArray(); }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void Loaded(Scene s) => sceneLoaded?.Invoke(s, LoadSceneMode.Single);
        public static int sceneCountInBuildSettings => Engine.SceneCount;
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static void LoadScene(int sceneBuildIndex) => Engine.pending = (sceneBuildIndex, null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            Engine.pending = (sceneBuildIndex, op);
            return op;
        }
    }
}
