// Stand-in for the Unity engine: Canvas and UnityEngine.UI (graphics, selectables, scroll views, the graphic
// raycaster). Nothing is drawn. A root canvas lays itself out as Unity's does, at the start of each frame and
// whenever it is queried: Screen Space Overlay covers the screen (world units = screen pixels, the origin at the
// bottom-left), and Screen Space Camera sits planeDistance in front of its camera covering its view.
// GraphicRaycaster.Raycast finds the active raycast-target graphics whose rect
// contains the screen point, topmost first. There are no layout groups: LayoutRebuilder does nothing.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public static partial class Input
    {
    }

    /// <summary>Canvases follow the screen, then the event system handles the frame's pointers: before any Update, as in Unity.</summary>
    internal static class UIFrame
    {
#pragma warning disable CA2255 // the engine's own start-up hook
        [ModuleInitializer]
        internal static void Init()
        {
            EngineHost.FrameStarting += OnFrame;
            EngineHost.Resetting += () =>
            {
                EventSystem.ResetState();
                BaseRaycaster.s_Raycasters.Clear();
                PointerHost.Reset();
                Physics.ResetState();
                Shader.ResetState();
                RenderTexture.active = null;
            };
        }
#pragma warning restore CA2255

        static void OnFrame()
        {
            Canvas.ForceUpdateCanvases();
            EventSystem es = EventSystem.current;
            if (es != null && es.isActiveAndEnabled) es.ProcessFrame();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] float m_PlaneDistance = 100f;
        [SerializeField] int m_SortingOrder;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; Layout(); } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; Layout(); } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; Layout(); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it gives the order in which the canvas is
        /// rendered, so every overlay GraphicRaycaster reports the same renderOrderPriority.
        /// </summary>
        public int renderOrder { get { return 0; } }
        public bool isRootCanvas { get { return FindParentCanvas() == null; } }
        public Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = FindParentCanvas(); p != null; p = p.FindParentCanvas()) c = p;
                return c;
            }
        }
        /// <summary>The scale of a root canvas, as set.</summary>
        public float scaleFactor
        {
            get { return isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor; }
            set { m_ScaleFactor = value; Layout(); }
        }

        Canvas FindParentCanvas()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Canvas c = t.gameObject.GetComponent<Canvas>();
                if (c != null && c.enabled) return c;
            }
            return null;
        }

        public static event WillRenderCanvases willRenderCanvases;
        public delegate void WillRenderCanvases();

        /// <summary>Lays out every active root canvas for the current screen and cameras.</summary>
        public static void ForceUpdateCanvases()
        {
            foreach (Object o in EngineHost.AllLive(typeof(Canvas), false)) ((Canvas)o).Layout();
            willRenderCanvases?.Invoke();
        }

        /// <summary>A root screen-space canvas's RectTransform follows the screen (or its camera's view).</summary>
        internal void Layout()
        {
            if (m_GameObject == null || !enabled || !isRootCanvas) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null || m_RenderMode == RenderMode.WorldSpace) return;
            float s = scaleFactor;
            if (s <= 0f) s = 1f;
            Vector2 size; Vector3 pos; Quaternion rot; float worldScale;
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera != null)
            {
                Rect pr = m_Camera.pixelRect;
                size = new Vector2(pr.width, pr.height) / s;
                Transform ct = m_Camera.transform;
                pos = ct.position + ct.forward * m_PlaneDistance;
                rot = ct.rotation;
                float halfHeight = m_Camera.orthographic ? m_Camera.orthographicSize : m_PlaneDistance * Mathf.Tan(m_Camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                worldScale = pr.height > 0f ? 2f * halfHeight / pr.height * s : s;
            }
            else
            {
                size = new Vector2(Screen.width, Screen.height) / s;
                pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
                rot = Quaternion.identity;
                worldScale = s;
            }
            if (rt.m_SizeDelta != size || rt.m_AnchorMin != Vector2.zero || rt.m_AnchorMax != Vector2.zero || rt.m_Pivot != new Vector2(0.5f, 0.5f))
                rt.ChangeLayout(() => { rt.m_SizeDelta = size; rt.m_AnchorMin = Vector2.zero; rt.m_AnchorMax = Vector2.zero; rt.m_Pivot = new Vector2(0.5f, 0.5f); }, false);
            if (rt.position != pos) rt.position = pos;
            if (rt.rotation != rot) rt.rotation = rot;
            Vector3 ps = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            Vector3 ls = new Vector3(worldScale / (ps.x == 0f ? 1f : ps.x), worldScale / (ps.y == 0f ? 1f : ps.y), worldScale / (ps.z == 0f ? 1f : ps.z));
            if (rt.localScale != ls) rt.localScale = ls;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Something drawn on a canvas (here: its colour, material and raycast settings; nothing is drawn).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public static Material defaultGraphicMaterial { get { if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }; return s_DefaultUI; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>An active graphic takes every point of its rect (no masks, no alpha testing: nothing is drawn).</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>How much of a Filled image shows, clamped to 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public override string ToString() { return m_Text; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {

        [SerializeField] bool m_IgnoreReversedGraphics = true;

        Canvas canvas { get { return GetComponent<Canvas>(); } }
        public override int sortOrderPriority
        {
            get { Canvas c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
        }
        public override int renderOrderPriority
        {
            get { Canvas c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.rootCanvas.renderOrder : base.renderOrderPriority; }
        }
        /// <summary>Null for an overlay canvas (or a camera canvas without its camera); else its camera, or Camera.main.</summary>
        public override Camera eventCamera { get { Canvas c = canvas; return c == null ? null : CameraOf(c); } }

        internal static Camera CameraOf(Canvas c)
        {
            if (c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
            return c.worldCamera != null ? c.worldCamera : Camera.main;
        }

        /// <summary>The graphics drawn on the canvas (active objects, not those of a nested canvas), in draw order.</summary>
        internal static List<Graphic> GraphicsOf(Canvas c)
        {
            List<Graphic> list = new List<Graphic>();
            if (c.gameObject.activeInHierarchy) Walk(c.transform, c, list);
            return list;
        }
        static void Walk(Transform t, Canvas c, List<Graphic> list)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf) return;
            if (go != c.gameObject)
            {
                Canvas nested = go.GetComponent<Canvas>();
                if (nested != null && nested.enabled) return;
            }
            foreach (Graphic g in go.GetComponents<Graphic>()) if (g.enabled) list.Add(g);
            foreach (Transform child in t.m_Children) Walk(child, c, list);
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.enabled) return;
            c.rootCanvas.Layout();
            Camera cam = CameraOf(c);
            Vector2 pos = eventData.position;
            if (cam != null)
            {
                Vector3 vp = cam.ScreenToViewportPoint(pos);
                if (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f) return;
            }
            List<Graphic> graphics = GraphicsOf(c);
            List<KeyValuePair<Graphic, int>> hits = new List<KeyValuePair<Graphic, int>>();
            for (int i = 0; i < graphics.Count; i++)
            {
                Graphic g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled) continue;
                RectTransform rt = g.rectTransform;
                if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, pos, cam)) continue;
                if (cam != null && cam.WorldToScreenPoint(rt.position).z > cam.farClipPlane) continue;
                if (!g.Raycast(pos, cam)) continue;
                // The graphic's index in GraphicsOf's walk stands for its depth (kept as
                // RaycastResult.depth), where Unity uses the CanvasRenderer's absolute depth;
                // sorting on it puts graphics met later in the walk (children, later siblings)
                // first.
                hits.Add(new KeyValuePair<Graphic, int>(g, i));
            }
            hits.Sort((a, b) => b.Value.CompareTo(a.Value));
            Ray ray = RectTransformUtility.ScreenPointToRay(cam, pos);
            foreach (KeyValuePair<Graphic, int> h in hits)
            {
                Transform t = h.Key.transform;
                Vector3 fwd = t.rotation * Vector3.forward;
                if (m_IgnoreReversedGraphics)
                {
                    Vector3 look = cam == null ? Vector3.forward : cam.transform.rotation * Vector3.forward;
                    if (Vector3.Dot(look, fwd) <= 0f) continue;
                }
                float distance = 0f;
                if (cam != null)
                {
                    float denom = Vector3.Dot(fwd, ray.direction);
                    distance = Mathf.Abs(denom) < 1e-8f ? 0f : Vector3.Dot(fwd, t.position - ray.origin) / denom;
                    if (distance < 0f) continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = h.Key.gameObject,
                    module = this,
                    distance = distance,
                    screenPosition = pos,
                    index = resultAppendList.Count,
                    depth = h.Value,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = ray.origin + ray.direction * distance,
                    worldNormal = -fwd,
                });
            }
        }
    }

    /// <summary>No layout groups exist in this stand-in: rebuilding a layout changes nothing.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    // ---------------------------------------------------------------- selectables

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {

        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        /// <summary>
        /// Only held: no state transition ever tints or swaps this graphic, unlike Unity's
        /// Selectable, which by default fades its colour as the pointer and selection state change.
        /// </summary>
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }
        protected bool hasSelection { get; private set; }

        /// <summary>
        /// Reads only the serialized flag; Unity's Selectable also returns false when a parent
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            EventSystem es = EventSystem.current;
            // Selects whenever interactable and an event system exists; Unity also skips selection
            // when the navigation mode is None, a setting this stub does not have.
            if (IsInteractable() && es != null) es.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
        protected override void OnDisable()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            base.OnDisable();
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
        /// <summary>A left click on an active, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] Graphic m_Graphic;
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        /// <summary>The checkmark (held; nothing is drawn).</summary>
        public Graphic graphic { get { return m_Graphic; } set { m_Graphic = value; } }
        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }
        /// <summary>Setting a new value fires onValueChanged; in a group, turning one on turns the others off.</summary>
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }
        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            ToggleGroup old = m_Group;
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && newGroup != old && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            bool old = m_IsOn;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            // Fires only when the value really changed, so a switch-off refused by a group without
            // allowSwitchOff sends nothing here; Unity invokes onValueChanged with true in that
            // case.
            if (sendCallback && m_IsOn != old) m_OnValueChanged.Invoke(m_IsOn);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }
        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        /// <summary>Whether every toggle of the group may be off; if not, turning the one that is on off is refused.</summary>
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void NotifyToggleOn(Toggle toggle) { NotifyToggleOn(toggle, true); }
        public void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            if (toggle == null || !m_Toggles.Contains(toggle)) throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        /// <summary>Clamped to min..max; a change fires onValueChanged.</summary>
        public virtual float value { get { return m_Value; } set { Set(value, true); } }

        void Set(float input, bool sendCallback)
        {
            // Only clamps to the range; this stub has no wholeNumbers option to round the value as
            // Unity's Slider can.
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] Text m_TextComponent;
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] bool m_Focused;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        /// <summary>The text; a change fires onValueChanged and shows in textComponent.</summary>
        public string text { get { return m_Text; } set { SetText(value, true); } }

        void SetText(string value, bool sendCallback)
        {
            // No character limit, content type or validation is applied to the new text here,
            // unlike Unity's InputField.
            value = value ?? string.Empty;
            if (m_Text == value) return;
            m_Text = value;
            UpdateLabel();
            if (sendCallback) m_OnValueChanged.Invoke(m_Text);
        }
        void UpdateLabel()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_Text;
        }
        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { m_Focused = false; base.OnDisable(); }

        /// <summary>
        /// Focus is taken at once here; Unity's InputField only marks itself to activate and takes
        /// focus on its next update.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }
        /// <summary>Ends editing: onEndEdit fires with the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !m_Focused) ActivateInputField(); }

        /// <summary>Stand-in host API: the user types this text and finishes editing (onValueChanged, then onEndEdit).</summary>
        public void EnterText(string value)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_Focused = true;
            text = value;
            DeactivateInputField();
        }
    }

    /// <summary>
    /// An empty Selectable: no options, value or onValueChanged, unlike Unity's Dropdown.
    /// </summary>
    public class Dropdown : Selectable { }

    /// <summary>
    /// A scroll view: dragging moves content inside the viewport (clamped or springing back at once when let go;
    /// no inertia), and onValueChanged fires in LateUpdate when the content has moved or changed size, with the
    /// normalised position (0 = bottom/left, 1 = top/right), as in Unity.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_PointerStartLocalCursor, m_ContentStartPosition, m_PrevPosition;
        [NonSerialized] Bounds m_ContentBounds, m_ViewBounds, m_PrevContentBounds, m_PrevViewBounds;
        [NonSerialized] bool m_Dragging, m_HasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalizedPosition(value, 1); } }

        float GetNormalized(int axis)
        {
            UpdateBounds();
            float cs = m_ContentBounds.size[axis], vs = m_ViewBounds.size[axis];
            if (cs <= vs || Mathf.Approximately(cs, vs)) return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / (cs - vs);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hidden = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float contentMin = m_ViewBounds.min[axis] - value * hidden;
            Vector2 a = m_Content.anchoredPosition;
            float newPos = a[axis] + contentMin - m_ContentBounds.min[axis];
            if (Mathf.Abs(a[axis] - newPos) > 0.01f)
            {
                a[axis] = newPos;
                m_Content.anchoredPosition = a;
                UpdateBounds();
            }
        }

        void UpdateBounds()
        {
            RectTransform view = viewRect;
            if (view == null) return;
            Rect vr = view.rect;
            m_ViewBounds = new Bounds(new Vector3(vr.center.x, vr.center.y, 0f), new Vector3(vr.size.x, vr.size.y, 0f));
            if (m_Content == null) { m_ContentBounds = new Bounds(); return; }
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (Vector3 c in corners)
            {
                Vector3 v = view.InverseTransformPoint(c);
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            Bounds b = new Bounds(min, Vector3.zero);
            b.Encapsulate(max);
            // content smaller than the view is padded to the view's size about its pivot
            Vector3 size = b.size, center = b.center;
            Vector2 pivot = m_Content.pivot;
            for (int i = 0; i < 2; i++)
            {
                float excess = m_ViewBounds.size[i] - size[i];
                if (excess > 0f) { center[i] -= excess * (pivot[i] - 0.5f); size[i] = m_ViewBounds.size[i]; }
            }
            b.size = size;
            b.center = center;
            m_ContentBounds = b;
        }

        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentBounds.min, max = m_ContentBounds.max;
            if (m_Horizontal)
            {
                min.x += delta.x; max.x += delta.x;
                if (min.x > m_ViewBounds.min.x) offset.x = m_ViewBounds.min.x - min.x;
                else if (max.x < m_ViewBounds.max.x) offset.x = m_ViewBounds.max.x - max.x;
            }
            if (m_Vertical)
            {
                min.y += delta.y; max.y += delta.y;
                if (max.y < m_ViewBounds.max.y) offset.y = m_ViewBounds.max.y - max.y;
                else if (min.y > m_ViewBounds.min.y) offset.y = m_ViewBounds.min.y - min.y;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 a = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = a.x;
            if (!m_Vertical) position.y = a.y;
            if (position != a)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            UpdateBounds();
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local);
            m_PointerStartLocalCursor = local;
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0f) position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0f) position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
            }
            SetContentAnchoredPosition(position);
        }
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            UpdateBounds();
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        protected override void OnDisable() { m_Dragging = false; m_HasPrev = false; base.OnDisable(); }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            UpdateBounds();
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && offset != Vector2.zero) SetContentAnchoredPosition(m_Content.anchoredPosition + offset);
            if (!m_HasPrev) { UpdatePrevData(); return; }
            if (m_ViewBounds != m_PrevViewBounds || m_ContentBounds != m_PrevContentBounds || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
        }
        void UpdatePrevData()
        {
            m_PrevPosition = m_Content.anchoredPosition;
            m_PrevViewBounds = m_ViewBounds;
            m_PrevContentBounds = m_ContentBounds;
            m_HasPrev = true;
        }
    }
}
