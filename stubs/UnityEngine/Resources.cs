// Stand-in for the Unity engine: Resources, TextAsset, JsonUtility, SceneManager, AsyncOperation.
// Resources.Load asks the host's registered builders first, then reads <ResourcesPath>/<path>.json into a
// ScriptableObject (or a TextAsset), then art placeholders (LoadArt, in the file that holds the art types).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = EngineHost.BuildAsset(path);
            if (o == null)
            {
                string file = Path.Combine(EngineHost.ResourcesPath, path);
                if (File.Exists(file + ".json"))
                {
                    if (EngineHost.s_Assets.TryGetValue(path, out o) && o != null && systemTypeInstance.IsInstanceOfType(o)) return o;
                    string text = File.ReadAllText(file + ".json");
                    if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
                    {
                        ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
                        JsonUtility.FromJsonOverwrite(text, so);
                        o = so;
                    }
                    else o = new TextAsset(text);
                    o.name = Path.GetFileName(path);
                    EngineHost.s_Assets[path] = o;
                }
                else if (File.Exists(file + ".txt") || File.Exists(file + ".bytes"))
                    o = new TextAsset(File.ReadAllText(File.Exists(file + ".txt") ? file + ".txt" : file + ".bytes")) { name = Path.GetFileName(path) };
                else LoadArt(path, systemTypeInstance, ref o);
            }
            if (o == null) return null;
            if (systemTypeInstance.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            if (o is Component c && systemTypeInstance == typeof(GameObject)) return c.gameObject;
            return null;
        }
        /// <summary>Art (pictures) from placeholder files; written beside the texture types.</summary>
        static partial void LoadArt(string path, Type type, ref Object result);

        /// <summary>
        /// This does nothing and the object stays loaded, unlike Unity, which unloads the asset
        /// from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            // The operation is finished before it is returned, so isDone is already true and
            // progress is already 1. Unity instead runs the unload over later frames.
            op.Finish();
            return op;
        }
    }

    public partial class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { m_Text = text; }
        public override string ToString() { return m_Text; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Finish raises this event only once. A handler added after Finish has run is never
        /// called, whereas Unity calls a handler added after completion straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>Unity's JsonUtility: the serialized fields (public or [SerializeField]) of plain and [Serializable] classes.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                Fill(doc.RootElement, objectToOverwrite);
        }

        static void Fill(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                JsonElement v;
                if (e.TryGetProperty(f.Name, out v)) f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
        }

        static object Read(JsonElement v, Type t, object current)
        {
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Null ? null : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum) return Enum.ToObject(t, v.ValueKind == JsonValueKind.Number ? v.GetInt64() : 0);
            if (t.IsPrimitive)
            {
                double d = v.ValueKind == JsonValueKind.Number ? v.GetDouble() : v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : 0;
                return Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t)) return current;
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement item in v.EnumerateArray()) list.Add(Read(item, et, null));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            object o = current ?? Activator.CreateInstance(t, true);
            Fill(v, o);
            return o;
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Cloner.SerializedFields(obj.GetType()))
            {
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? string.Empty); return; }
            if (t == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (t == typeof(float)) { w.WriteNumberValue((float)v); return; }
            if (t == typeof(double)) { w.WriteNumberValue((double)v); return; }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v)); return; }
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (v is IList list)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (object e in list) WriteValue(w, e, et);
                w.WriteEndArray();
                return;
            }
            if (v == null) v = Activator.CreateInstance(t, true);
            WriteObject(w, v);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene
    {
        internal int m_Index;
        public int buildIndex { get { return m_Index; } }
        public string name { get { KeyValuePair<string, Action> s; return EngineHost.s_Scenes.TryGetValue(m_Index, out s) ? s.Key : string.Empty; } }
        /// <summary>
        /// m_Index is ignored, so this returns the same host roots for any Scene value, objects
        /// marked DontDestroyOnLoad included. Unity returns only the roots that belong to that
        /// scene.
        /// </summary>
        public GameObject[] GetRootGameObjects() { return EngineHost.Roots().ToArray(); }
    }

    /// <summary>Loads a scene at the end of the frame: every object not marked DontDestroyOnLoad goes, and the host's builder for that build index makes the new one.</summary>
    public static partial class SceneManager
    {
        static int s_Active = -1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { m_Index = s_Active }; }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { EngineHost.AtEndOfFrame(() => Load(sceneBuildIndex, mode)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Action poll = null;
            poll = () =>
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) { EngineHost.AtEndOfFrame(() => EngineHost.Post(poll)); return; }
                Load(sceneBuildIndex, mode);
                op.Finish();
            };
            EngineHost.AtEndOfFrame(() => EngineHost.Post(poll));
            return op;
        }

        /// <summary>Loads the scene now (the host's first scene; LoadScene defers to this).</summary>
        public static void Load(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            KeyValuePair<string, Action> scene;
            if (!EngineHost.s_Scenes.TryGetValue(sceneBuildIndex, out scene))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (GameObject root in EngineHost.Roots())
                    if (!root.m_DontDestroy) EngineHost.DestroyNow(root);
            s_Active = sceneBuildIndex;
            using (EngineHost.Deferred()) scene.Value();
            sceneLoaded?.Invoke(GetActiveScene(), mode);
        }

        internal static void ResetState() { s_Active = -1; }
    }
}
