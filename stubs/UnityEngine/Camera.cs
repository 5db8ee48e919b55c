// Stand-in for the Unity engine: Camera (projection maths only; no renderer: Render draws nothing and command
// buffers are only held) and UnityEngine.Rendering's CommandBuffer/CameraEvent.
// Conventions as in Unity: the camera looks down its +z; fieldOfView is vertical, in degrees; screen space is in
// pixels from the bottom-left, with z the distance in world units in front of the camera (along its forward);
// viewport space is 0..1 across the camera's rect.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{

    public partial class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] RenderTexture m_TargetTexture;
        [NonSerialized] float m_Aspect = -1f;
        [NonSerialized] readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineHost.AllLive(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>Normalised viewport rect (0..1 of the screen or target texture), clamped to it.</summary>
        public Rect rect
        {
            get { return m_Rect; }
            set
            {
                float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
                float x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
                m_Rect = Rect.MinMaxRect(x0, y0, Mathf.Max(x0, x1), Mathf.Max(y0, y1));
            }
        }

        Vector2 TargetSize()
        {
            if (m_TargetTexture != null) return new Vector2(m_TargetTexture.width, m_TargetTexture.height);
            return new Vector2(Screen.width, Screen.height);
        }
        public Rect pixelRect
        {
            get
            {
                Vector2 s = TargetSize();
                return new Rect(m_Rect.x * s.x, m_Rect.y * s.y, m_Rect.width * s.x, m_Rect.height * s.y);
            }
            set
            {
                Vector2 s = TargetSize();
                rect = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y);
            }
        }

        /// <summary>Width over height of the pixel rect, unless set.</summary>
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            set { m_Aspect = value; }
        }

        // ---- conversions ----
        float HalfHeightAt(float distance)
        {
            return m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
            float hw = hh * aspect;
            return new Vector3(0.5f + 0.5f * l.x / hw, 0.5f + 0.5f * l.y / hh, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z);
            float hw = hh * aspect;
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>A ray from the near plane through the viewport point (z is ignored).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 dir = m_Orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        // ---- rendering: nothing is drawn ----
        /// <summary>Draws nothing (no renderer); a target texture reads back blank.</summary>
        public void Render() { }
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (buffer == null) throw new NullReferenceException("buffer is null");
            List<CommandBuffer> list;
            if (!m_CommandBuffers.TryGetValue(evt, out list)) m_CommandBuffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            List<CommandBuffer> list;
            if (m_CommandBuffers.TryGetValue(evt, out list)) list.Remove(buffer);
        }
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt)
        {
            List<CommandBuffer> list;
            return m_CommandBuffers.TryGetValue(evt, out list) ? list.ToArray() : new CommandBuffer[0];
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum CameraEvent { BeforeForwardOpaque = 10 }

    /// <summary>A list of rendering commands: held, never executed (no renderer).</summary>
    public class CommandBuffer : IDisposable
    {
        public void Dispose() { }
    }
}
