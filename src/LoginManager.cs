/*
 * Drives the login form. The button starts a coroutine that asks for a connection, checks
 * IsConnected once per frame for up to ten seconds of unscaled time, and then sends the username
 * and password as an auth request. Refusals from the server arrive through the static OnAuthFail
 * event. Start subscribes to it, OnDestroy removes the subscription, and the refusal is shown as
 * the start screen's error message.
 */
using System.Collections;
using LiteNetLib;
using NetworkShared.Packets.ServerClient;
using Networkshared.Packets.ClientServer;
using Renredor.Client.PacketHandlers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login form: connects, waits for the connection as the account form does, then sends the
/// credentials. A right password loads the character screen through OnAuthHandler.
/// </summary>
public class LoginManager : MonoBehaviour
{
    [SerializeField] private TMP_InputField usernameInputField = null;
    [SerializeField] private TMP_InputField passwordInputField = null;
    [SerializeField] private Button loginButton = null;

    private float connectTimeout = 10f;

    private void Start()
    {
        PasswordVisibilityToggle.AddTo(passwordInputField);
        loginButton.onClick.AddListener(OnLoginButtonClick);
        // The event is static and outlives this component. Removing the handler in OnDestroy stops
        // a destroyed form from still being called.
        OnAuthFailHandler.OnAuthFail += RefreshAuthFail;
    }

    private void OnDestroy()
    {
        OnAuthFailHandler.OnAuthFail -= RefreshAuthFail;
    }

    private void RefreshAuthFail(Net_OnAuthFail message)
    {
        Singleton<StartUIManager>.Instance.ShowErrorMessage(message.Message);
    }

    private void OnLoginButtonClick()
    {
        StartCoroutine(LoginRoutine());
    }

    private IEnumerator LoginRoutine()
    {
        // Connect returns at once while a connection is pending or open. Pressing the button again
        // therefore reuses that connection instead of starting another.
        NetworkClient.Instance.Connect();

        // Unscaled time keeps the limit counting even when Time.timeScale is zero. For example, a
        // click at 5 s gives a deadline of 15 s.
        float deadline = Time.unscaledTime + connectTimeout;
        while (!NetworkClient.Instance.IsConnected)
        {
            if (Time.unscaledTime > deadline)
            {
                Singleton<StartUIManager>.Instance.ShowErrorMessage("No se pudo conectar con el servidor. Inténtalo de nuevo en un momento.");
                yield break;
            }
            yield return null;
        }

        Net_AuthRequest authRequest = new Net_AuthRequest
        {
            Username = usernameInputField.text,
            Password = passwordInputField.text
        };
        NetworkClient.Instance.SendServer(authRequest, DeliveryMethod.ReliableOrdered);
    }
}
