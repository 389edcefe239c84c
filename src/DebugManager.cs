/*
 * Shows a message in a debug panel and hides it again after displayDuration seconds. Each
 * ShowMessage call restarts the timer, so rapid calls keep the panel open until displayDuration
 * after the last call. Start hides the panel and empties the text.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class DebugManager : Singleton<DebugManager>
{
    [Header("Debug Panel Configuration")]
    [SerializeField] private GameObject debugPanel;

    [SerializeField] private TextMeshProUGUI messageText;

    [Header("Timer Configuration")]
    [SerializeField] private float displayDuration = 3.0f; // Tiempo para cerrar panel
    private Coroutine displayCoroutine;
    void Start()
    {
        CheckAndHideDebugPanel();
        ClearMessage();
    }

    public void ShowMessage(string errorMessage)
    {
        OpenDebugPanel(true);

        // A null message is shown as empty text, though the panel still opens.
        string newMessage = errorMessage ?? "";

        messageText.text = newMessage;

        if (displayCoroutine != null)
        {
            // Stops the earlier timer so that it cannot close the panel while it shows this newer
            // message.
            StopCoroutine(displayCoroutine);
        }

        displayCoroutine = StartCoroutine(WaitAndClosePanel(displayDuration));
    }

    private void OpenDebugPanel(bool state)
    {
        debugPanel.SetActive(state);
    }

    private void ClearMessage()
    {
        messageText.text = string.Empty;
        OpenDebugPanel(false);
    }

    private IEnumerator WaitAndClosePanel(float duration)
    {
        yield return new WaitForSeconds(duration);
        ClearMessage();
    }

    private void CheckAndHideDebugPanel()
    {
        if (debugPanel.activeSelf)
        {
            OpenDebugPanel(false);
        }
    }
}
