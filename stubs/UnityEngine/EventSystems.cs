// Stand-in for the Unity engine's event system: EventSystem.current, selection, pointer event data, handler
// interfaces, EventTrigger and ExecuteEvents; EventSystem.Click lets the host click an object as a tap would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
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

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual bool used { get { return m_Used; } }
        public virtual void Use() { m_Used = true; }
        public virtual void Reset() { m_Used = false; }
    }
    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject { get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; } set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); } }
    }
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance, depth;
        public int sortingLayer, sortingOrder;
        public Vector3 worldPosition, worldNormal;
        public Vector2 screenPosition;
        public bool isValid { get { return gameObject != null; } }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { eligibleForClick = false; pointerId = -1; }
        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        GameObject m_Press;
        public GameObject pointerPress { get { return m_Press; } set { if (m_Press != value) { lastPress = m_Press; m_Press = value; } } }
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
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
        /// <summary>
        /// Unlike Unity, which returns the event camera of the raycaster that produced the current
        /// raycast, this stub returns Camera.main whenever the current raycast has a gameObject,
        /// and null otherwise.
        /// </summary>
        public Camera enterEventCamera { get { return pointerCurrentRaycast.gameObject != null ? Camera.main : null; } }
        /// <summary>
        /// Unlike Unity, which returns the event camera of the raycaster behind the press raycast,
        /// this stub returns Camera.main whenever the press raycast has a gameObject, and null
        /// otherwise.
        /// </summary>
        public Camera pressEventCamera { get { return pointerPressRaycast.gameObject != null ? Camera.main : null; } }
    }
    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
    public enum MoveDirection { Left, Up, Right, Down, None }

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
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T t)) throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
            return t;
        }
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        static bool Valid<T>(Component c) where T : IEventSystemHandler
        {
            return c is T && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return go != null && go.activeInHierarchy && go.components.Any(c => Valid<T>(c));
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
        // Calls the handler on every enabled component of the object that has it; an exception is logged, as the engine does.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.components.Where(c => Valid<T>(c)).ToArray();
            foreach (var h in handlers)
            {
                if (!Valid<T>(h)) continue;
                try { functor((T)(object)h, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handlers.Length > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, callbackFunction);
            return go;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static readonly List<EventSystem> created = new List<EventSystem>();
        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set { int i = systems.IndexOf(value); if (i >= 0) { systems.RemoveAt(i); systems.Insert(0, value); } }
        }
        GameObject m_Selected;
        bool m_Selecting;
        public GameObject firstSelectedGameObject;
        public bool sendNavigationEvents { get; set; } = true;
        public int pixelDragThreshold { get; set; } = 10;
        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public GameObject lastSelectedGameObject { get; private set; }
        public bool alreadySelecting { get { return m_Selecting; } }
        /// <summary>
        /// Always true in this stub, unlike Unity, where it follows application focus and turns
        /// false while the application is unfocused.
        /// </summary>
        public bool isFocused { get { return true; } }

        protected override void Awake() { created.Add(this); }
        protected override void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
        protected override void OnDestroy() { systems.Remove(this); created.Remove(this); }
        protected override void Start() { if (firstSelectedGameObject != null && m_Selected == null) SetSelectedGameObject(firstSelectedGameObject); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
            m_Selecting = true;
            try
            {
                if (selected == m_Selected) return;
                ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
                lastSelectedGameObject = m_Selected;
                m_Selected = selected;
                ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_Selecting = false; }
        }
        /// <summary>
        /// Always false in this stub, unlike Unity, which asks the current input module whether the
        /// default pointer is over an object hit by a raycast.
        /// </summary>
        public bool IsPointerOverGameObject() { return false; }
        /// <summary>
        /// Always false for any pointer id in this stub, unlike Unity, which asks the current input
        /// module about the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
        /// <summary>
        /// This stub only clears the list, so callers always get no hits, unlike Unity, which runs
        /// every active raycaster and fills the list with their results, sorted.
        /// </summary>
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults) { raycastResults.Clear(); }

        // True when input goes through: no event system was ever made in the live scenes, or one is enabled.
        static bool InputOpen() { return current != null || !created.Any(e => e != null); }

        static bool Blocked(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null && g.enabled)
                {
                    if (!g.blocksRaycasts) return true;
                    if (g.ignoreParentGroups) break;
                }
            }
            return false;
        }

        // Screen position of an object: its RectTransform's place on an overlay canvas, or its position seen by the camera.
        public static Vector2 ScreenPositionOf(GameObject go)
        {
            var p = go.transform.position;
            var canvas = go.GetComponentInParent<Canvas>();
            Camera cam = null;
            if (canvas != null) { canvas = canvas.rootCanvas; if (canvas.renderMode != RenderMode.ScreenSpaceOverlay) cam = canvas.worldCamera; }
            else cam = Camera.main;
            if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return new Vector2(p.x, p.y);
            if (cam == null) cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(p) : new Vector2(p.x, p.y);
        }

        public static bool Click(GameObject go) { return go != null && Click(go, ScreenPositionOf(go)); }

        // A tap on the object: pointer down, up and click, each to the first object up the hierarchy that
        // handles it, as the engine's input module does. Returns whether a live handler took it (a
        // Selectable that is not interactable does not count).
        public static bool Click(GameObject go, Vector2 screenPosition)
        {
            if (go == null || !go.activeInHierarchy || !InputOpen() || Blocked(go)) return false;
            var es = current;
            var data = new PointerEventData(es)
            {
                position = screenPosition, pressPosition = screenPosition, delta = Vector2.zero,
                button = PointerEventData.InputButton.Left, eligibleForClick = true, clickCount = 1, clickTime = Time.unscaledTime,
                pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = screenPosition, worldPosition = go.transform.position },
                pointerEnter = go, rawPointerPress = go,
            };
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            if (es != null)
            {
                var sel = ExecuteEvents.GetEventHandler<ISelectHandler>(go);
                if (sel != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            }
            var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            var downTarget = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            bool took = Live<IPointerClickHandler>(clickTarget) || Live<IPointerDownHandler>(downTarget) || Live<IPointerUpHandler>(ExecuteEvents.GetEventHandler<IPointerUpHandler>(go));
            ExecuteEvents.Execute(downTarget, data, ExecuteEvents.pointerDownHandler);
            var press = downTarget ?? clickTarget;
            data.pointerPress = press;
            ExecuteEvents.Execute(press ?? go, data, ExecuteEvents.pointerUpHandler);
            if (press != null && press == ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) && data.eligibleForClick)
                ExecuteEvents.Execute(press, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            return took;
        }
        static bool Live<T>(GameObject target) where T : IEventSystemHandler
        {
            if (target == null) return false;
            foreach (var c in target.GetComponents<T>())
            {
                var comp = c as Component;
                if (comp is UnityEngine.UI.Selectable s) { if (s.IsActive() && s.IsInteractable()) return true; }
                else if (!(comp is Behaviour b) || b.isActiveAndEnabled) return true;
            }
            return false;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>
        /// Unity declares this abstract, so each raycaster supplies its own camera; here it is a
        /// virtual that gives null unless overridden.
        /// </summary>
        public virtual Camera eventCamera { get { return null; } }
        /// <summary>
        /// Unity declares this abstract, so each raycaster appends its own hits; here the body is
        /// empty and appends nothing unless overridden.
        /// </summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14, Submit = 15, Cancel = 16
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler,
        IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID = EventTriggerType.PointerClick; public TriggerEvent callback = new TriggerEvent(); }

        [SerializeField] List<Entry> m_Delegates;
        public List<Entry> triggers { get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; } set { m_Delegates = value; } }
        public List<Entry> delegates { get { return triggers; } set { triggers = value; } }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
        public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
        public virtual void OnScroll(PointerEventData eventData) { Execute(EventTriggerType.Scroll, eventData); }
        public virtual void OnMove(AxisEventData eventData) { Execute(EventTriggerType.Move, eventData); }
        public virtual void OnUpdateSelected(BaseEventData eventData) { Execute(EventTriggerType.UpdateSelected, eventData); }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { Execute(EventTriggerType.InitializePotentialDrag, eventData); }
        public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
        public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
        public virtual void OnCancel(BaseEventData eventData) { Execute(EventTriggerType.Cancel, eventData); }
    }
}
