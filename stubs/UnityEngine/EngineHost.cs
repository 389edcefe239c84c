// Stand-in for the Unity engine: the host's side, which Unity itself would play. It registers scene
// builders and resources, runs frames, and delivers pointer and typing input to UI objects.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static event Action QuitRequested;

        // Root objects alive in the world, DontDestroyOnLoad ones included, in creation order.
        public static IReadOnlyList<GameObject> SceneRoots => Engine.SceneRoots();

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

        public static void LoadFirstScene(string name) => SceneManager.Load(name, LoadSceneMode.Single);

        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        // One frame: time, input edges, Start, Update, coroutines, LateUpdate, triggers, tweens,
        // pending Destroy calls, then a pending scene load.
        public static void Step(float deltaTime) => Engine.RunFrame(deltaTime);

        // Destroys every object in the world at once and clears time, input, pending loads and engine
        // statics. Scene builders, prefab assets and registered resources stay.
        public static void Reset() => Engine.Reset();

        // An asset GameObject: in no scene, no lifecycle calls until instantiated.
        public static GameObject NewPrefab(string name) => new GameObject(name, true);

        // A child asset under a prefab, so it never runs as a scene object.
        public static GameObject NewPrefab(string name, GameObject parent)
        {
            GameObject child = new GameObject(name, true);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        internal static void RaiseQuitRequested() => QuitRequested?.Invoke();

        // A left click as the EventSystem delivers it: the selection is cleared unless the press lands
        // on the selected object, pointer-down bubbles up to the first handler (a Selectable there
        // selects itself), then, when the pressed object is also the first click handler up the
        // hierarchy, pointer-click (Button.onClick, Toggle flip, input field focus).
        public static void Click(GameObject target)
        {
            if (!Object.IsAlive(target))
            {
                Debug.LogError("Click: the target is null or destroyed.");
                return;
            }
            if (!target.activeInHierarchy)
            {
                Debug.LogWarning($"Click: '{target.name}' is not active; nothing receives the click.");
                return;
            }
            EventSystem system = EventSystem.current;
            Vector2 position = ScreenPointOf(target);
            PointerEventData data = new PointerEventData(system)
            {
                button = PointerEventData.InputButton.Left,
                position = position,
                pressPosition = position,
                clickCount = 1,
                eligibleForClick = true,
                rawPointerPress = target,
                pointerEnter = target
            };
            GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (system != null && !ReferenceEquals(selectHandler, system.currentSelectedGameObject))
            {
                system.SetSelectedGameObject(null, data);
            }
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? clickHandler;
            data.pointerPress = pressed;
            if (pressed != null && ReferenceEquals(pressed, clickHandler))
            {
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
            }
        }

        // Selects and focuses the input field on or above the target, replaces its text, ends the edit.
        public static void Type(GameObject target, string text)
        {
            TMP_InputField field = Object.IsAlive(target) ? target.GetComponentInParent<TMP_InputField>() : null;
            if (field == null)
            {
                Debug.LogError($"Type: no active input field on '{(Object.IsAlive(target) ? target.name : "null")}'.");
                return;
            }
            if (!field.IsActive() || !field.IsInteractable())
            {
                Debug.LogWarning($"Type: the input field '{field.name}' does not take input.");
                return;
            }
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(field.gameObject);
            }
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
        }

        // Begin-drag, one drag per step with position and delta, drop on what lies under the end point,
        // end-drag, all to the first drag handler on or above the target.
        public static void Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            GameObject handler = Object.IsAlive(target) ? ExecuteEvents.GetEventHandler<IDragHandler>(target) : null;
            if (handler == null)
            {
                Debug.LogWarning("Drag: nothing on or above the target handles a drag.");
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current)
            {
                button = PointerEventData.InputButton.Left,
                position = from,
                pressPosition = from,
                pointerDrag = handler,
                rawPointerPress = target
            };
            ExecuteEvents.Execute(handler, data, ExecuteEvents.beginDragHandler);
            data.dragging = true;
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.Lerp(from, to, (float)i / steps);
                data.delta = next - data.position;
                data.position = next;
                ExecuteEvents.Execute(handler, data, ExecuteEvents.dragHandler);
            }
            GameObject under = EventSystem.RaycastUI(to);
            if (under != null)
            {
                ExecuteEvents.ExecuteHierarchy(under, data, ExecuteEvents.dropHandler);
            }
            data.dragging = false;
            ExecuteEvents.Execute(handler, data, ExecuteEvents.endDragHandler);
        }

        // The centre of a UI object on a screen-space canvas; the mouse position for anything else.
        public static Vector2 ScreenPointOf(GameObject target)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>(true);
            if (target.transform is RectTransform rect && canvas != null && canvas.rootCanvas.renderMode != RenderMode.WorldSpace)
            {
                Vector3[] corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                return (corners[0] + corners[2]) * 0.5f;
            }
            return Input.mousePosition;
        }
    }
}
