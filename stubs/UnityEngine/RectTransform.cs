// Stand-in for the Unity engine: RectTransform geometry and RectTransformUtility.
// A RectTransform's rect comes from its parent's rect, its anchors, sizeDelta and pivot, as in Unity; its
// localPosition (kept by Transform) is the pivot's place, so anchoredPosition is derived from it. When a rect
// changes size (sizeDelta, anchors, pivot, offsets, a new parent, the root canvas following the screen), the
// children keep their anchoredPosition, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }
        Vector2 SizeIn(Rect pr) { return Vector2.Scale(pr.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta; }
        Vector2 AnchorReference(Rect pr)
        {
            Vector2 min = pr.min + Vector2.Scale(m_AnchorMin, pr.size);
            Vector2 max = pr.min + Vector2.Scale(m_AnchorMax, pr.size);
            return min + Vector2.Scale(max - min, m_Pivot);
        }

        /// <summary>The rect in this transform's own space (the pivot at the origin).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = SizeIn(ParentRect());
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference(ParentRect()); }
            set
            {
                Vector2 p = AnchorReference(ParentRect()) + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }
        public Vector2 pivot { get { return m_Pivot; } set { ChangeLayout(() => m_Pivot = value, true); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { ChangeLayout(() => m_SizeDelta = value, false); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 a = anchoredPosition;
                ChangeLayout(() => m_SizeDelta -= offset, false);
                anchoredPosition = a + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 a = anchoredPosition;
                ChangeLayout(() => m_SizeDelta += offset, false);
                anchoredPosition = a + Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>Makes the rect this size along the axis, keeping anchors (sizeDelta takes up the difference).</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ParentRect().size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        /// <summary>Corners in this transform's space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        /// <summary>Corners in world space (for a Screen Space Overlay canvas: screen pixels).</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        // ---- keeping children's anchored positions across a change of rect ----
        internal void ChangeLayout(System.Action change, bool includeSelf)
        {
            List<KeyValuePair<RectTransform, Vector2>> snap = Snapshot(includeSelf);
            change();
            Restore(snap);
        }

        List<KeyValuePair<RectTransform, Vector2>> Snapshot(bool includeSelf)
        {
            List<KeyValuePair<RectTransform, Vector2>> list = new List<KeyValuePair<RectTransform, Vector2>>();
            if (includeSelf) list.Add(new KeyValuePair<RectTransform, Vector2>(this, anchoredPosition));
            Collect(this, list);
            return list;
        }
        static void Collect(Transform t, List<KeyValuePair<RectTransform, Vector2>> list)
        {
            foreach (Transform c in t.m_Children)
            {
                RectTransform rt = c as RectTransform;
                if (rt == null) continue;
                list.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.anchoredPosition));
                Collect(rt, list);
            }
        }
        static void Restore(List<KeyValuePair<RectTransform, Vector2>> snap)
        {
            foreach (KeyValuePair<RectTransform, Vector2> kv in snap)
            {
                RectTransform rt = kv.Key;
                Vector2 p = rt.AnchorReference(rt.ParentRect()) + kv.Value;
                Vector3 lp = rt.m_LocalPosition;
                if (lp.x != p.x || lp.y != p.y) rt.localPosition = new Vector3(p.x, p.y, lp.z);
            }
        }

        // Across a change of parent (and from an original to its clone): the anchored positions of the subtree in
        // pre-order, put back on a subtree of the same shape.
        internal override object SnapshotLayout()
        {
            List<Vector2?> list = new List<Vector2?>();
            Preorder(this, t => list.Add(t is RectTransform rt ? rt.anchoredPosition : (Vector2?)null));
            return list;
        }
        internal override void RestoreLayout(object snapshot, bool includeSelf)
        {
            List<Vector2?> snap = snapshot as List<Vector2?>;
            if (snap == null) return;
            List<KeyValuePair<RectTransform, Vector2>> pairs = new List<KeyValuePair<RectTransform, Vector2>>();
            int i = 0;
            Preorder(this, t =>
            {
                if (i < snap.Count && snap[i].HasValue && t is RectTransform rt && (includeSelf || rt != this))
                    pairs.Add(new KeyValuePair<RectTransform, Vector2>(rt, snap[i].Value));
                i++;
            });
            Restore(pairs);
        }
        static void Preorder(Transform t, System.Action<Transform> visit)
        {
            visit(t);
            foreach (Transform c in t.m_Children) Preorder(c, visit);
        }
    }

    /// <summary>Screen/rect conversions; a null camera means a Screen Space Overlay canvas (world = screen pixels).</summary>
    public static class RectTransformUtility
    {
        internal static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(screenPos);
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            // Only a ray parallel to the rect's plane returns false in this stub. When the plane
            // lies behind the ray's origin, t comes out negative and a point behind the ray is
            // returned. Unity goes through Plane.Raycast here and returns false in that case.
            if (Mathf.Abs(denom) < 1e-8f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.origin + ray.direction * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

    }
}
