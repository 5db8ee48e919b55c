// Stand-in for the Unity engine: layers, colliders, Rigidbody and Physics queries. There is no simulation
// (no gravity, forces or contacts: a Rigidbody holds its settings); Physics.Raycast tests rays against the
// enabled BoxColliders and MeshColliders (their mesh's triangles) on active objects, with layer masks and
// distance, as Unity does: a ray that starts inside a box doesn't hit it, and a mesh triangle is hit only from
// its front side (clockwise winding seen from the front, the side a renderer draws) unless
// Physics.queriesHitBackfaces is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    /// <summary>A bit mask of layers; the layer names are a fixed table (the names the scripts and scenes use).</summary>
    [Serializable]
    public partial struct LayerMask
    {
        [SerializeField] int m_Mask;

        static readonly string[] s_Names = BuildNames();
        static string[] BuildNames()
        {
            string[] n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[8] = "Floor"; n[9] = "Wall"; n[10] = "Ceiling";
            n[12] = "Products"; n[13] = "Handle"; n[14] = "Box";
            return n;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] ?? string.Empty : string.Empty; }
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }
        public override string ToString() { return m_Mask.ToString(); }
    }

    public partial struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal, m_Barycentric;
        internal float m_Distance;
        internal int m_TriangleIndex;
        internal Vector2 m_UV;
        internal Collider m_Collider;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public Collider collider { get { return m_Collider; } }
        /// <summary>The hit Rigidbody's transform, or else the collider's (as in Unity).</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                Rigidbody rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }
    }

    public partial class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        /// <summary>The nearest Rigidbody on this object or a parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>
        /// The base test never hits, so a collider type that doesn't override it is never found by
        /// Physics.Raycast here, whereas Unity's ray queries test every collider shape.
        /// </summary>
        internal virtual bool Intersect(Ray ray, float maxDistance, bool backfaces, ref RaycastHit hit) { return false; }

        internal static Vector3 WorldNormal(Transform t, Vector3 localNormal)
        {
            return t.worldToLocalMatrix.transpose.MultiplyVector(localNormal).normalized;
        }
    }

    public partial class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override bool Intersect(Ray ray, float maxDistance, bool backfaces, ref RaycastHit hit)
        {
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin);
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 e = new Vector3(Mathf.Abs(m_Size.x), Mathf.Abs(m_Size.y), Mathf.Abs(m_Size.z)) * 0.5f;
            Vector3 min = m_Center - e, max = m_Center + e;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            // a ray that starts inside the box doesn't hit it
            if (axis < 0 || tEnter < 0f || tEnter > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit.m_Collider = this;
            hit.m_Distance = tEnter;
            hit.m_Point = ray.origin + ray.direction * tEnter;
            hit.m_Normal = WorldNormal(t, n);
            hit.m_TriangleIndex = -1;
            hit.m_Barycentric = Vector3.zero;
            hit.m_UV = Vector2.zero;
            return true;
        }
    }

    public partial class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        internal override bool Intersect(Ray ray, float maxDistance, bool backfaces, ref RaycastHit hit)
        {
            if (m_Mesh == null) return false;
            Vector3[] v = m_Mesh.VerticesNoCopy;
            List<int> all = new List<int>();
            foreach (int[] sub in m_Mesh.SubMeshesNoCopy) all.AddRange(sub);
            int[] tris = all.ToArray();
            if (v.Length == 0 || tris.Length < 3) return false;
            Transform t = transform;
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3[] w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = m.MultiplyPoint3x4(v[i]);
            // a mirroring transform flips the winding; the front stays the side that was the front
            Vector3 c0 = m.GetColumn(0), c1 = m.GetColumn(1), c2 = m.GetColumn(2);
            float det = Vector3.Dot(Vector3.Cross(c0, c1), c2);
            float flip = det < 0f ? -1f : 1f;
            float best = maxDistance;
            int bestTri = -1;
            float bu = 0f, bv = 0f;
            Vector3 bestN = Vector3.zero;
            Vector3 dir = ray.direction, org = ray.origin;
            for (int k = 0; k + 2 < tris.Length; k += 3)
            {
                int ia = tris[k], ib = tris[k + 1], ic = tris[k + 2];
                if (ia >= w.Length || ib >= w.Length || ic >= w.Length) continue;
                Vector3 a = w[ia], e1 = w[ib] - a, e2 = w[ic] - a;
                Vector3 n = Vector3.Cross(e1, e2) * flip;
                float facing = Vector3.Dot(dir, n);
                if (facing == 0f || (facing > 0f && !backfaces)) continue;
                // Moller-Trumbore
                Vector3 p = Vector3.Cross(dir, e2);
                float det3 = Vector3.Dot(e1, p);
                if (Mathf.Abs(det3) < 1e-12f) continue;
                float inv = 1f / det3;
                Vector3 s = org - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float vv = Vector3.Dot(dir, q) * inv;
                if (vv < 0f || u + vv > 1f) continue;
                float dist = Vector3.Dot(e2, q) * inv;
                if (dist < 0f || dist > best) continue;
                best = dist; bestTri = k / 3; bu = u; bv = vv;
                bestN = (facing < 0f ? n : -n).normalized;
            }
            if (bestTri < 0) return false;
            hit.m_Collider = this;
            hit.m_Distance = best;
            hit.m_Point = org + dir * best;
            hit.m_Normal = bestN;
            hit.m_TriangleIndex = bestTri;
            hit.m_Barycentric = new Vector3(1f - bu - bv, bu, bv);
            Vector2[] uv = m_Mesh.UVNoCopy;
            if (uv.Length == v.Length)
            {
                int ia = tris[bestTri * 3], ib = tris[bestTri * 3 + 1], ic = tris[bestTri * 3 + 2];
                hit.m_UV = uv[ia] * (1f - bu - bv) + uv[ib] * bu + uv[ic] * bv;
            }
            else hit.m_UV = Vector2.zero;
            return true;
        }
    }

    /// <summary>A physics body's settings; nothing is simulated (no gravity or forces move it).</summary>
    public partial class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        [SerializeField] bool m_UseGravity = true;

        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesHitBackfaces { get; set; }
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// One bit set per layer of the layers it ignores, kept symmetric by IgnoreLayerCollision;
        /// here the bits are only recorded, since there are no contacts to filter, whereas in Unity
        /// they stop the two layers' colliders from colliding.
        /// </summary>
        static readonly int[] s_IgnoreCollision = new int[32];
        internal static void ResetState()
        {
            queriesHitTriggers = true;
            queriesHitBackfaces = false;
            gravity = new Vector3(0f, -9.81f, 0f);
            Array.Clear(s_IgnoreCollision, 0, s_IgnoreCollision.Length);
        }
        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) throw new ArgumentException("layer numbers must be between 0 and 31");
            if (ignore) { s_IgnoreCollision[layer1] |= 1 << layer2; s_IgnoreCollision[layer2] |= 1 << layer1; }
            else { s_IgnoreCollision[layer1] &= ~(1 << layer2); s_IgnoreCollision[layer2] &= ~(1 << layer1); }
        }

        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q, bool all)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 1e-12f || maxDistance < 0f) return hits;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Object o in EngineHost.AllLive(typeof(Collider), false))
            {
                Collider c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !triggers) continue;
                RaycastHit h = default(RaycastHit);
                if (!c.Intersect(ray, maxDistance, queriesHitBackfaces, ref h)) continue;
                if (!all && hits.Count > 0)
                {
                    if (h.m_Distance < hits[0].m_Distance) hits[0] = h;
                }
                else hits.Add(h);
            }
            if (all) hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(ray, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray, maxDistance, layerMask, queryTriggerInteraction, false).Count > 0;
        }
    }
}
