using System.Collections;
using Renredor.Client.PacketHandlers;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

	// Drawn over the canvases of the scenes it covers.
	private const int SortingOrder = 1000;

	// How long to wait for the server to answer the character selection.
	private const float ServerAnswerTimeout = 15f;

	// How long to wait for the controlled character to actually appear.
	private const float PlayerReadyTimeout = 60f;

	private const float FadeOutSeconds = 0.25f;

	private const string MainSceneName = "01_Main";

	// Full-screen art of the main canvas, copied as this loading screen's backdrop when present.
	private const string BackgroundImageName = "Image";
	private const string BackgroundPlateName = "Background - Image";

	// The message shown in the character list when the server rejects the selection. Later visits
	// reuse it instead of creating another one.
	private const string MessageName = "SelectionMessage - TMP";
	private const float MessageFontSize = 18f;

	private static LoadingScreen _current;

	private Transform _canvasRoot;
	private GameObject _charactersPanel;
	private RectTransform _loadingPanel;
	private CanvasGroup _canvasGroup;

	private bool _serverAnswered;
	private bool _closing;

	// Hides the character list and creates the loading screen that replaces it. Returns null when
	// a loading screen already exists or the scene has no Characters/Loading panel to borrow.
	public static LoadingScreen CloseCharacterPanel(Transform canvasRoot) {
		// Only one screen at a time; a second selection while loading gets null and must go on
		// without an overlay.
		if (_current != null) {
			Debug.LogWarning("LoadingScreen: ya hay una pantalla de carga; no se pone otra.");
			return null;
		}

		Transform characters = canvasRoot != null ? canvasRoot.Find("Characters") : null;
		RectTransform loadingPanel = canvasRoot != null ? canvasRoot.Find("Characters/Loading") as RectTransform : null;

		if (characters == null || loadingPanel == null) {
			Debug.LogWarning("LoadingScreen: no se encuentra Canvas/Characters/Loading en la escena; se entra al juego sin pantalla de carga.");
			return null;
		}

		GameObject go = new GameObject("LoadingScreen", typeof(RectTransform));

		// Survives the change into the game scene.
		DontDestroyOnLoad(go);

		LoadingScreen screen = go.AddComponent<LoadingScreen>();

		screen._canvasRoot = canvasRoot;
		screen._charactersPanel = characters.gameObject;
		screen._loadingPanel = loadingPanel;

		_current = screen;

		// The list is hidden while loading; an earlier rejection text is cleared.
		characters.gameObject.SetActive(false);
		ShowSelectionMessage(characters.gameObject, string.Empty);

		return screen;
	}

	public void OpenLoadingPanel() {
		// Same layer as the main canvas so cameras and raycasters that filter by layer treat the
		// overlay like it.
		gameObject.layer = _canvasRoot.gameObject.layer;

		Canvas canvas = gameObject.AddComponent<Canvas>();

		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = SortingOrder;

		// With no scaler on the main canvas the new one keeps its defaults and copies nothing.
		CopyScaler(_canvasRoot.GetComponent<CanvasScaler>(), gameObject.AddComponent<CanvasScaler>());

		gameObject.AddComponent<GraphicRaycaster>();

		_canvasGroup = gameObject.AddComponent<CanvasGroup>();

		RectTransform myRect = (RectTransform)transform;
		bool hasBackdrop = false;

		// Takes the main canvas' own full-screen art as the backdrop.
		foreach (string backdropName in new[] { BackgroundImageName, BackgroundPlateName }) {
			Transform backdrop = _canvasRoot.Find(backdropName);

			// Both backdrops are copied when both are active; the second is drawn over the first.
			if (backdrop != null && backdrop.gameObject.activeSelf) {
				Instantiate(backdrop.gameObject, myRect, false);
				hasBackdrop = true;
			}
		}

		if (!hasBackdrop) {
			// Fallback when the canvas has no such art: its own near-black backdrop.
			GameObject backdrop = new GameObject("Background", typeof(RectTransform), typeof(Image)) {
				layer = gameObject.layer
			};
			RectTransform backdropRect = (RectTransform)backdrop.transform;

			backdropRect.SetParent(myRect, false);
			backdropRect.anchorMin = Vector2.zero;
			backdropRect.anchorMax = Vector2.one;
			backdropRect.sizeDelta = Vector2.zero;
			backdrop.GetComponent<Image>().color = new Color(0.23f, 0.23f, 0.23f, 1f);
		}

		// Reproduce the design's Loading panel over the canvas: same canvas-relative position and
		// size.
		Vector2 canvasPoint = ((RectTransform)_canvasRoot).InverseTransformPoint(_loadingPanel.position);
		Vector2 size = _loadingPanel.rect.size;
		GameObject loadingCopy = Instantiate(_loadingPanel.gameObject, myRect, false);
		RectTransform anchored = (RectTransform)loadingCopy.transform;

		anchored.anchorMin = new Vector2(0.5f, 0.5f);
		anchored.anchorMax = new Vector2(0.5f, 0.5f);
		anchored.sizeDelta = size;
		anchored.anchoredPosition = canvasPoint;

		// The original panel lies in the hidden list, so the copy has to be activated.
		loadingCopy.SetActive(true);
	}

	// Starts watching the server's answer, the scene changes and the local player, with timeouts
	// so the screen can never hang forever.
	public void ValidateLoadingFull() {
		OnCharacterSelectionHandler.OnCharacterSelection += OnServerAnswer;
		OnCharacterSelectionHandler.OnCharacterSelectionRejected += OnServerRejection;

		SceneManager.sceneLoaded += OnSceneLoaded;
		PlayersManager.OnLocalPlayerReady += OnLocalPlayerReady;

		StartCoroutine(WaitForGame());
	}

	private IEnumerator WaitForGame() {
		float start = Time.realtimeSinceStartup;

		// Checked once per frame on real time, so a paused or scaled Time.timeScale cannot stretch
		// the 15 s wait.
		while (!_serverAnswered) {
			if (Time.realtimeSinceStartup - start > ServerAnswerTimeout) {
				Debug.LogWarning($"LoadingScreen: el servidor no contestó a la elección de personaje en {ServerAnswerTimeout} s; vuelve la lista de personajes.");
				BackToCharacterPanel();
				yield break;
			}

			yield return null;
		}

		// After the answer, wait for the player; the screen is removed if it never shows up.
		float answeredAt = Time.realtimeSinceStartup;

		// This loop only ends by timing out; the normal exit is Close() from the scene or player
		// callbacks, which stops this coroutine first.
		while (Time.realtimeSinceStartup - answeredAt <= PlayerReadyTimeout) {
			yield return null;
		}

		Debug.LogWarning($"LoadingScreen: el personaje no apareció en {PlayerReadyTimeout} s desde la respuesta del servidor; se quita la pantalla de carga.");

		// Tell the player why when already on the main map.
		if (SceneManager.GetActiveScene().name == MainSceneName) {
			Singleton<DebugManager>.Instance.ShowMessage("Your character could not be loaded. Please log in again.");
		}

		Close();
	}

	/// <summary>
	/// Only the flag is set: an accepting answer ends the first wait, and any later rejection is
	/// ignored.
	/// </summary>
	private void OnServerAnswer(Net_OnCharacterSelection message) {
		_serverAnswered = true;
	}

	// A rejection only counts while no accepting answer has arrived; it then shows the server's
	// message in the character list and brings the list back.
	private void OnServerRejection(Net_OnCharacterSelection message) {
		if (_serverAnswered) {
			Debug.LogWarning($"LoadingScreen: llega un rechazo del servidor ({message.Message}) después de una respuesta que sí dejaba entrar; se sigue cargando el juego.");
			return;
		}

		Debug.LogWarning($"LoadingScreen: el servidor no deja entrar con ese personaje ({message.Message}); vuelve la lista de personajes.");

		ShowSelectionMessage(_charactersPanel, message.Message);
		BackToCharacterPanel();
	}

	// Writes the selection's rejection onto the list, showing it when there is text and hiding it
	// when there is not. One TMP label is created on first use and reused by every later visit;
	// without a list, this does nothing.
	private static void ShowSelectionMessage(GameObject charactersPanel, string text) {
		if (charactersPanel == null) {
			return;
		}

		RectTransform charactersRect = (RectTransform)charactersPanel.transform;
		TextMeshProUGUI message = charactersRect.Find(MessageName)?.GetComponent<TextMeshProUGUI>();

		// A blank text never creates the label, so clearing a message on a list that never had one
		// adds nothing to the scene.
		if (message == null) {
			if (string.IsNullOrEmpty(text)) {
				return;
			}

			// Anchored to the bottom edge of the list. Pivot top so the text grows downwards.
			GameObject go = new GameObject(MessageName, typeof(RectTransform)) { layer = charactersPanel.layer };
			RectTransform rect = (RectTransform)go.transform;

			rect.SetParent(charactersRect, false);
			rect.anchorMin = new Vector2(0.5f, 0f);
			rect.anchorMax = new Vector2(0.5f, 0f);
			rect.pivot = new Vector2(0.5f, 1f);
			rect.sizeDelta = new Vector2(charactersRect.rect.width, 54f);
			// 9 units below the list's bottom edge, so the message sits just outside the list.
			rect.anchoredPosition = new Vector2(0f, -9f);

			message = go.AddComponent<TextMeshProUGUI>();

			// Uses the font of the list's title when there is one.
			TextMeshProUGUI sample = charactersRect.Find("Title")?.GetComponentInChildren<TextMeshProUGUI>(true);

			if (sample != null) {
				message.font = sample.font;
			}

			message.fontSize = MessageFontSize;
			message.color = Color.white;
			message.alignment = TextAlignmentOptions.Top;
			message.enableWordWrapping = true;
			message.raycastTarget = false;
		}

		message.text = text;
		message.gameObject.SetActive(!string.IsNullOrEmpty(text));
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
		// Any scene other than the main one ends the loading screen; the main one waits for the
		// local player.
		if (scene.name != MainSceneName) {
			Close();
		}
	}

	private void OnLocalPlayerReady(Transform player) {
		Close();
	}

	// Brings the character list back and removes the loading screen at once.
	private void BackToCharacterPanel() {
		// Set before Destroy so a Close() raised in the same frame by another callback does
		// nothing.
		_closing = true;

		Unsubscribe();

		if (_charactersPanel != null) {
			_charactersPanel.SetActive(true);
		}

		// Stop the overlay's tweens before it goes.
		StopTweens();
		Destroy(gameObject);
	}

	/// <summary>
	/// Safe to call more than once; only the first call fades, and it always unsubscribes before
	/// fading so no callback can restart it.
	/// </summary>
	private void Close() {
		if (_closing) {
			return;
		}

		_closing = true;

		Unsubscribe();
		// Stops WaitForGame so its timeout cannot fire during or after the fade.
		StopAllCoroutines();

		// Do not let the fade intercept clicks meant for what is underneath.
		if (_canvasGroup != null) {
			_canvasGroup.blocksRaycasts = false;
		}

		StartCoroutine(FadeOutAndDestroy());
	}

	private IEnumerator FadeOutAndDestroy() {
		float start = Time.realtimeSinceStartup;

		// Alpha falls linearly from 1 to 0 over 0.25 s; at 0.1 s it is 0.6. If the CanvasGroup is
		// gone the loop exits and the object is destroyed at once.
		while (_canvasGroup != null && Time.realtimeSinceStartup - start < FadeOutSeconds) {
			_canvasGroup.alpha = 1f - ((Time.realtimeSinceStartup - start) / FadeOutSeconds);
			yield return null;
		}

		// A tween that outlived the overlay would animate a destroyed object.
		StopTweens();
		Destroy(gameObject);
	}

	private void StopTweens() {
		// Only objects carrying a Tweener are cancelled; a LeanTween started on any other child
		// keeps running.
		foreach (Tweener tweener in GetComponentsInChildren<Tweener>(true)) {
			LeanTween.cancel(tweener.gameObject);
		}
	}

	private void Unsubscribe() {
		OnCharacterSelectionHandler.OnCharacterSelection -= OnServerAnswer;
		OnCharacterSelectionHandler.OnCharacterSelectionRejected -= OnServerRejection;
		SceneManager.sceneLoaded -= OnSceneLoaded;
		PlayersManager.OnLocalPlayerReady -= OnLocalPlayerReady;
	}

	/// <summary>
	/// Covers destruction by any path, including scene teardown, so the static slot frees and no
	/// handler outlives the object.
	/// </summary>
	private void OnDestroy() {
		Unsubscribe();

		if (_current == this) {
			_current = null;
		}
	}

	private static void CopyScaler(CanvasScaler from, CanvasScaler to) {
		if (from == null) {
			return;
		}

		to.uiScaleMode = from.uiScaleMode;
		to.scaleFactor = from.scaleFactor;
		to.referencePixelsPerUnit = from.referencePixelsPerUnit;
		to.referenceResolution = from.referenceResolution;
		to.screenMatchMode = from.screenMatchMode;
		to.matchWidthOrHeight = from.matchWidthOrHeight;
		to.physicalUnit = from.physicalUnit;
		to.fallbackScreenDPI = from.fallbackScreenDPI;
		to.defaultSpriteDPI = from.defaultSpriteDPI;
		to.dynamicPixelsPerUnit = from.dynamicPixelsPerUnit;
	}
}
