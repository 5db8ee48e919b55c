// Stand-in for the Unity engine: UnityEngine.EventSystems. The EventSystem turns the frame's touches (or the
// host's mouse) into pointer events on UI objects, as Unity's StandaloneInputModule does: at the start of each
// frame (before Update) it raycasts the pointer against the canvases (GraphicRaycaster), sends pointer
// down/up/click, enter/exit and drag events up the hierarchy to the first handler, and selects the pressed
// Selectable. PointerHost is this stand-in's own host API (not Unity's) for sending the same events to an
// object directly.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() { m_Used = false; }
        public virtual void Use() { m_Used = true; }
        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public BaseInputModule currentInputModule { get { return m_EventSystem != null ? m_EventSystem.currentInputModule : null; } }
        public GameObject selectedObject
        {
            get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed = 0, Released = 1, PressedAndReleased = 2, NotChanged = 3 }

        GameObject m_PointerPress;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public Camera enterEventCamera { get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; } }
        public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; } }
        public GameObject pointerPress
        {
            get { return m_PointerPress; }
            set
            {
                if (m_PointerPress == value) return;
                lastPress = m_PointerPress;
                m_PointerPress = value;
            }
        }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
        public override string ToString()
        {
            return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>pointerEnter</b>: " + pointerEnter +
                   "\n<b>pointerPress</b>: " + pointerPress + "\n<b>pointerDrag</b>: " + pointerDrag + "\n<b>Current Raycast:</b>\n" + pointerCurrentRaycast;
        }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;
        public bool isValid { get { return module != null && gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }
        public override string ToString()
        {
            if (!isValid) return string.Empty;
            return "Name: " + gameObject + "\nmodule: " + module + "\ndistance: " + distance + "\ndepth: " + depth + "\nscreenPosition: " + screenPosition;
        }
    }

    /// <summary>The base of the UI components: the message methods Unity calls, and IsActive.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T t = data as T;
            if (t == null) throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data == null ? "null" : data.GetType().Name, typeof(T).Name));
            return t;
        }

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IScrollHandler> scrollHandler = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
        public static readonly EventFunction<IUpdateSelectedHandler> updateSelectedHandler = (h, d) => h.OnUpdateSelected(d);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static readonly EventFunction<ICancelHandler> cancelHandler = (h, d) => h.OnCancel(d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        /// <summary>Calls the handler on every active component of the object that implements T; an exception is logged. True when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                try { functor(h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the first object from root upwards that handles it; that object, or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        /// <summary>The first object from root upwards that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public virtual int renderOrderPriority { get { return int.MinValue; } }
        public BaseRaycaster rootRaycaster { get { return this; } }

        protected override void OnEnable() { base.OnEnable(); if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this); }
        protected override void OnDisable() { s_Raycasters.Remove(this); base.OnDisable(); }
        public override string ToString() { return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority; }

        internal static List<BaseRaycaster> Active()
        {
            s_Raycasters.RemoveAll(r => r == null);
            return s_Raycasters.FindAll(r => r.IsActive());
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] bool m_sendNavigationEvents = true;
        [SerializeField] int m_DragThreshold = 10;
        GameObject m_CurrentSelected;
        BaseInputModule m_CurrentInputModule;
        bool m_SelectionGuard;

        /// <summary>The first enabled EventSystem.</summary>
        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set
            {
                int i = s_Systems.IndexOf(value);
                if (i < 0) return;
                s_Systems.RemoveAt(i);
                s_Systems.Insert(0, value);
            }
        }

        internal static void ResetState() { s_Systems.Clear(); }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public BaseInputModule currentInputModule { get { return m_CurrentInputModule; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }
        public bool isFocused { get { return true; } }

        protected override void OnEnable() { base.OnEnable(); if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDisable()
        {
            if (m_CurrentInputModule != null) { m_CurrentInputModule.DeactivateModule(); m_CurrentInputModule = null; }
            s_Systems.Remove(this);
            base.OnDisable();
        }
        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null) SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            m_SelectionGuard = true;
            if (selected == m_CurrentSelected) { m_SelectionGuard = false; return; }
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        /// <summary>Every raycaster's hits under the pointer, the topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { RaycastAllStatic(eventData, raycastResults); }

        internal static void RaycastAllStatic(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster r in BaseRaycaster.Active()) r.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        static int Compare(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module)
            {
                Camera lc = lhs.module.eventCamera, rc = rhs.module.eventCamera;
                if (lc != null && rc != null && lc.depth != rc.depth) return rc.depth.CompareTo(lc.depth);
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority) return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority) return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
            }
            if (lhs.sortingLayer != rhs.sortingLayer) return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
            if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.depth != rhs.depth && lhs.module == rhs.module) return rhs.depth.CompareTo(lhs.depth);
            if (lhs.distance != rhs.distance) return lhs.distance.CompareTo(rhs.distance);
            return lhs.index.CompareTo(rhs.index);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(PointerInputModule.kMouseLeftId); }
        /// <summary>Whether the pointer (a touch's fingerId, or -1 the mouse) is over a UI object, as the input module last saw it.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return m_CurrentInputModule != null && m_CurrentInputModule.IsPointerOverGameObject(pointerId); }

        /// <summary>The frame's input: the first enabled input module on this object processes it.</summary>
        internal void ProcessFrame()
        {
            BaseInputModule module = null;
            foreach (BaseInputModule m in GetComponents<BaseInputModule>())
                if (m.IsActive() && m.IsModuleSupported() && m.ShouldActivateModule()) { module = m; break; }
            if (module != m_CurrentInputModule)
            {
                if (m_CurrentInputModule != null) m_CurrentInputModule.DeactivateModule();
                m_CurrentInputModule = module;
                if (module != null) module.ActivateModule();
            }
            if (m_CurrentInputModule != null) m_CurrentInputModule.Process();
            if (m_CurrentSelected != null) ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (RaycastResult r in candidates) if (r.gameObject != null) return r;
            return new RaycastResult();
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;
        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }
        public override bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData d;
            return m_PointerData.TryGetValue(pointerId, out d) && d.pointerEnter != null;
        }
        public override void DeactivateModule()
        {
            foreach (PointerEventData d in m_PointerData.Values) PointerLogic.Exit(d, null);
            m_PointerData.Clear();
            EventSystem es = eventSystem;
            if (es != null) es.SetSelectedGameObject(null, new BaseEventData(es));
        }
    }

    /// <summary>Touches (each finger its pointer) or, when there are none and the host drives the mouse, the left mouse button.</summary>
    public class StandaloneInputModule : PointerInputModule
    {
        readonly HashSet<int> m_Seen = new HashSet<int>();

        public override void Process()
        {
            EventSystem es = eventSystem;
            if (es == null) return;
            m_Seen.Clear();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch t = Input.GetTouch(i);
                    m_Seen.Add(t.fingerId);
                    PointerEventData pe;
                    bool created = GetPointerData(t.fingerId, out pe, true);
                    bool released = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                    // a finger seen for the first time without a Began phase is pressed too
                    bool pressed = t.phase == TouchPhase.Began || (created && !released);
                    pe.delta = pressed ? Vector2.zero : t.position - pe.position;
                    pe.position = t.position;
                    pe.button = PointerEventData.InputButton.Left;
                    GameObject over = Raycast(es, pe);
                    if (pressed) PointerLogic.Press(pe, over, es);
                    if (!released)
                    {
                        PointerLogic.Move(pe, over);
                        PointerLogic.Drag(pe, es);
                    }
                    else
                    {
                        PointerLogic.Release(pe, over);
                        PointerLogic.Exit(pe, null);
                        m_PointerData.Remove(t.fingerId);
                    }
                }
            }
            else if (Input.mousePresent)
            {
                PointerEventData pe;
                GetPointerData(kMouseLeftId, out pe, true);
                m_Seen.Add(kMouseLeftId);
                Vector2 pos = Input.mousePosition;
                pe.delta = pos - pe.position;
                pe.position = pos;
                pe.button = PointerEventData.InputButton.Left;
                GameObject over = Raycast(es, pe);
                PointerLogic.Move(pe, over);
                if (Input.GetMouseButtonDown(0)) PointerLogic.Press(pe, over, es);
                if (Input.GetMouseButtonUp(0)) PointerLogic.Release(pe, over);
                else if (Input.GetMouseButton(0)) PointerLogic.Drag(pe, es);
                if (pe.scrollDelta.sqrMagnitude > 0f) ExecuteEvents.ExecuteHierarchy(ExecuteEvents.GetEventHandler<IScrollHandler>(over), pe, ExecuteEvents.scrollHandler);
            }
            // a finger that went away without an Ended phase is released where it was
            foreach (int id in new List<int>(m_PointerData.Keys))
            {
                if (m_Seen.Contains(id)) continue;
                PointerEventData pe = m_PointerData[id];
                if (id != kMouseLeftId) { PointerLogic.Release(pe, pe.pointerCurrentRaycast.gameObject); PointerLogic.Exit(pe, null); m_PointerData.Remove(id); }
            }
        }

        GameObject Raycast(EventSystem es, PointerEventData pe)
        {
            es.RaycastAll(pe, m_RaycastResultCache);
            RaycastResult first = FindFirstRaycast(m_RaycastResultCache);
            pe.pointerCurrentRaycast = first;
            m_RaycastResultCache.Clear();
            return first.gameObject;
        }
    }

    /// <summary>What an input module does with one pointer (shared by StandaloneInputModule and PointerHost).</summary>
    internal static class PointerLogic
    {
        internal static void Press(PointerEventData pe, GameObject over, EventSystem es)
        {
            pe.eligibleForClick = true;
            pe.delta = Vector2.zero;
            pe.dragging = false;
            pe.useDragThreshold = true;
            pe.pressPosition = pe.position;
            pe.pointerPressRaycast = pe.pointerCurrentRaycast;

            if (es != null)
            {
                GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(over);
                if (selectHandler != es.currentSelectedGameObject) es.SetSelectedGameObject(null, pe);
            }
            Move(pe, over);

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(over, pe, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            float time = Time.unscaledTime;
            if (pressed == pe.lastPress && pressed != null)
            {
                pe.clickCount = time - pe.clickTime < 0.3f ? pe.clickCount + 1 : 1;
            }
            else pe.clickCount = 1;
            pe.clickTime = time;
            pe.pointerPress = pressed;
            pe.rawPointerPress = over;
            pe.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            if (pe.pointerDrag != null) ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.initializePotentialDrag);
        }

        internal static void Release(PointerEventData pe, GameObject over)
        {
            ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerUpHandler);
            GameObject upHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (pe.pointerPress != null && pe.pointerPress == upHandler && pe.eligibleForClick)
                ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerClickHandler);
            else if (pe.pointerDrag != null && pe.dragging)
                ExecuteEvents.ExecuteHierarchy(over, pe, ExecuteEvents.dropHandler);
            pe.eligibleForClick = false;
            pe.pointerPress = null;
            pe.rawPointerPress = null;
            if (pe.pointerDrag != null && pe.dragging) ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.endDragHandler);
            pe.dragging = false;
            pe.pointerDrag = null;
        }

        internal static void Drag(PointerEventData pe, EventSystem es)
        {
            if (pe.pointerDrag == null) return;
            bool moving = pe.IsPointerMoving();
            int threshold = es != null ? es.pixelDragThreshold : 10;
            if (moving && !pe.dragging && (!pe.useDragThreshold || (pe.pressPosition - pe.position).sqrMagnitude >= threshold * threshold))
            {
                ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.beginDragHandler);
                pe.dragging = true;
            }
            if (pe.dragging && moving)
            {
                if (pe.pointerPress != pe.pointerDrag)
                {
                    ExecuteEvents.Execute(pe.pointerPress, pe, ExecuteEvents.pointerUpHandler);
                    pe.eligibleForClick = false;
                    pe.pointerPress = null;
                    pe.rawPointerPress = null;
                }
                ExecuteEvents.Execute(pe.pointerDrag, pe, ExecuteEvents.dragHandler);
            }
        }

        /// <summary>Pointer exit on the objects left, pointer enter on the objects entered (up the hierarchy, as in Unity).</summary>
        internal static void Move(PointerEventData pe, GameObject over)
        {
            if (pe.pointerEnter == over && (over == null ? pe.hovered.Count == 0 : pe.hovered.Contains(over))) return;
            List<GameObject> newChain = new List<GameObject>();
            for (Transform t = over == null ? null : over.transform; t != null; t = t.parent) newChain.Add(t.gameObject);
            foreach (GameObject g in pe.hovered.ToArray())
                if (!newChain.Contains(g))
                {
                    if (g != null) ExecuteEvents.Execute(g, pe, ExecuteEvents.pointerExitHandler);
                    pe.hovered.Remove(g);
                }
            pe.pointerEnter = over;
            for (int i = newChain.Count - 1; i >= 0; i--)
            {
                GameObject g = newChain[i];
                if (pe.hovered.Contains(g)) continue;
                ExecuteEvents.Execute(g, pe, ExecuteEvents.pointerEnterHandler);
                pe.hovered.Add(g);
            }
        }

        internal static void Exit(PointerEventData pe, GameObject over) { Move(pe, over); }
    }

    /// <summary>
    /// The stand-in's own host API (not Unity's): sends a pointer's events to a UI object directly, as the input
    /// module would for a finger on it (pointer down then up gives a click; a drag moves it past the threshold).
    /// Positions default to the centre of the object's rect on the screen.
    /// </summary>
    public static class PointerHost
    {
        static readonly Dictionary<int, PointerEventData> s_Data = new Dictionary<int, PointerEventData>();
        /// <summary>The pointer id used when none is given (apart from the touches' finger ids and the mouse's -1).</summary>
        public const int DefaultPointerId = 100;

        /// <summary>Where the object is on the screen: its rect's centre (a UI object) or its position seen by Camera.main.</summary>
        public static Vector2 ScreenPoint(GameObject target)
        {
            if (target == null) return Vector2.zero;
            Canvas.ForceUpdateCanvases();
            RectTransform rt = target.transform as RectTransform;
            if (rt != null)
            {
                Rect r = rt.rect;
                Vector3 world = rt.TransformPoint(r.center);
                Canvas canvas = UnityEngine.UI.Graphic.FindCanvas(target.transform);
                Camera cam = canvas == null ? null : UnityEngine.UI.GraphicRaycaster.CameraOf(canvas.rootCanvas);
                return RectTransformUtility.WorldToScreenPoint(cam, world);
            }
            Camera main = Camera.main;
            return main == null ? Vector2.zero : (Vector2)main.WorldToScreenPoint(target.transform.position);
        }

        /// <summary>The topmost UI object under a screen point (all raycasters), or null.</summary>
        public static GameObject Pick(Vector2 screenPoint)
        {
            Canvas.ForceUpdateCanvases();
            PointerEventData pe = new PointerEventData(EventSystem.current) { position = screenPoint };
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.RaycastAllStatic(pe, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }

        static PointerEventData Data(int pointerId)
        {
            PointerEventData pe;
            if (!s_Data.TryGetValue(pointerId, out pe)) s_Data[pointerId] = pe = new PointerEventData(EventSystem.current) { pointerId = pointerId };
            return pe;
        }
        static void Aim(PointerEventData pe, GameObject target, Vector2 pos)
        {
            pe.delta = pos - pe.position;
            pe.position = pos;
            pe.button = PointerEventData.InputButton.Left;
            RaycastResult r = new RaycastResult { gameObject = target, screenPosition = pos };
            Canvas canvas = target == null ? null : UnityEngine.UI.Graphic.FindCanvas(target.transform);
            if (canvas != null) r.module = canvas.GetComponent<BaseRaycaster>() ?? canvas.rootCanvas.GetComponent<BaseRaycaster>();
            pe.pointerCurrentRaycast = r;
        }

        /// <summary>Pointer down on the object (the first object from it upwards that handles it), selecting the pressed Selectable.</summary>
        public static PointerEventData Down(GameObject target, int pointerId = DefaultPointerId) { return Down(target, ScreenPoint(target), pointerId); }
        public static PointerEventData Down(GameObject target, Vector2 screenPoint, int pointerId = DefaultPointerId)
        {
            PointerEventData pe = Data(pointerId);
            Aim(pe, target, screenPoint);
            PointerLogic.Press(pe, target, EventSystem.current);
            return pe;
        }
        /// <summary>Pointer up over the object: pointer up to what was pressed, a click when it is the same object.</summary>
        public static PointerEventData Up(GameObject target, int pointerId = DefaultPointerId) { return Up(target, ScreenPoint(target), pointerId); }
        public static PointerEventData Up(GameObject target, Vector2 screenPoint, int pointerId = DefaultPointerId)
        {
            PointerEventData pe = Data(pointerId);
            Aim(pe, target, screenPoint);
            PointerLogic.Release(pe, target);
            PointerLogic.Exit(pe, null);
            s_Data.Remove(pointerId);
            return pe;
        }
        /// <summary>Down then up on the object: a click.</summary>
        public static void Click(GameObject target, int pointerId = DefaultPointerId)
        {
            Vector2 p = ScreenPoint(target);
            Down(target, p, pointerId);
            Up(target, p, pointerId);
        }
        /// <summary>Moves a pressed pointer (drag events once past the drag threshold); the object under it is the one given.</summary>
        public static PointerEventData Move(GameObject over, Vector2 screenPoint, int pointerId = DefaultPointerId)
        {
            PointerEventData pe = Data(pointerId);
            Aim(pe, over, screenPoint);
            PointerLogic.Move(pe, over);
            PointerLogic.Drag(pe, EventSystem.current);
            return pe;
        }
        /// <summary>Presses on the object at from, moves to to in steps (drag events), and releases there.</summary>
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps = 5, int pointerId = DefaultPointerId)
        {
            Down(target, from, pointerId);
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++) Move(target, Vector2.Lerp(from, to, i / (float)steps), pointerId);
            Up(target, to, pointerId);
        }
        /// <summary>Forgets pointers left pressed.</summary>
        public static void Reset() { s_Data.Clear(); }
    }
}
