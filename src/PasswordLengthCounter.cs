using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The "N/minimum" counter on password fields.
public class PasswordLengthCounter : MonoBehaviour {

	// Quiet grey below the minimum, green once it is reached.
	private static readonly Color BelowMinimumColor = new Color(1f, 1f, 1f, 0.6f);
	private static readonly Color MinimumReachedColor = new Color(0.45f, 0.85f, 0.45f, 1f);

	// Breathing room between the counter block and the text to its left.
	private const float GapToText = 4f;

	private TMP_InputField _input;
	private TextMeshProUGUI _label;
	private int _minimum;

	// Puts the counter at the right end of the field, left of the eye icon when the field has
	// one, and keeps the text viewport clear of it. Idempotent.
	public static PasswordLengthCounter AddTo(TMP_InputField input, int minimum) {
		if (input == null) {
			return null;
		}

		PasswordLengthCounter existing = input.GetComponentInChildren<PasswordLengthCounter>(true);

		if (existing != null) {
			return existing;
		}

		RectTransform fieldRect = (RectTransform)input.transform;
		// A height of 1 or less (layout not yet built) falls back to 48, giving a font size of 16.
		float fontSize = FontSizeFor(fieldRect.rect.height > 1f ? fieldRect.rect.height : 48f);
		float width = WidthFor(fontSize);

		// The counter sits just left of the eye icon when the field has one.
		PasswordVisibilityToggle toggle = input.GetComponentInChildren<PasswordVisibilityToggle>(true);
		RectTransform toggleRect = toggle != null ? (RectTransform)toggle.transform : null;
		// Uses the toggle's sizeDelta width, which is its frame width because the toggle is
		// anchored to one vertical edge.
		float rightOffset = toggleRect != null ? toggleRect.sizeDelta.x : 0f;

		// The text viewport's vertical insets are kept, so the counter lines up with the field's
		// text.
		RectTransform viewport = input.textViewport;
		float viewportBottom = viewport != null ? viewport.offsetMin.y : 0f;
		float viewportTop = viewport != null ? viewport.offsetMax.y : 0f;

		GameObject go = new GameObject("PasswordLengthCounter", typeof(RectTransform)) {
			layer = input.gameObject.layer
		};
		RectTransform rect = (RectTransform)go.transform;

		rect.SetParent(fieldRect, false);

		if (toggleRect != null) {
			// Takes the toggle's sibling index, so the counter draws beneath the toggle and never
			// covers its clicks.
			rect.SetSiblingIndex(toggleRect.GetSiblingIndex());
		}

		rect.anchorMin = new Vector2(1f, 0f);
		rect.anchorMax = new Vector2(1f, 1f);
		rect.pivot = new Vector2(1f, 0.5f);
		// Height spans the viewport between its vertical insets, e.g. insets 7 and -6 give 13 less
		// than the field and centre at 0.5.
		rect.sizeDelta = new Vector2(width, viewportTop - viewportBottom);
		rect.anchoredPosition = new Vector2(-rightOffset, (viewportTop + viewportBottom) * 0.5f);

		TextMeshProUGUI label = go.AddComponent<TextMeshProUGUI>();

		// Same font as the field's text.
		if (input.textComponent != null) {
			label.font = input.textComponent.font;
		}

		label.fontSize = fontSize;
		label.enableAutoSizing = true;
		label.fontSizeMin = Mathf.Round(fontSize * 0.6f);
		label.fontSizeMax = fontSize;
		label.enableWordWrapping = false;
		label.alignment = TextAlignmentOptions.Right;
		label.raycastTarget = false;

		// Leave a clear gap between the text and the counter.
		if (viewport != null) {
			// Min keeps any larger inset already set. E.g. toggle 40 wide, counter 44: right inset
			// at least -(40+44+4) = -88.
			viewport.offsetMax = new Vector2(Mathf.Min(viewport.offsetMax.x, -(rightOffset + width + GapToText)), viewport.offsetMax.y);
		}

		PasswordLengthCounter counter = go.AddComponent<PasswordLengthCounter>();

		counter._input = input;
		counter._label = label;
		counter._minimum = minimum;

		input.onValueChanged.AddListener(counter.OnValueChanged);
		counter.Refresh();

		return counter;
	}

	public void Refresh() {
		if (_input == null || _label == null) {
			return;
		}

		// Counts characters of the real text, not the masked asterisks.
		int length = string.IsNullOrEmpty(_input.text) ? 0 : _input.text.Length;

		_label.text = CounterText(length, _minimum);
		_label.color = ReachesMinimum(length, _minimum) ? MinimumReachedColor : BelowMinimumColor;
	}

	private void OnDestroy() {
		if (_input != null) {
			_input.onValueChanged.RemoveListener(OnValueChanged);
		}
	}

	private void OnValueChanged(string newValue) {
		Refresh();
	}

	private static string CounterText(int length, int minimum) {
		// "0/8" below the minimum, "8/8" once reached; longer passwords keep counting ("10/8").
		return length + "/" + minimum;
	}

	private static bool ReachesMinimum(int length, int minimum) {
		return length >= minimum;
	}

	private static float FontSizeFor(float fieldHeight) {
		// Field height divided by 3, kept within 10..20; a 48-high field gives 16.
		return Mathf.Clamp(Mathf.Round(fieldHeight / 3f), 10f, 20f);
	}

	private static float WidthFor(float fontSize) {
		// Fits "N/minimum" of a couple of digits.
		return Mathf.Round(fontSize * 2.75f);
	}
}
