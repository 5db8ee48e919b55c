// Stand-in for the Unity engine: AssetBundle, SystemInfo, and the immediate-mode GUI (GUI, GUILayout, GUIStyle),
// which draws nothing: there is no renderer. An AssetBundle only keeps the bytes it was made from (there is no
// bundle format here); SystemInfo describes this stand-in's phone with a stable device id.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Unity's AssetBundle. The stand-in has no bundle format: a bundle keeps its bytes and holds no assets.</summary>
    public partial class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        byte[] m_Data;

        AssetBundle() { }

        /// <summary>Null for no data; otherwise a bundle over the bytes.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0)
            {
                Debug.LogError("AssetBundle.LoadFromMemory: no data");
                return null;
            }
            AssetBundle b = new AssetBundle();
            b.m_Data = binary;
            lock (s_Loaded) s_Loaded.Add(b);
            return b;
        }

        /// <summary>Forgets the bundle (it compares equal to null afterwards).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (s_Loaded) s_Loaded.Remove(this);
            m_Data = null;
            m_Destroyed = true;
        }
    }

    public static partial class SystemInfo
    {
        static string s_Id;

        /// <summary>A stable id of this machine (32 hex digits, as Android's), the same at every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    using (MD5 md5 = MD5.Create())
                    {
                        byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes("unity-stand-in:" + Environment.MachineName + ":" + Environment.UserName));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in h) sb.Append(b.ToString("x2"));
                        s_Id = sb.ToString();
                    }
                }
                return s_Id;
            }
        }
    }

    public partial class GUIStyle
    {
        public int fontSize;
        public bool wordWrap;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize;
            wordWrap = other.wordWrap;
        }
    }

    public sealed partial class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    /// <summary>Unity's immediate-mode GUI: draws nothing (no renderer); buttons are never pressed.</summary>
    public partial class GUI
    {
        public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public partial class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
