// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, input modules, pointer events,
// ExecuteEvents) and the host's UI pointer (Host.Tap / PressUI / ReleaseUI): the host names the UI
// object under its pointer and the pointer-down/up/click (and drag) handlers run as the EventSystem
// would run them. No graphic raycasting (nothing is hit-tested by position), no keyboard navigation,
// no enter/exit or scroll events.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Reset() { used = false; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public float clickTime;
        public int clickCount;
        public bool eligibleForClick;
        public bool useDragThreshold = true;
        public bool dragging;
        public InputButton button;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;

        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag(ValidateEventData<PointerEventData>(e));

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T t) return t;
            throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
        }

        // The handlers on the object: components that implement T, active and enabled if Behaviours.
        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T h) || c == null) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add(h);
            }
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            // Unity's ExecuteEvents.Execute catches an exception thrown by a handler, logs it and
            // goes on to the next handler; here the exception leaves Execute and the remaining
            // handlers are not called.
            foreach (var h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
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
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        // The first enabled, living EventSystem.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold = 10;
        GameObject m_CurrentSelected;

        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (var m in GetComponents<BaseInputModule>()) if (m != null && m.isActiveAndEnabled) return m;
                return null;
            }
        }

        /// <summary>
        /// Only the field changes here; Unity also sends a deselect event to the old selection and
        /// a select event to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_CurrentSelected = selected; }

        protected override void OnEnable() { base.OnEnable(); if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        protected virtual void Update()
        {
            if (current != this) return;
            currentInputModule?.Process();
        }

        internal static void ResetStatics() { s_Systems.Clear(); }
    }

    /// <summary>
    /// A plain shared object here, with no component; Unity's BaseInput is a UIBehaviour added to
    /// the input module's GameObject, one per module.
    /// </summary>
    public class BaseInput
    {
        internal static readonly BaseInput shared = new BaseInput();
        public virtual int touchCount => Input.touchCount;
        public virtual Touch GetTouch(int index) => Input.GetTouch(index);
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public BaseInput input => BaseInput.shared;
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public abstract void Process();
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        // The touch's pointer data; what is under it is the UI object the host's pointer is down on.
        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            bool created = GetPointerData(input.fingerId, out var data, true);
            data.Reset();
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
            if (created) data.position = input.position;
            data.delta = pressed ? Vector2.zero : input.position - data.position;
            data.position = input.position;
            data.button = PointerEventData.InputButton.Left;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = HostPointer.Over, screenPosition = input.position };
            return data;
        }

        /// <summary>
        /// The pointerId is ignored here: any id answers whether the host's pointer is down on a
        /// live object, while Unity looks up that pointer's data and checks what it entered.
        /// </summary>
        public override bool IsPointerOverGameObject(int pointerId) => HostPointer.IsOver;

        // Begins the drag past the threshold; once dragging, the pressed object gets its pointer-up
        // and loses the click unless it is the dragged object.
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            // Unity also returns here when Cursor.lockState is Locked; this stub drags with the
            // cursor locked too.
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) return;
            if (!pointerEvent.dragging
                && (!pointerEvent.useDragThreshold
                    || (pointerEvent.pressPosition - pointerEvent.position).sqrMagnitude >= (float)eventSystem.pixelDragThreshold * eventSystem.pixelDragThreshold))
            {
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            if (pointerEvent.dragging)
            {
                if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
                {
                    ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                    pointerEvent.eligibleForClick = false;
                    pointerEvent.pointerPress = null;
                    pointerEvent.rawPointerPress = null;
                }
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
            }
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        // While the host's pointer is down on a UI object, it follows the first touch and drags.
        public override void Process()
        {
            var data = HostPointer.Data;
            if (data == null) return;
            if (input.touchCount > 0)
            {
                var pos = input.GetTouch(0).position;
                data.delta = pos - data.position;
                data.position = pos;
            }
            else data.delta = Vector2.zero;
            ProcessDrag(data);
        }
    }

    // The host's one UI pointer: the object it is down on, and its event data.
    static class HostPointer
    {
        internal static PointerEventData Data;
        internal static GameObject Target;

        static HostPointer() { Host.Resetting += () => { Data = null; Target = null; EventSystem.ResetStatics(); }; }

        internal static GameObject Over => Data != null && Target != null && Target.activeInHierarchy ? Target : null;
        internal static bool IsOver => Over != null;

        /// <summary>
        /// A CanvasGroup that is not interactable blocks every pointer handler here; in Unity,
        /// interactable only switches off Selectables, and pointer events still reach other
        /// handlers while blocksRaycasts is on.
        /// </summary>
        internal static bool Blocked(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return true;
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g != null && g.enabled && (!g.interactable || !g.blocksRaycasts)) return true;
            return false;
        }

        internal static void Press(GameObject go)
        {
            if (Data != null) Release();
            if (Blocked(go)) return;
            var pos = Input.touchCount > 0 ? Input.GetTouch(0).position : Vector2.zero;
            var data = new PointerEventData(EventSystem.current)
            {
                position = pos, pressPosition = pos, button = PointerEventData.InputButton.Left,
                eligibleForClick = true, useDragThreshold = true, clickTime = Time.realtimeSinceStartup, clickCount = 1,
                pointerEnter = go, rawPointerPress = go,
                pointerCurrentRaycast = new RaycastResult { gameObject = go, screenPosition = pos },
            };
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            Data = data;
            Target = go;
            var pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        }

        internal static void Release()
        {
            var data = Data;
            var go = Target;
            if (data == null) return;
            Data = null;
            Target = null;
            // A drag that took the press away (the base module's ProcessDrag) has sent the pointer-up already.
            if (!(data.dragging && data.pointerPress == null)) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            if (data.eligibleForClick && !Blocked(go)) ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.pointerPress = data.rawPointerPress = data.pointerDrag = data.pointerEnter = null;
            data.dragging = false;
        }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        // A tap on a UI object, as the EventSystem runs it: pointer down, up, click. Blocked when the
        // object is inactive or a CanvasGroup on it or a parent is not interactable or blocks raycasts.
        public static void Tap(GameObject go) { HostPointer.Press(go); HostPointer.Release(); }

        // The pointer goes down on a UI object and stays down (IsPointerOverGameObject is true, and
        // the input module drags it along the first touch) until ReleaseUI.
        public static void PressUI(GameObject go) { HostPointer.Press(go); }
        public static void ReleaseUI() { HostPointer.Release(); }
    }
}
