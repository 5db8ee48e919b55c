// Stand-in for the Unity engine: meshes, renderers, materials, shaders, render textures, GL, particle systems.
// Data holders only; there is no renderer (nothing is drawn, GL calls do nothing, a render texture reads back
// blank). Mesh and Renderer keep Unity's instance rules: MeshFilter.mesh and Renderer.material(s) copy the shared
// asset the first time they are read, so a change through them touches this object only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] Vector3[] m_Normals = new Vector3[0];
        [SerializeField] Vector4[] m_Tangents = new Vector4[0];
        [SerializeField] Vector2[] m_UV = new Vector2[0];
        [SerializeField] Vector2[] m_UV2 = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        [SerializeField] Bounds m_Bounds;

        public Mesh() { }

        /// <summary>Held only: the index buffer's width (no renderer reads it).</summary>
        public Rendering.IndexFormat indexFormat { get; set; }

        internal Vector3[] VerticesNoCopy { get { return m_Vertices; } }
        internal Vector2[] UVNoCopy { get { return m_UV; } }
        internal List<int[]> SubMeshesNoCopy { get { return m_SubMeshes; } }

        /// <summary>Setting a different number of vertices drops the channels (normals, uv...) that no longer match.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                Vector3[] v = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                // A change of vertex count empties every other channel whose length no longer
                // matches. Unity instead resizes the other vertex attributes (normals, tangents,
                // UVs, colours) to the new count.
                if (v.Length != m_Vertices.Length)
                {
                    if (m_Normals.Length != v.Length) m_Normals = new Vector3[0];
                    if (m_Tangents.Length != v.Length) m_Tangents = new Vector4[0];
                    if (m_UV.Length != v.Length) m_UV = new Vector2[0];
                    if (m_UV2.Length != v.Length) m_UV2 = new Vector2[0];
                    if (m_Colors.Length != v.Length) m_Colors = new Color[0];
                }
                m_Vertices = v;
            }
        }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Channel(value, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Channel(value, "uv"); } }
        public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = Channel(value, "uv2"); } }

        T[] Channel<T>(T[] value, string what)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return what == "normals" ? (T[])(object)m_Normals : what == "tangents" ? (T[])(object)m_Tangents : what == "uv" ? (T[])(object)m_UV : what == "uv2" ? (T[])(object)m_UV2 : (T[])(object)m_Colors;
            }
            return (T[])value.Clone();
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                if (value < 0) { Debug.LogError("subMeshCount can't be set to a negative value"); return; }
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
                if (m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        /// <summary>All sub-meshes' triangles, one after the other; setting makes a single sub-mesh.</summary>
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                if (!ValidTriangles(value)) return;
                m_SubMeshes.Clear();
                m_SubMeshes.Add((int[])value.Clone());
                RecalculateBounds();
            }
        }
        bool ValidTriangles(int[] t)
        {
            if (t == null) { Debug.LogError("Failed setting triangles. The triangles array is null."); return false; }
            if (t.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
            foreach (int i in t)
                if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return false; }
            return true;
        }
        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            if (!ValidTriangles(triangles)) return;
            m_SubMeshes[submesh] = (int[])triangles.Clone();
            if (calculateBounds) RecalculateBounds();
        }
        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) { Debug.LogError("Failed getting triangles. Submesh index is out of bounds."); return new int[0]; }
            return (int[])m_SubMeshes[submesh].Clone();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }
        /// <summary>Each vertex gets the normalised sum of the front-face normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            foreach (int[] s in m_SubMeshes)
                for (int k = 0; k + 2 < s.Length; k += 3)
                {
                    Vector3 a = m_Vertices[s[k]], b = m_Vertices[s[k + 1]], c = m_Vertices[s[k + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[k]] += f; n[s[k + 1]] += f; n[s[k + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_Vertices = (Vector3[])m_Vertices.Clone(); m.m_Normals = (Vector3[])m_Normals.Clone();
            m.m_Tangents = (Vector4[])m_Tangents.Clone(); m.m_UV = (Vector2[])m_UV.Clone(); m.m_UV2 = (Vector2[])m_UV2.Clone();
            m.m_Colors = (Color[])m_Colors.Clone();
            m.m_SubMeshes = new List<int[]>();
            foreach (int[] s in m_SubMeshes) m.m_SubMeshes.Add((int[])s.Clone());
            m.m_Bounds = m_Bounds;
            return m;
        }
    }

    public sealed partial class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }
        /// <summary>This object's own mesh: the shared one is copied the first time it is read.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
                else if (!m_Owned)
                {
                    Mesh copy = m_Mesh.Copy();
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public partial class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool[] m_Owned = new bool[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot0(value, false); }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); m_Owned = new bool[m_Materials.Length]; }
        }
        /// <summary>This renderer's own first material: the shared one is copied the first time it is read.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                Own(0);
                return m_Materials[0];
            }
            set { SetSlot0(value, false); }
        }

        void SetSlot0(Material m, bool owned)
        {
            if (m_Materials.Length == 0) { m_Materials = new Material[1]; m_Owned = new bool[1]; }
            if (m_Owned.Length != m_Materials.Length) m_Owned = new bool[m_Materials.Length];
            m_Materials[0] = m;
            m_Owned[0] = owned;
        }
        void Own(int i)
        {
            if (m_Owned.Length != m_Materials.Length) Array.Resize(ref m_Owned, m_Materials.Length);
            if (m_Owned[i]) return;
            Material copy = new Material(m_Materials[i]);
            copy.name = m_Materials[i].name + " (Instance)";
            m_Materials[i] = copy;
            m_Owned[i] = true;
        }

    }

    public partial class MeshRenderer : Renderer { }

    public partial class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] bool m_Loop;
        [SerializeField] float m_WidthMultiplier = 1f;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                value = Math.Max(0, value);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Count) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return m_Positions[index];
        }
        /// <summary>Sets the first positionCount positions from the array (positionCount is not changed), as in Unity.</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) m_Positions[i] = positions[i];
        }
        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float widthMultiplier { get { return m_WidthMultiplier; } set { m_WidthMultiplier = value; } }

    }

    /// <summary>Named shader properties, kept by name; no shader runs.</summary>
    public partial class Material : Object
    {
        [Serializable]
        sealed class Prop
        {
            public string name;
            public int kind; // 0 colour, 1 float, 2 vector, 3 texture
            public Color color;
            public float value;
            public Vector4 vector;
            public Texture texture;
            public Vector2 scale = Vector2.one;
            public Vector2 offset;
        }

        [SerializeField] Shader m_Shader;
        [SerializeField] List<Prop> m_Props = new List<Prop>();
        [SerializeField] List<string> m_Keywords = new List<string>();
        [SerializeField] int m_RenderQueue = -1;

        Material() { }
        public Material(Shader shader) { m_Shader = shader; if (shader != null) name = shader.name; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Shader = mat.m_Shader;
            m_RenderQueue = mat.m_RenderQueue;
            m_Keywords = new List<string>(mat.m_Keywords);
            m_Props = new List<Prop>();
            foreach (Prop p in mat.m_Props)
                m_Props.Add(new Prop { name = p.name, kind = p.kind, color = p.color, value = p.value, vector = p.vector, texture = p.texture, scale = p.scale, offset = p.offset });
        }

        Prop Find(string n, bool create)
        {
            foreach (Prop p in m_Props) if (p.name == n) return p;
            if (!create) return null;
            Prop np = new Prop { name = n };
            m_Props.Add(np);
            return np;
        }

        public void SetColor(string name, Color value) { Prop p = Find(name, true); p.kind = 0; p.color = value; }
        public Color GetColor(string name)
        {
            Prop p = Find(name, false);
            if (p != null) return p.kind == 2 ? new Color(p.vector.x, p.vector.y, p.vector.z, p.vector.w) : p.color;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetTexture(string name, Texture value) { Prop p = Find(name, true); p.kind = 3; p.texture = value; }
        public Texture GetTexture(string name) { Prop p = Find(name, false); return p == null ? null : p.texture; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetTextureScale(string name, Vector2 value) { Find(name, true).scale = value; }
        public Vector2 GetTextureScale(string name) { Prop p = Find(name, false); return p == null ? Vector2.one : p.scale; }
        public Vector2 GetTextureOffset(string name) { Prop p = Find(name, false); return p == null ? Vector2.zero : p.offset; }

    }

    /// <summary>A shader by name; global properties are kept (nothing draws with them).</summary>
    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

        Shader() { }

        public static int globalMaximumLOD { get; set; } = -1;

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                Shader s;
                // Any non-empty name yields a shader here, made on first request and then reused,
                // whereas Unity's Shader.Find returns null for a name that no shader in the build
                // has.
                if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }

        internal static void ResetState() { s_Globals.Clear(); globalMaximumLOD = -1; }

        public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }
    }

    public enum RenderTextureFormat { Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    /// <summary>A render target: nothing is ever drawn into it, so reading it back gives a blank picture.</summary>
    public partial class RenderTexture : Texture
    {

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }
        /// <summary>
        /// readWrite is ignored here, whereas Unity uses it to choose linear or sRGB conversion for
        /// the texture's colour data.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        /// <summary>The target GL calls and ReadPixels use; null means the screen.</summary>
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

    }

    /// <summary>Low-level drawing: does nothing (no renderer).</summary>
    public static partial class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    /// <summary>A particle system's particles, as set by the scripts; nothing is emitted or simulated.</summary>
    public partial class ParticleSystem : Component
    {
        public partial struct Particle
        {
        }

    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}
