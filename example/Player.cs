// The start's API: boots the app as a phone would (Android activity, scenes, prefabs, first scene) and
// plays the user's hand with typed commands. Program.cs reads the commands; tests call Boot/Command/RunUntil.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WeldadexExample
{
    public static partial class Player
    {
        public const float FrameTime = 1f / 30f;
        public static Settings Settings { get; private set; }
        public static Activity Activity { get; private set; }
        /// <summary>Where command output goes (the console; a test may set a StringWriter).</summary>
        public static TextWriter Out = Console.Out;
        /// <summary>Whether the app's log lines are printed (repeats folded).</summary>
        public static bool PrintLog = true;
        /// <summary>Whether long log lines (the SDK prints every request and reply) are printed whole.</summary>
        public static bool FullLog;
        /// <summary>Set by quit or by the app's Finish: the run is over.</summary>
        public static bool Finished { get; private set; }

        /// <summary>Boots a fresh player: engine state reset, screen and folders set, the activity, scene and
        /// prefab builders registered, scene 0 loaded (its objects awake; the first frame is not run yet).</summary>
        public static void Boot(Settings settings)
        {
            EngineHost.Reset();
            Hooks.Reset();
            AppState.Reset();
            Settings = settings;
            Finished = false;
            EngineHost.SetScreen(settings.ScreenWidth, settings.ScreenHeight);
            EngineHost.DataRoot = settings.DataRoot;
            Directory.CreateDirectory(EngineHost.DataRoot);
            // the phone's camera folder (MCamera saves pictures there)
            Directory.CreateDirectory(Path.Combine(EngineHost.DataRoot, "DCIM"));
            string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(resources)) EngineHost.ResourcesPath = resources;
            Log.Hook();
            Activity = new Activity(settings);
            Activity.Finished += () => Finished = true;
            Hooks.SetActivity(Activity);
            Scenes.Register(settings);
            Prefabs.Register();
            UnityEngine.SceneManagement.SceneManager.Load(0);
        }

        // ---------- frames ----------
        /// <summary>Runs frames; with realTime each frame takes its 1/30 s of wall time, otherwise a short sleep
        /// lets network answers and threads come in.</summary>
        public static void Frames(int count, bool realTime = false)
        {
            for (int i = 0; i < count && !Finished; i++) OneFrame(realTime);
        }
        static void OneFrame(bool realTime)
        {
            Stopwatch sw = Stopwatch.StartNew();
            EngineHost.Frame(FrameTime);
            int rest = realTime ? (int)(FrameTime * 1000) - (int)sw.ElapsedMilliseconds : 2;
            if (rest > 0) Thread.Sleep(rest);
        }
        /// <summary>Runs frames for that many seconds of wall time.</summary>
        public static void Wait(double seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds && !Finished) OneFrame(true);
        }
        /// <summary>Runs frames until the condition holds (true) or the wall time is up (false).</summary>
        public static bool RunUntil(Func<bool> condition, double seconds = 30)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds || Finished) return condition();
                OneFrame(false);
            }
            return true;
        }

        // ---------- finding objects ----------
        /// <summary>Every active object, depth first from the roots.</summary>
        public static List<GameObject> ActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
                Collect(root.transform, list);
            return list;
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            list.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), list);
        }
        public static string PathOf(Transform t)
        {
            string p = t.name;
            for (Transform a = t.parent; a != null; a = a.parent) p = a.name + "/" + p;
            return p;
        }
        /// <summary>An active object by name, or by a path ("Panel_Menu/Panel_FourButtons/Button_AddProduct",
        /// matched at the end of its full path); null if there is none.</summary>
        public static GameObject Find(string spec)
        {
            spec = spec.Trim().Trim('/');
            bool path = spec.Contains("/");
            // a copy made by Instantiate is found by its prefab's name too ("ProductPanel" for "ProductPanel(Clone)")
            foreach (bool plain in new[] { false, true })
                foreach (GameObject go in ActiveObjects())
                {
                    string full = path ? PathOf(go.transform) : go.name;
                    if (plain) full = full.Replace("(Clone)", string.Empty);
                    if (full == spec || (path && full.EndsWith("/" + spec, StringComparison.Ordinal))) return go;
                }
            // else what the screen shows: the object whose text reads so ("Oslo armchair")
            foreach (GameObject go in ActiveObjects())
            {
                Text t = go.GetComponent<Text>();
                if (t != null && t.text == spec) return go;
            }
            return null;
        }
        static GameObject Need(string spec)
        {
            GameObject go = Find(spec);
            if (go == null) throw new CommandException("no active object '" + spec + "'");
            return go;
        }

        /// <summary>The screen point of an object: a UI object's centre, a 3D object's projection.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            if (go.transform is RectTransform) return go.transform.position;
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(go.transform.position) : Vector2.zero;
        }
    }

    /// <summary>The app's own statics that outlive a scene (singletons, static events and registries):
    /// cleared at boot so that a second boot in one process (tests) starts as a fresh app.</summary>
    static class AppState
    {
        public static void Reset()
        {
            System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            void Clear(Type t, string field)
            {
                System.Reflection.FieldInfo f = t.GetField(field, all);
                if (f != null && !f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
            }
            Clear(typeof(CameraSettingData), "instance");
            Clear(typeof(ProductPanelData), "instance");
            Clear(typeof(ResourceManager), "instance");
            Clear(typeof(ProductsController), "callback_currentProduct");
            Clear(typeof(ModelTouch), "ModelTouchEvent");
            // the SDK's local save (read from the data folder once) and GlobalData's quit flag (set by
            // OnApplicationQuit, it keeps GlobalData from being made again)
            Clear(typeof(Obnenix.Utils.ObnenixLocalSave), "s_instance");
            Clear(typeof(Obnenix.Global.GlobalData), "isApplicationQuit");
            MToggle.toggles.Clear();
            // EventManager keeps one listener per key in its private dictionary.
            System.Reflection.FieldInfo dict = typeof(EventManager).GetField("eventDictionary", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            (dict?.GetValue(EventManager.Instance) as System.Collections.IDictionary)?.Clear();
        }
    }

    /// <summary>The app's log on the console: lines repeated frame after frame (one line, or a few in turn) are
    /// folded into a count.</summary>
    static class Log
    {
        static readonly object s_Lock = new object();
        static readonly List<string> s_Recent = new List<string>();
        static int s_Repeats;
        static bool s_Hooked;
        const int MaxLine = 300, Window = 4;

        public static void Hook()
        {
            EngineHost.EchoLog = false;
            if (s_Hooked) return;
            s_Hooked = true;
            Application.logMessageReceivedThreaded += (text, stack, type) =>
            {
                if (!Player.PrintLog) return;
                string line = (type == LogType.Log ? string.Empty : type + ": ") + text;
                if (line.Length > MaxLine && !Player.FullLog) line = line.Substring(0, MaxLine) + " ... (" + line.Length + " characters)";
                lock (s_Lock)
                {
                    if (s_Recent.Contains(line)) { s_Repeats++; return; }
                    Flush();
                    s_Recent.Add(line);
                    if (s_Recent.Count > Window) s_Recent.RemoveAt(0);
                    Player.Out.WriteLine(line);
                }
            };
        }
        /// <summary>Writes the count of the folded repeats (before other output).</summary>
        public static void Flush()
        {
            lock (s_Lock)
            {
                if (s_Repeats > 0) Player.Out.WriteLine("  (the lines above again, " + s_Repeats + " more)");
                s_Repeats = 0;
            }
        }
        /// <summary>Forgets the recent lines (a command starts a new stretch of output).</summary>
        public static void Break()
        {
            lock (s_Lock) { Flush(); s_Recent.Clear(); }
        }
    }
}
