// Stand-in for the Unity engine: canvases and the uGUI components (Graphic, Image, Selectable, Button, Toggle, Slider).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    // A root screen-space canvas drives its RectTransform to cover the screen (see RectTransform).
    public sealed class Canvas : Behaviour
    {
        private float _scaleFactor = 1f;

        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        // A CanvasScaler on the same object decides the scale, as in Unity.
        public float scaleFactor
        {
            get
            {
                CanvasScaler scaler = GetComponent<CanvasScaler>();
                return scaler != null && scaler.enabled ? scaler.ComputeScaleFactor() : _scaleFactor;
            }
            set => _scaleFactor = value > 0f ? value : 1f;
        }

        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        public Canvas rootCanvas
        {
            get
            {
                Canvas top = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    top = t.GetComponent<Canvas>() ?? top;
                }
                return top;
            }
        }

        internal override void OnAttached()
        {
            Graphic.EnsureRectTransform(gameObject);
            ((RectTransform)transform).drivingCanvas = this;
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Canvas other = (Canvas)source;
            renderMode = other.renderMode;
            sortingOrder = other.sortingOrder;
            _scaleFactor = other._scaleFactor;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        // Walks the groups from the object up, stopping after one that ignores its parents.
        private static bool All(GameObject go, Func<CanvasGroup, bool> allows)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (!allows(group))
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        internal static bool AllowsInteraction(GameObject go) => All(go, g => g.interactable);
        internal static bool AllowsRaycasts(GameObject go) => All(go, g => g.blocksRaycasts);

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            CanvasGroup other = (CanvasGroup)source;
            _alpha = other._alpha;
            interactable = other.interactable;
            blocksRaycasts = other.blocksRaycasts;
            ignoreParentGroups = other.ignoreParentGroups;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public bool cullTransparentMesh { get; set; }

        public void SetAlpha(float alpha) => _color.a = alpha;
        public float GetAlpha() => _color.a;
        public void SetColor(Color color) => _color = color;
        public Color GetColor() => _color;

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            CanvasRenderer other = (CanvasRenderer)source;
            _color = other._color;
            cullTransparentMesh = other.cullTransparentMesh;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>(true);
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();

        internal static void EnsureRectTransform(GameObject go)
        {
            if (!(go.transform is RectTransform))
            {
                Engine.ReplaceTransform(go);
            }
        }

        internal override void OnAttached() => EnsureRectTransform(gameObject);

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Graphic other = (Graphic)source;
            color = other.color;
            raycastTarget = other.raycastTarget;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            maskable = ((MaskableGraphic)source).maskable;
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Image other = (Image)source;
            sprite = other.sprite;
            type = other.type;
            preserveAspect = other.preserveAspect;
            _fillAmount = other._fillAmount;
        }
    }

    /// <summary>
    /// Empty here. Unity's GraphicRaycaster finds the graphics under a pointer for the EventSystem.
    /// </summary>
    public sealed class GraphicRaycaster : UIBehaviour
    {
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        private bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public Graphic targetGraphic { get; set; }
        // Off when a CanvasGroup above it is not interactable, as in Unity.
        public virtual bool IsInteractable() => _interactable && CanvasGroup.AllowsInteraction(gameObject);

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            if (system == null || system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// There is no navigation check here. In Unity, a Selectable whose navigation mode is None
        /// is not selected by a press.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        /// <summary>
        /// OnSelect and OnDeselect are empty here. In Unity they also run the selectable's color,
        /// sprite or animation transition.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        internal override void OnAttached() => Graphic.EnsureRectTransform(gameObject);

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Selectable other = (Selectable)source;
            _interactable = other._interactable;
            targetGraphic = (Graphic)cloner.Remap(other.targetGraphic);
        }
    }

    /// <summary>
    /// Only a left click presses this Button. Unity's Button also implements ISubmitHandler, so a
    /// submit event presses it too.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Press();
            }
        }

        private void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            onClick = (ButtonClickedEvent)((Button)source).onClick.CloneForInstantiate(cloner);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private ToggleGroup _group;
        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public bool isOn
        {
            get => _isOn;
            set => Set(value, true);
        }

        public ToggleGroup group
        {
            get => _group;
            set
            {
                if (ReferenceEquals(_group, value))
                {
                    return;
                }
                _group?.UnregisterToggle(this);
                _group = value;
                if (_group != null && IsActive())
                {
                    _group.RegisterToggle(this);
                    if (_isOn)
                    {
                        _group.NotifyToggleOn(this);
                    }
                }
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // In a group that does not allow switching off, the last toggle on stays on.
        private void Set(bool value, bool sendCallback)
        {
            if (_isOn == value)
            {
                return;
            }
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive() && (_isOn || (!_group.AnyTogglesOn() && !_group.allowSwitchOff)))
            {
                _isOn = true;
                _group.NotifyToggleOn(this, sendCallback);
            }
            ShowGraphic();
            if (sendCallback)
            {
                onValueChanged.Invoke(_isOn);
            }
        }

        /// <summary>
        /// The alpha is set at once here. Unity cross-fades the check graphic over a short time
        /// unless the toggle's transition is None.
        /// </summary>
        private void ShowGraphic()
        {
            if (graphic != null)
            {
                graphic.canvasRenderer.SetAlpha(_isOn ? 1f : 0f);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        internal override void EngineEnable()
        {
            if (_group != null)
            {
                _group.RegisterToggle(this);
                if (_isOn && _group.isActiveAndEnabled)
                {
                    _group.NotifyToggleOn(this);
                }
            }
            ShowGraphic();
        }

        internal override void EngineDisable() => _group?.UnregisterToggle(this);
        internal override void EngineDestroy() => _group?.UnregisterToggle(this);

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Toggle other = (Toggle)source;
            _isOn = other._isOn;
            _group = (ToggleGroup)cloner.Remap(other._group);
            graphic = (Graphic)cloner.Remap(other.graphic);
            onValueChanged = (ToggleEvent)other.onValueChanged.CloneForInstantiate(cloner);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle) => _toggles.Remove(toggle);

        /// <summary>
        /// Any toggle is accepted here. Unity throws an ArgumentException when the toggle is null
        /// or not registered in the group.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (ReferenceEquals(other, toggle))
                {
                    continue;
                }
                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        public bool AnyTogglesOn() => _toggles.Any(t => t.isOn && !t.isDestroyed);
        public IEnumerable<Toggle> ActiveToggles() => _toggles.Where(t => t.isOn && !t.isDestroyed).ToList();
        // At Start, as in Unity: without switch-off one toggle must be on, and never more than one.
        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && _toggles.Count != 0)
            {
                _toggles[0].isOn = true;
                NotifyToggleOn(_toggles[0]);
            }
            List<Toggle> on = ActiveToggles().ToList();
            foreach (Toggle toggle in on.Skip(1))
            {
                toggle.isOn = false;
            }
        }

        internal override void EngineStart() => EnsureValidState();

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            allowSwitchOff = ((ToggleGroup)source).allowSwitchOff;
        }
    }

    /// <summary>
    /// This stub has no drag, pointer or move handlers. In Unity, dragging the slider or pressing
    /// arrow keys changes its value.
    /// </summary>
    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            RightToLeft,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;
        private float _value;
        private RectTransform _fillRect;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }

        public RectTransform fillRect
        {
            get => _fillRect;
            set
            {
                _fillRect = value;
                UpdateVisuals();
            }
        }

        public float minValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public float maxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public bool wholeNumbers
        {
            get => _wholeNumbers;
            set
            {
                _wholeNumbers = value;
                Set(_value, true);
                UpdateVisuals();
            }
        }

        public virtual float value
        {
            get => _wholeNumbers ? Mathf.Round(_value) : _value;
            set => Set(value, true);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value);
            set => this.value = Mathf.Lerp(_minValue, _maxValue, value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float ClampValue(float input)
        {
            float clamped = Mathf.Clamp(input, _minValue, _maxValue);
            return _wholeNumbers ? Mathf.Round(clamped) : clamped;
        }

        private void Set(float input, bool sendCallback)
        {
            float newValue = ClampValue(input);
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            UpdateVisuals();
            if (sendCallback)
            {
                onValueChanged.Invoke(newValue);
            }
        }

        // A filled Image as the fill gets fillAmount; any other fill rect is stretched by its anchors.
        private void UpdateVisuals()
        {
            int axis = direction == Direction.LeftToRight || direction == Direction.RightToLeft ? 0 : 1;
            bool reverse = direction == Direction.RightToLeft || direction == Direction.TopToBottom;
            if (_fillRect != null)
            {
                Image fillImage = _fillRect.GetComponent<Image>();
                if (fillImage != null && fillImage.type == Image.Type.Filled)
                {
                    fillImage.fillAmount = normalizedValue;
                }
                else
                {
                    Vector2 anchorMin = Vector2.zero;
                    Vector2 anchorMax = Vector2.one;
                    if (reverse)
                    {
                        anchorMin[axis] = 1f - normalizedValue;
                    }
                    else
                    {
                        anchorMax[axis] = normalizedValue;
                    }
                    _fillRect.anchorMin = anchorMin;
                    _fillRect.anchorMax = anchorMax;
                }
            }
            if (handleRect != null)
            {
                Vector2 anchorMin = Vector2.zero;
                Vector2 anchorMax = Vector2.one;
                anchorMin[axis] = anchorMax[axis] = reverse ? 1f - normalizedValue : normalizedValue;
                handleRect.anchorMin = anchorMin;
                handleRect.anchorMax = anchorMax;
            }
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            Slider other = (Slider)source;
            _minValue = other._minValue;
            _maxValue = other._maxValue;
            _wholeNumbers = other._wholeNumbers;
            _value = other._value;
            direction = other.direction;
            _fillRect = (RectTransform)cloner.Remap(other._fillRect);
            handleRect = (RectTransform)cloner.Remap(other.handleRect);
            onValueChanged = (SliderEvent)other.onValueChanged.CloneForInstantiate(cloner);
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand,
            Shrink
        }

        public enum Unit
        {
            Centimeters,
            Millimeters,
            Inches,
            Points,
            Picas
        }

        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; }
        public float matchWidthOrHeight { get; set; }
        public Unit physicalUnit { get; set; } = Unit.Points;
        public float fallbackScreenDPI { get; set; } = 96f;
        public float defaultSpriteDPI { get; set; } = 96f;
        public float dynamicPixelsPerUnit { get; set; } = 1f;

        /// <summary>
        /// Here the render mode is ignored and physical size always divides fallbackScreenDPI.
        /// Unity gives a world-space canvas dynamicPixelsPerUnit, and uses Screen.dpi when it is
        /// non-zero.
        /// </summary>
        internal float ComputeScaleFactor()
        {
            switch (uiScaleMode)
            {
                case ScaleMode.ScaleWithScreenSize:
                    float widthRatio = Screen.width / referenceResolution.x;
                    float heightRatio = Screen.height / referenceResolution.y;
                    switch (screenMatchMode)
                    {
                        case ScreenMatchMode.Expand:
                            return Mathf.Min(widthRatio, heightRatio);
                        case ScreenMatchMode.Shrink:
                            return Mathf.Max(widthRatio, heightRatio);
                        default:
                            float logWeighted = Mathf.Lerp(Mathf.Log(widthRatio, 2f), Mathf.Log(heightRatio, 2f), matchWidthOrHeight);
                            return Mathf.Pow(2f, logWeighted);
                    }
                case ScaleMode.ConstantPhysicalSize:
                    float[] unitsPerInch = { 2.54f, 25.4f, 1f, 72f, 6f };
                    return fallbackScreenDPI / unitsPerInch[(int)physicalUnit];
                default:
                    return scaleFactor;
            }
        }

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            CanvasScaler other = (CanvasScaler)source;
            uiScaleMode = other.uiScaleMode;
            scaleFactor = other.scaleFactor;
            referencePixelsPerUnit = other.referencePixelsPerUnit;
            referenceResolution = other.referenceResolution;
            screenMatchMode = other.screenMatchMode;
            matchWidthOrHeight = other.matchWidthOrHeight;
            physicalUnit = other.physicalUnit;
            fallbackScreenDPI = other.fallbackScreenDPI;
            defaultSpriteDPI = other.defaultSpriteDPI;
            dynamicPixelsPerUnit = other.dynamicPixelsPerUnit;
        }
    }
}
