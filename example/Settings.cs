// The start's settings file (example/settings.json): the phone's screen, the player's data folder, the file
// server the scene's DataManager.loadingHttp points at, and the data the Android host hands the app
// (the activity's GetInterfaceData). The backend address is not here: it is src/Resources/config.json's.
using System;
using System.Collections;
using System.IO;
using System.Text.Json;

namespace WeldadexExample
{
    public sealed class InterfaceData
    {
        public int SceneIndex = 2;
        public string uid = string.Empty;
        public string type = "edit";
        public string slide_page_id = string.Empty;
        public string product_id = string.Empty;
        public string product_third_classify = string.Empty;
        /// <summary>Scene 1: the path of the photo to mark (relative to the settings file).</summary>
        public string TextureBytes = string.Empty;
    }

    public sealed class Settings
    {
        public int ScreenWidth = 1920;
        public int ScreenHeight = 1080;
        /// <summary>The folder under which the player keeps Android's data layout; empty: a temp folder.</summary>
        public string DataFolder = string.Empty;
        /// <summary>The file server prefix (DataManager.loadingHttp): a file name is appended.</summary>
        public string FileServer = "http://127.0.0.1:8765/page/app/readFile/read/blockid/2/filename/";
        public InterfaceData Interface = new InterfaceData();
        /// <summary>The folder relative paths are read against (the settings file's).</summary>
        public string BaseFolder = Directory.GetCurrentDirectory();

        public static Settings Load(string file)
        {
            string full = Path.GetFullPath(file);
            Settings s = new Settings { BaseFolder = Path.GetDirectoryName(full) };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(full), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement r = doc.RootElement, v;
                if (r.TryGetProperty("ScreenWidth", out v)) s.ScreenWidth = v.GetInt32();
                if (r.TryGetProperty("ScreenHeight", out v)) s.ScreenHeight = v.GetInt32();
                if (r.TryGetProperty("DataFolder", out v)) s.DataFolder = v.GetString() ?? string.Empty;
                if (r.TryGetProperty("FileServer", out v)) s.FileServer = v.GetString() ?? string.Empty;
                if (r.TryGetProperty("Interface", out JsonElement i))
                {
                    InterfaceData d = s.Interface;
                    if (i.TryGetProperty("SceneIndex", out v)) d.SceneIndex = v.ValueKind == JsonValueKind.String ? int.Parse(v.GetString()) : v.GetInt32();
                    d.uid = Str(i, "uid", d.uid);
                    d.type = Str(i, "type", d.type);
                    d.slide_page_id = Str(i, "slide_page_id", d.slide_page_id);
                    d.product_id = Str(i, "product_id", d.product_id);
                    d.product_third_classify = Str(i, "product_third_classify", d.product_third_classify);
                    d.TextureBytes = Str(i, "TextureBytes", d.TextureBytes);
                }
            }
            return s;
        }

        static string Str(JsonElement e, string name, string fallback)
        {
            JsonElement v;
            if (!e.TryGetProperty(name, out v) || v.ValueKind == JsonValueKind.Null) return fallback;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        /// <summary>A path from the settings, made absolute against the settings file's folder.</summary>
        public string Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            return Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(BaseFolder, path));
        }

        public string DataRoot
        {
            get { return string.IsNullOrEmpty(DataFolder) ? Path.Combine(Path.GetTempPath(), "weldadex-example") : Resolve(DataFolder); }
        }

        /// <summary>What GetInterfaceData answers: the JSON the Android host would give.</summary>
        public string InterfaceJson()
        {
            Hashtable h = new Hashtable();
            h["SceneIndex"] = Interface.SceneIndex.ToString();
            h["uid"] = Interface.uid ?? string.Empty;
            h["type"] = Interface.type ?? string.Empty;
            h["slide_page_id"] = Interface.slide_page_id ?? string.Empty;
            h["product_id"] = Interface.product_id ?? string.Empty;
            h["product_third_classify"] = Interface.product_third_classify ?? string.Empty;
            h["TextureBytes"] = Resolve(Interface.TextureBytes) ?? string.Empty;
            return JsonSerializer.Serialize(h);
        }
    }
}
