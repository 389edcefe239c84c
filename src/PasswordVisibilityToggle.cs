using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Click to reveal/hide a TMP_InputField's password characters.
public class PasswordVisibilityToggle : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

	// The icons are drawn in code into a texture of this size, so no extra asset ships with the
	// client.
	private const int IconTextureSize = 64;

	// Eye and slashed eye, created on first use (see CreateIconSprite).
	private static Sprite _eyeSprite;
	private static Sprite _eyeOffSprite;

	private static readonly Color NormalColor = new Color(1f, 1f, 1f, 0.6f);
	private static readonly Color HoverColor = Color.white;

	private TMP_InputField _input;
	private Image _icon;
	private bool _visible;

	// Idempotent: puts the toggle at the right end of the field and makes the text viewport stop
	// before it.
	public static PasswordVisibilityToggle AddTo(TMP_InputField input) {
		if (input == null) {
			return null;
		}

		PasswordVisibilityToggle existing = input.GetComponentInChildren<PasswordVisibilityToggle>(true);

		if (existing != null) {
			return existing;
		}

		RectTransform fieldRect = (RectTransform)input.transform;
		float fieldHeight = fieldRect.rect.height;
		float sizeRef = fieldHeight > 1f ? fieldHeight : 48f;
		// Half the field height within 16..32; a 48-high field gives a 24 icon and a 40 frame.
		float iconSize = Mathf.Clamp(Mathf.Round(sizeRef * 0.5f), 16f, 32f);

		// The clickable frame is wider than the icon, giving a generous target.
		const float Padding = 16f;
		float frameWidth = iconSize + Padding;

		GameObject hitGo = new GameObject("PasswordEye", typeof(RectTransform), typeof(Image));

		hitGo.layer = input.gameObject.layer;

		RectTransform hitRect = (RectTransform)hitGo.transform;

		hitRect.SetParent(fieldRect, false);
		hitRect.anchorMin = new Vector2(1f, 0f);
		hitRect.anchorMax = new Vector2(1f, 1f);
		hitRect.pivot = new Vector2(1f, 0.5f);
		hitRect.sizeDelta = new Vector2(frameWidth, 0f);
		hitRect.anchoredPosition = Vector2.zero;

		Image hitImage = hitGo.GetComponent<Image>();

		// Fully transparent but still rendered and raycast, so the whole frame takes clicks while
		// only the icon shows.
		hitImage.color = new Color(1f, 1f, 1f, 0f);
		// Without this, a transparent mesh could be culled and the invisible frame would stop
		// catching clicks.
		hitImage.canvasRenderer.cullTransparentMesh = false;

		GameObject iconGo = new GameObject("Icon", typeof(RectTransform), typeof(Image)) {
			layer = input.gameObject.layer
		};
		RectTransform iconRect = (RectTransform)iconGo.transform;

		iconRect.SetParent(hitRect, false);
		iconRect.anchorMin = new Vector2(0.5f, 0.5f);
		iconRect.anchorMax = new Vector2(0.5f, 0.5f);
		iconRect.pivot = new Vector2(0.5f, 0.5f);
		iconRect.sizeDelta = new Vector2(iconSize, iconSize);
		iconRect.anchoredPosition = Vector2.zero;

		Image icon = iconGo.GetComponent<Image>();

		icon.raycastTarget = false;
		icon.preserveAspect = true;
		icon.color = NormalColor;

		// Keep the text out from under the icon's frame.
		RectTransform viewport = input.textViewport;

		if (viewport != null) {
			// Applied before the counter's AddTo reads the toggle width, so adding the toggle
			// first leaves room for both.
			viewport.offsetMax = new Vector2(Mathf.Min(viewport.offsetMax.x, -frameWidth), viewport.offsetMax.y);
		}

		PasswordVisibilityToggle toggle = hitGo.AddComponent<PasswordVisibilityToggle>();

		toggle._input = input;
		toggle._icon = icon;
		toggle.SetVisible(false);

		return toggle;
	}

	public void SetVisible(bool visible) {
		_visible = visible;

		if (_input != null) {
			// Password masks the text; Standard reveals it. Forcing the label update redraws the
			// characters right away.
			_input.inputType = visible ? TMP_InputField.InputType.Standard : TMP_InputField.InputType.Password;
			_input.ForceLabelUpdate();
		}

		if (_icon != null) {
			_icon.sprite = visible ? EyeOffSprite : EyeSprite;
		}
	}

	/// <summary>
	/// Left empty on purpose; implementing pointer-down keeps the press on this object so the click
	/// lands here rather than passing through to the input field.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
	}

	// Only the left button toggles.
	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left) {
			return;
		}

		SetVisible(!_visible);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if (_icon != null) {
			_icon.color = HoverColor;
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		if (_icon != null) {
			_icon.color = NormalColor;
		}
	}

	/// <summary>
	/// Resets the hover colour because an exit event is not sent when the object is disabled under
	/// the pointer.
	/// </summary>
	private void OnDisable() {
		if (_icon != null) {
			_icon.color = NormalColor;
		}
	}

	private static Sprite EyeSprite => _eyeSprite != null ? _eyeSprite : (_eyeSprite = CreateIconSprite(false));

	private static Sprite EyeOffSprite => _eyeOffSprite != null ? _eyeOffSprite : (_eyeOffSprite = CreateIconSprite(true));

	// Turns the drawn alpha mask into a white sprite; the slashed variant crosses the eye out.
	private static Sprite CreateIconSprite(bool slashed) {
		byte[] alpha = DrawEyeAlpha(IconTextureSize, slashed);
		Color32[] pixels = new Color32[alpha.Length];

		for (int i = 0; i < alpha.Length; i++) {
			pixels[i] = new Color32(255, 255, 255, alpha[i]);
		}

		Texture2D texture = new Texture2D(IconTextureSize, IconTextureSize, TextureFormat.RGBA32, true) {
			name = slashed ? "PasswordEyeOff" : "PasswordEye",
			wrapMode = TextureWrapMode.Clamp,
			filterMode = FilterMode.Trilinear
		};

		texture.SetPixels32(pixels);
		// Mipmaps are built and the pixel copy is dropped from CPU memory, so the texture cannot
		// be changed after this.
		texture.Apply(true, true);

		Rect rect = new Rect(0f, 0f, IconTextureSize, IconTextureSize);

		// Pixels-per-unit equals the texture size, so the sprite is one unit across; the Image's
		// rect sets its on-screen size.
		return Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), IconTextureSize, 0, SpriteMeshType.FullRect);
	}

	// Antialiased coverage of a stroke of the given width at a distance from its centre line.
	private static float StrokeCoverage(float distance, float width, float pixel) {
		// Coverage is 1 well inside the stroke, 0 outside it, and 0.5 right on its edge, with one
		// pixel of soft ramp between.
		return Mathf.Clamp01(0.5f - (distance - width * 0.5f) / pixel);
	}

	// Draws the eye in a 24-unit cell: a lid outline of two bezier curves and a ring for the iris;
	// the slashed variant clears a band along the diagonal and strokes the slash over it.
	private static byte[] DrawEyeAlpha(int size, bool slashed) {
		// Size of one texture pixel in cell units; 64 pixels give 0.375.
		float pixel = 24f / size;

		var lid = new System.Collections.Generic.List<Vector2>();

		AddBezier(lid, new Vector2(2f, 12f), new Vector2(6f, 4f), new Vector2(18f, 4f), new Vector2(22f, 12f));
		AddBezier(lid, new Vector2(22f, 12f), new Vector2(18f, 20f), new Vector2(6f, 20f), new Vector2(2f, 12f));

		Vector2 iris = new Vector2(12f, 12f);
		const float IrisRadius = 3.2f;

		Vector2 slashStart = new Vector2(3f, 3f);
		Vector2 slashEnd = new Vector2(21f, 21f);

		const float strokeWidth = 2f;

		// Half-width of the band cleared around the slash.
		const float SlashGap = 2.5f;

		byte[] alpha = new byte[size * size];

		for (int row = 0; row < size; row++) {
			for (int col = 0; col < size; col++) {
				// Row 0 is the texture's bottom row in SetPixels32 order; the y flip puts drawing
				// coordinates with y pointing down onto it.
				Vector2 p = new Vector2((col + 0.5f) * pixel, 24f - (row + 0.5f) * pixel);

				float coverage = Mathf.Max(
					StrokeCoverage(DistanceToClosedPolyline(p, lid), strokeWidth, pixel),
					StrokeCoverage(Mathf.Abs(Vector2.Distance(p, iris) - IrisRadius), strokeWidth, pixel));
				float result = coverage;

				if (slashed) {
					float slashDistance = DistanceToSegment(p, slashStart, slashEnd);

					// Eye coverage fades to 0 within SlashGap of the slash line, clearing a gap so
					// the slash stands apart from the eye.
					coverage *= Mathf.Clamp01((slashDistance - SlashGap) / pixel + 0.5f);
					result = Mathf.Max(coverage, StrokeCoverage(slashDistance, strokeWidth, pixel));
				}

				alpha[row * size + col] = (byte)Mathf.RoundToInt(result * 255f);
			}
		}

		return alpha;
	}

	private static void AddBezier(System.Collections.Generic.List<Vector2> points, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) {
		const int SegmentsPerCurve = 24;

		for (int i = 0; i < SegmentsPerCurve; i++) {
			// t never reaches 1; each curve's endpoint is the next curve's start, and the closed
			// polyline links the last point back to the first.
			float t = i / (float)SegmentsPerCurve;
			float inv = 1f - t;

			points.Add(inv * inv * inv * p0 + 3f * inv * inv * t * p1 + 3f * inv * t * t * p2 + t * t * t * p3);
		}
	}

	private static float DistanceToClosedPolyline(Vector2 p, System.Collections.Generic.List<Vector2> points) {
		float min = float.MaxValue;

		for (int i = 0; i < points.Count; i++) {
			min = Mathf.Min(min, DistanceToSegment(p, points[i], points[(i + 1) % points.Count]));
		}

		return min;
	}

	private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b) {
		Vector2 ab = b - a;
		// The parameter is clamped so the closest point stays on the segment; a zero-length
		// segment would divide by zero, which the shown points never produce.
		float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / Vector2.Dot(ab, ab));

		return Vector2.Distance(p, a + t * ab);
	}
}
