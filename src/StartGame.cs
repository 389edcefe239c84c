/*
 * Start-screen button handlers that load the main scene, quit, or swap the login and about panels
 * through StartUIManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour
{
    public void StartGameButton()
    {
        SceneManager.LoadScene("01_Main");
    }

    public void ShowLoginPanelAndCloseOthers()
    {
        Singleton<StartUIManager>.Instance.OpenClosePanelLogin(true);
        // This call only deactivates the about panel, leaving the login panel open.
        Singleton<StartUIManager>.Instance.OpenCloseAllPanelExceptLogin(false);
    }

    public void ShowAboutPanel()
    {
        Singleton<StartUIManager>.Instance.OpenClosePanelLogin(false);
        Singleton<StartUIManager>.Instance.OpenClosePanelAbout(true);
    }

    public void ExitGameButton()
    {
        Application.Quit();
    }
}
