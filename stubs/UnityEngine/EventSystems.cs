// Stand-in for the Unity engine: the EventSystem, pointer events and their handler interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentEventSystem = eventSystem;
        }

        public EventSystem currentEventSystem { get; }
        public bool used { get; private set; }
        public void Use() => used = true;
        public GameObject selectedObject
        {
            get => currentEventSystem?.currentSelectedGameObject;
            set => currentEventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, e) => h.OnDrop((PointerEventData)e);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (!Object.IsAlive(target) || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in target.components.ToArray())
            {
                if (component is T handler && !component.isDestroyed && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        // Every active, enabled handler on the object; an exception is logged and the rest still run.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Systems = new List<EventSystem>();
        private GameObject _selected;

        // The first enabled EventSystem on an active object.
        public static EventSystem current
        {
            get => Systems.FirstOrDefault(s => !s.isDestroyed);
            set
            {
                if (value != null && Systems.Remove(value))
                {
                    Systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject => Object.IsAlive(_selected) ? _selected : null;
        public bool alreadySelecting { get; private set; }

        internal override void EngineEnable() => Systems.Add(this);
        internal override void EngineDisable() => Systems.Remove(this);
        internal override void EngineDestroy() => Systems.Remove(this);
        internal static void ResetCurrent() => Systems.Clear();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (ReferenceEquals(selected, _selected))
            {
                return;
            }
            alreadySelecting = true;
            try
            {
                ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.deselectHandler);
                _selected = selected;
                ExecuteEvents.Execute(_selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>
        /// This stub raycasts afresh at the current mouse position on each call, while Unity asks
        /// the current input module about the pointer and gets false when there is none.
        /// </summary>
        public bool IsPointerOverGameObject() => RaycastUI(Input.mousePosition) != null;

        // The top-most raycast target under a screen point: enabled Graphics with raycastTarget on
        // screen-space canvases, not under a CanvasGroup that blocks no raycasts; higher sortingOrder
        // first, then later in the hierarchy (drawn on top). Unlike Unity, no GraphicRaycaster is needed.
        public static GameObject RaycastUI(Vector2 screenPosition)
        {
            GameObject best = null;
            int bestOrder = int.MinValue;
            Vector3[] corners = new Vector3[4];
            foreach (Component component in Engine.Components.ToArray())
            {
                if (!(component is Canvas canvas) || !canvas.isActiveAndEnabled || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
                {
                    continue;
                }
                foreach (GameObject go in Engine.DepthFirst(canvas.gameObject))
                {
                    if (!go.activeInHierarchy || !(go.transform is RectTransform rect))
                    {
                        continue;
                    }
                    foreach (Graphic graphic in go.GetComponents<Graphic>())
                    {
                        // Only CanvasGroup is checked here, so a point clipped away by a Mask or
                        // RectMask2D still hits. Unity's GraphicRaycaster drops such graphics
                        // through their raycast filters.
                        if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || !CanvasGroup.AllowsRaycasts(go))
                        {
                            continue;
                        }
                        rect.GetWorldCorners(corners);
                        float xMin = corners.Min(c => c.x);
                        float xMax = corners.Max(c => c.x);
                        float yMin = corners.Min(c => c.y);
                        float yMax = corners.Max(c => c.y);
                        bool inside = screenPosition.x >= xMin && screenPosition.x <= xMax && screenPosition.y >= yMin && screenPosition.y <= yMax;
                        if (inside && canvas.sortingOrder >= bestOrder)
                        {
                            best = go;
                            bestOrder = canvas.sortingOrder;
                        }
                    }
                }
            }
            return best;
        }
    }
}
