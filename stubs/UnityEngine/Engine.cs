// Stand-in for the Unity engine: the player loop, coroutines, Time, Screen, Application, Debug.
// EngineHost is this stand-in's own host-facing API (not Unity's): the program that plays the engine's
// part (example/, tests) sets the screen and folders, registers scene and prefab builders and runs frames.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>The stand-in's own host API: drives frames as Unity's player loop would.</summary>
    public static class EngineHost
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly ConcurrentQueue<Action> s_Posted = new ConcurrentQueue<Action>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();
        static readonly Dictionary<string, Func<Object>> s_AssetBuilders = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<int, KeyValuePair<string, Action>> s_Scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly HashSet<GameObject> s_Pending = new HashSet<GameObject>();
        // scripts inside their Awake: OnEnable follows when Awake returns, also if Awake adds components
        static readonly HashSet<MonoBehaviour> s_Awaking = new HashSet<MonoBehaviour>();
        static int s_DeferDepth;
        static int s_MainThread = Thread.CurrentThread.ManagedThreadId;

        [ThreadStatic] static int s_BuildingAsset;
        internal static bool BuildingAsset { get { return s_BuildingAsset > 0; } }

        /// <summary>The folder under which Application.persistentDataPath lies (Android's layout).</summary>
        public static string DataRoot = Path.Combine(Path.GetTempPath(), "unity-player");
        /// <summary>The folder Resources.Load reads (src/Resources, copied beside the build).</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Log lines are echoed to the console while true.</summary>
        public static bool EchoLog = true;

        public static bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == s_MainThread; } }
        /// <summary>The thread that runs frames; set when the host starts.</summary>
        public static void SetMainThread() { s_MainThread = Thread.CurrentThread.ManagedThreadId; }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        /// <summary>The builder of a scene for its build index (SceneManager.LoadScene).</summary>
        public static void RegisterScene(int buildIndex, string name, Action build) { s_Scenes[buildIndex] = new KeyValuePair<string, Action>(name, build); }
        /// <summary>The builder of an asset for its Resources path; built once, outside the scene.</summary>
        public static void RegisterAsset(string path, Func<Object> build) { s_AssetBuilders[path] = build; s_Assets.Remove(path); }

        /// <summary>Runs a call on the main thread at the start of the next frame (callable from any thread).</summary>
        public static void Post(Action action) { s_Posted.Enqueue(action); }
        /// <summary>Counts Resets: an answer posted for one player is dropped once the next has started.</summary>
        public static int Generation { get; private set; }
        internal static void AtEndOfFrame(Action action) { s_EndOfFrame.Add(action); }
        /// <summary>Engine-internal work at the start of each frame, after input (canvas layout follows the screen).</summary>
        internal static event Action FrameStarting;
        /// <summary>Engine-internal statics to forget on Reset (physics settings, shader globals, event systems).</summary>
        internal static event Action Resetting;

        internal static Object BuildAsset(string path)
        {
            Object o;
            if (s_Assets.TryGetValue(path, out o) && o != null) return o;
            Func<Object> build;
            if (!s_AssetBuilders.TryGetValue(path, out build)) return null;
            s_BuildingAsset++;
            try { o = build(); }
            finally { s_BuildingAsset--; }
            s_Assets[path] = o;
            return o;
        }

        /// <summary>Objects made inside get their Awake/OnEnable only when the outermost block ends (a scene being loaded).</summary>
        public static IDisposable Deferred() { s_DeferDepth++; return new DeferToken(); }
        sealed class DeferToken : IDisposable
        {
            bool m_Done;
            public void Dispose()
            {
                if (m_Done) return;
                m_Done = true;
                if (--s_DeferDepth > 0) return;
                List<GameObject> list = new List<GameObject>();
                foreach (GameObject root in s_Roots.ToArray()) Walk(root, list);
                foreach (GameObject go in list) if (s_Pending.Remove(go)) Sync(go);
                s_Pending.Clear();
            }
        }

        // ---------- registry ----------
        internal static void Register(GameObject go) { if (!go.m_IsAsset) s_Roots.Add(go); }
        internal static void AddRoot(GameObject go) { if (!go.m_IsAsset && !go.m_Destroyed && !s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }
        internal static List<GameObject> Roots() { return new List<GameObject>(s_Roots); }

        static void Walk(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.transform.m_Children) Walk(c.gameObject, list);
        }
        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in s_Roots.ToArray()) Walk(root, list);
            return list;
        }
        internal static IEnumerable<Object> AllLive(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in AllGameObjects())
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        // ---------- activation ----------
        internal static List<GameObject> ActiveSubtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            Walk(go, list);
            list.RemoveAll(g => !g.activeInHierarchy);
            return list;
        }
        internal static void ActiveChanged(GameObject go, List<GameObject> before)
        {
            List<GameObject> list = new List<GameObject>();
            Walk(go, list);
            foreach (GameObject g in list) Sync(g);
        }
        internal static void ComponentAdded(Component c) { Sync(c.gameObject); }
        internal static void EnabledChanged(Behaviour b) { Sync(b.gameObject); }
        internal static void Activate(List<GameObject> made) { foreach (GameObject go in made) Sync(go); }

        /// <summary>Brings the scripts of one object in line with its state: Awake once, OnEnable/OnDisable on a change.</summary>
        static void Sync(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            if (s_DeferDepth > 0) { s_Pending.Add(go); return; }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed || go.m_Destroyed) continue;
                bool active = go.activeInHierarchy;
                if (active && !mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    s_Awaking.Add(mb);
                    try { CallMessage(mb, "Awake", null); }
                    finally { s_Awaking.Remove(mb); }
                }
                if (s_Awaking.Contains(mb)) continue;
                bool want = mb.enabled && go.activeInHierarchy && !mb.m_Destroyed;
                if (want && !mb.m_EnableSent)
                {
                    mb.m_EnableSent = true;
                    CallMessage(mb, "OnEnable", null);
                }
                else if (!want && mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    CallMessage(mb, "OnDisable", null);
                }
                if (!go.activeInHierarchy) mb.StopAllCoroutines();
            }
        }

        // ---------- messages ----------
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
            s_Methods[key] = m;
            return m;
        }
        internal static bool HasMessage(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }
        /// <summary>Calls a message method by name, as Unity does; an exception is logged and the loop goes on.</summary>
        public static void CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is GameObject || obj is Component) s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else obj.m_Destroyed = true;
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> list = new List<GameObject>();
                Walk(go, list);
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_EnableSent) { mb.m_EnableSent = false; CallMessage(mb, "OnDisable", null); }
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) CallMessage(mb, "OnDestroy", null);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Roots.Remove(go);
                foreach (GameObject g in list)
                {
                    foreach (Component c in g.m_Components)
                    {
                        if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.m_Invokes.Clear(); }
                        c.m_Destroyed = true;
                        c.OnDestroyed();
                    }
                    g.m_Destroyed = true;
                }
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                if (comp is MonoBehaviour m)
                {
                    if (m.m_EnableSent) { m.m_EnableSent = false; CallMessage(m, "OnDisable", null); }
                    if (m.m_Awoken) CallMessage(m, "OnDestroy", null);
                    m.StopAllCoroutines();
                    m.m_Invokes.Clear();
                }
                comp.m_GameObject.m_Components.Remove(comp);
                comp.m_Destroyed = true;
                comp.OnDestroyed();
                return;
            }
            obj.m_Destroyed = true;
            obj.OnDestroyed();
        }

        // ---------- the frame ----------
        /// <summary>One frame of the player loop: Start, Invoke, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.deltaTime = deltaTime;
            // Scaled and unscaled time always step by the same amount here, whereas Unity advances
            // Time.time by the frame delta multiplied by Time.timeScale.
            Time.time += deltaTime;
            Time.unscaledTime += deltaTime;
            Time.frameCount++;
            Action posted;
            int n = s_Posted.Count;
            while (n-- > 0 && s_Posted.TryDequeue(out posted))
            {
                try { posted(); } catch (Exception ex) { Debug.LogException(ex); }
            }
            Input.BeginFrame();
            FrameStarting?.Invoke();

            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour mb in all)
                if (!mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    CallMessage(mb, "Start", null);
                }
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_Destroyed || mb.m_Invokes.Count == 0) continue;
                foreach (InvokeTimer it in mb.m_Invokes.ToArray())
                {
                    if (it.due > Time.time + 1e-4f || mb.m_Destroyed) continue;
                    if (it.repeat < 0f) mb.m_Invokes.Remove(it); else it.due += Math.Max(it.repeat, 1e-4f);
                    CallMessage(mb, it.method, null);
                }
            }
            foreach (MonoBehaviour mb in all) if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed) CallMessage(mb, "Update", null);
            foreach (MonoBehaviour mb in all) StepCoroutines(mb, false);
            foreach (MonoBehaviour mb in all) if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed) CallMessage(mb, "LateUpdate", null);
            // OnGUI is called once per frame here, whereas Unity calls it at least twice per
            // frame, for layout and repaint, and again for each input event.
            foreach (MonoBehaviour mb in all) if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed && HasMessage(mb, "OnGUI")) CallMessage(mb, "OnGUI", null);
            foreach (MonoBehaviour mb in Behaviours()) StepCoroutines(mb, true);

            for (int i = 0; i < s_Destroys.Count; i++)
            {
                if (s_Destroys[i].Value > Time.time + 1e-4f) continue;
                Object o = s_Destroys[i].Key;
                s_Destroys.RemoveAt(i--);
                DestroyNow(o);
            }
            List<Action> eof = new List<Action>(s_EndOfFrame);
            s_EndOfFrame.Clear();
            foreach (Action a in eof) a();
        }

        static void StepCoroutines(MonoBehaviour mb, bool endOfFrame)
        {
            if (mb.m_Coroutines.Count == 0) return;
            foreach (Coroutine c in mb.m_Coroutines.ToArray())
                if (!c.m_Done && !mb.m_Destroyed && c.Ready(endOfFrame)) c.Step();
        }

        /// <summary>Runs frames until the condition holds (true) or maxFrames ran (false); sleeps a little between frames so that network and threads can answer.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime);
                Thread.Sleep(2);
            }
            return condition();
        }

        /// <summary>Application quit: OnApplicationQuit on every script, then every object destroyed.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in Behaviours()) if (!mb.m_Destroyed) CallMessage(mb, "OnApplicationQuit", null);
            foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
        }

        /// <summary>Forgets every object, asset, builder and setting: a fresh player (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject root in s_Roots.ToArray()) DestroyNow(root);
            s_Roots.Clear();
            s_Destroys.Clear();
            s_EndOfFrame.Clear();
            s_Assets.Clear();
            s_AssetBuilders.Clear();
            s_Scenes.Clear();
            s_Pending.Clear();
            s_DeferDepth = 0;
            while (s_Posted.TryDequeue(out _)) { }
            Generation++;
            Time.time = 0f; Time.unscaledTime = 0f; Time.frameCount = 0;
            SceneManagement.SceneManager.ResetState();
            Input.ResetState();
            Resetting?.Invoke();
            SetMainThread();
        }

    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public partial class MonoBehaviour
    {
        internal bool m_EnableSent;
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_ResumeAt;
        int m_SteppedFrame = -1;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (m_SteppedFrame == Time.frameCount) return false;
            if (m_Wait is WaitForSeconds) return Time.time + 1e-4f >= m_ResumeAt;
            if (m_Wait is Coroutine c) return c.m_Done;
            if (m_Wait is CustomYieldInstruction y) return !y.keepWaiting;
            if (m_Wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal void Step()
        {
            m_SteppedFrame = Time.frameCount;
            while (m_Stack.Count > 0 && !m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator e && !(cur is CustomYieldInstruction))
                {
                    m_Stack.Push(e);
                    continue;
                }
                m_Wait = cur;
                if (cur is WaitForSeconds w) m_ResumeAt = Time.time + w.m_Seconds;
                return;
            }
            if (!m_Done) Stop();
        }
    }

    public static partial class Time
    {
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
    }

    public static partial class Screen
    {
        /// <summary>
        /// The screen size is a fixed default that only EngineHost.SetScreen changes, whereas Unity
        /// reports the size of the real display or window.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        /// <summary>
        /// Both autorotate flags are only stored and affect nothing, whereas on Unity's mobile
        /// players they decide which orientations auto-rotation may turn to.
        /// </summary>
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>This player is an Android one.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// The identifier is settable here and starts at a fixed default, whereas Unity's is
        /// read-only and comes from the build's settings.
        /// </summary>
        public static string identifier { get; set; } = "com.weldadex.app";
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// The frame rate target is only stored, and frames run whenever the host calls
        /// EngineHost.Frame with its own delta, whereas Unity paces its player loop by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        static string Dir(string path) { Directory.CreateDirectory(path); return path.Replace('\\', '/'); }
        /// <summary>As on Android: .../Android/data/&lt;identifier&gt;/files under the host's data folder.</summary>
        public static string persistentDataPath { get { return Dir(Path.Combine(EngineHost.DataRoot, "Android", "data", identifier, "files")); } }
        /// <summary>
        /// A real folder is created and returned, whereas on Android Unity's streaming assets path
        /// points inside the packaged app and cannot be read as plain files.
        /// </summary>
        public static string streamingAssetsPath { get { return Dir(Path.Combine(EngineHost.DataRoot, "app", identifier, "assets")); } }

        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stack, type);
            if (EngineHost.IsMainThread) logMessageReceived?.Invoke(condition, stack, type);
            else EngineHost.Post(() => logMessageReceived?.Invoke(condition, stack, type));
        }
    }

    /// <summary>Thread-safe log: echoed to the console (EngineHost.EchoLog) and raised to Application.logMessageReceived.</summary>
    public static partial class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (EngineHost.EchoLog)
                lock (s_Lock) Console.Out.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            // The stack trace passed on is always empty, and an exception's text is its full
            // ToString, whereas Unity passes the caller's or the exception's stack trace and gives
            // the exception's type and message as the text.
            Application.RaiseLog(text, string.Empty, type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }
}
