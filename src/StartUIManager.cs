/*
 * Holds the start screen's login and about panels and an error text, with show, hide and toggle
 * methods that other scripts reach through the Singleton base's Instance.
 */
using TMPro;
using UnityEngine;

public class StartUIManager : Singleton<StartUIManager>
{
    [Header("Panels")]
    [SerializeField] private GameObject panelLogin = null;
    [SerializeField] private GameObject panelAbout = null;

    [Header("UI Elements")]
    [SerializeField] private TextMeshProUGUI errorText = null;

    // Open/Close panels
    public void OpenClosePanelLogin()
    {
        // The overloads without a parameter flip the panel's current active state, while the bool
        // overloads set it directly.
        panelLogin.SetActive(!panelLogin.activeSelf);
    }
    public void OpenClosePanelLogin(bool state)
    {
        panelLogin.SetActive(state);
    }

    public void OpenClosePanelAbout()
    {
        panelAbout.SetActive(!panelAbout.activeSelf);
    }
    public void OpenClosePanelAbout(bool state)
    {
        panelAbout.SetActive(state);
    }

    /// <summary>
    /// The about panel is the only non-login panel referenced here, so it alone is set.
    /// </summary>
    public void OpenCloseAllPanelExceptLogin(bool state)
    {
        panelAbout.SetActive(state);
    }

    public void ShowErrorMessage(string message)
    {
        errorText.gameObject.SetActive(true);
        errorText.text = message;
    }

    public void HiddenErrorMessage(string message)
    {
        errorText.gameObject.SetActive(false);
        errorText.text = message;
    }
}
