// Stand-in for the Unity engine: the TextMesh Pro text and input field components.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// The text components only store their settings: nothing is drawn, measured or laid out. The
    /// input field changes only through its properties and its selection and pointer callbacks; it
    /// has no keyboard handling.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        /// <summary>
        /// Auto sizing is only stored, so fontSize never changes here, unlike TextMesh Pro, which
        /// fits the size between fontSizeMin and fontSizeMax.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            TMP_Text other = (TMP_Text)source;
            _text = other._text;
            font = other.font;
            fontSize = other.fontSize;
            fontSizeMin = other.fontSizeMin;
            fontSizeMax = other.fontSizeMax;
            enableAutoSizing = other.enableAutoSizing;
            enableWordWrapping = other.enableWordWrapping;
            alignment = other.alignment;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    // The text setter fires onValueChanged only when the text really changes (after the character
    // limit and the content type's character filter). Focus comes with selection in the EventSystem;
    // ending the edit (deselect, DeactivateInputField) fires onEndEdit once.
    public class TMP_InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        private string _text = "";
        private ContentType _contentType;
        private InputType _inputType;
        private int _caretPosition;

        public TMP_Text textComponent { get; set; }
        public RectTransform textViewport { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public char asteriskChar { get; set; } = '*';
        public bool isFocused { get; private set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

        public string text
        {
            get => _text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        public ContentType contentType
        {
            get => _contentType;
            set
            {
                _contentType = value;
                switch (value)
                {
                    case ContentType.Password:
                    case ContentType.Pin:
                        _inputType = InputType.Password;
                        break;
                    case ContentType.Autocorrected:
                        _inputType = InputType.AutoCorrect;
                        break;
                    case ContentType.Custom:
                        break;
                    default:
                        _inputType = InputType.Standard;
                        break;
                }
                UpdateLabel();
            }
        }

        // Setting the input type by hand makes the content type Custom, as in TextMesh Pro.
        public InputType inputType
        {
            get => _inputType;
            set
            {
                if (_inputType == value)
                {
                    return;
                }
                _inputType = value;
                _contentType = ContentType.Custom;
                UpdateLabel();
            }
        }

        public int caretPosition
        {
            get => _caretPosition;
            set => _caretPosition = Mathf.Clamp(value, 0, _text.Length);
        }

        public int stringPosition
        {
            get => caretPosition;
            // This is the same value as caretPosition here, while TextMesh Pro keeps the two apart
            // and they differ when the text holds rich text tags.
            set => caretPosition = value;
        }

        private void SetText(string value, bool sendCallback)
        {
            value = Filter(value ?? "");
            if (characterLimit > 0 && value.Length > characterLimit)
            {
                value = value.Substring(0, characterLimit);
            }
            if (value == _text)
            {
                return;
            }
            _text = value;
            _caretPosition = Math.Min(_caretPosition, _text.Length);
            UpdateLabel();
            if (sendCallback)
            {
                onValueChanged.Invoke(_text);
            }
        }

        private string Filter(string value)
        {
            switch (_contentType)
            {
                case ContentType.IntegerNumber:
                    return new string(value.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0)).ToArray());
                case ContentType.DecimalNumber:
                    bool dot = false;
                    return new string(value.Where((c, i) => char.IsDigit(c) || (c == '-' && i == 0) || (c == '.' && !dot && (dot = true))).ToArray());
                case ContentType.Alphanumeric:
                    // char.IsLetterOrDigit also keeps non-ASCII letters and digits, while TextMesh
                    // Pro's alphanumeric validation allows only ASCII letters and digits.
                    return new string(value.Where(char.IsLetterOrDigit).ToArray());
                case ContentType.Pin:
                    return new string(value.Where(char.IsDigit).ToArray());
                // Name and EmailAddress, which TextMesh Pro validates, pass through unfiltered
                // here.
                default:
                    return value;
            }
        }

        // The shown text is masked for passwords; the placeholder shows only while the field is empty.
        public void ForceLabelUpdate() => UpdateLabel();

        private void UpdateLabel()
        {
            if (textComponent != null)
            {
                textComponent.text = _inputType == InputType.Password ? new string(asteriskChar, _text.Length) : _text;
            }
            if (placeholder != null)
            {
                placeholder.enabled = _text.Length == 0;
            }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            // Focus is set at once, whereas TextMesh Pro sets it on its next update after
            // ActivateInputField.
            isFocused = true;
            _caretPosition = _text.Length;
        }

        /// <summary>
        /// clearSelection is ignored because this stub keeps no text selection.
        /// </summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused)
            {
                return;
            }
            isFocused = false;
            onEndEdit.Invoke(_text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            onSelect.Invoke(_text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            onDeselect.Invoke(_text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && !isFocused)
            {
                ActivateInputField();
            }
        }

        internal override void EngineEnable() => UpdateLabel();
        internal override void EngineDisable() => DeactivateInputField();

        internal override void CopyEngineState(Component source, Cloner cloner)
        {
            base.CopyEngineState(source, cloner);
            TMP_InputField other = (TMP_InputField)source;
            _text = other._text;
            _contentType = other._contentType;
            _inputType = other._inputType;
            characterLimit = other.characterLimit;
            asteriskChar = other.asteriskChar;
            textComponent = (TMP_Text)cloner.Remap(other.textComponent);
            textViewport = (RectTransform)cloner.Remap(other.textViewport);
            placeholder = (Graphic)cloner.Remap(other.placeholder);
            onValueChanged = (OnChangeEvent)other.onValueChanged.CloneForInstantiate(cloner);
            onEndEdit = (SubmitEvent)other.onEndEdit.CloneForInstantiate(cloner);
            onSelect = (SelectionEvent)other.onSelect.CloneForInstantiate(cloner);
            onDeselect = (SelectionEvent)other.onDeselect.CloneForInstantiate(cloner);
        }
    }
}
