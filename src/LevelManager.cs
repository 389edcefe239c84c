using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ResetGame()
    {
        Debug.Log("Restablecer personaje");
    }

    public void OnLogoutButtonClick()
    {
        // Disconnects before loading the login scene, so the connection is closed when the game
        // scene is unloaded.
        NetworkClient.Instance.Disconnect();
        SceneManager.LoadScene("00_Login");
    }

}
