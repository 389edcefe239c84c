using Renredor.Client.PacketHandlers;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Account form. Each field is cleaned as it is typed, and the create button is enabled only while
/// all three pass their length checks. It then connects, sends the request and waits for the server
/// reply event.
/// </summary>
public class AccountCreationManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private TMP_InputField nameInputField = null;
    [SerializeField] private TMP_InputField emailInputField = null;
    [SerializeField] private TMP_InputField passwordInputField = null;
    [SerializeField] private Button createButton = null;
    [SerializeField] private TextMeshProUGUI _createButtonText = null;
    [SerializeField] private GameObject _loadingUI = null;
    [SerializeField] private TextMeshProUGUI errorMessage = null;

    private string _name = string.Empty;
    private string _email = string.Empty;
    private string _password = string.Empty;

    private int minNameLength = 3;
    private int maxNameLength = 15;
    private int maxEmailLength = 32;
    private int maxPasswordLength = 32;
    private int minPasswordLength = 8;
    /// <summary>
    /// Seconds of unscaled time to wait for the connection.
    /// </summary>
    private float connectTimeout = 10f;
    #endregion

    #region Unity Methods
    private void Start()
    {
        // Starts disabled; empty fields never pass validation.
        createButton.interactable = false;
        nameInputField.onValueChanged.AddListener(OnNameValueChanged);
        emailInputField.onValueChanged.AddListener(OnEmailValueChanged);
        passwordInputField.onValueChanged.AddListener(OnPasswordValueChanged);
        PasswordVisibilityToggle.AddTo(passwordInputField);
        PasswordLengthCounter.AddTo(passwordInputField, minPasswordLength);


        if (createButton != null)
        {
            createButton.onClick.AddListener(OnCreateAccountButtonClick);
        }
        else
        {
            Debug.LogError("CreateAccount button is not assigned!");
        }

        errorMessage.gameObject.SetActive(false);

        // Static event: the matching removal in OnDestroy keeps it from calling this instance
        // after its scene unloads.
        OnCreateAccountHandler.OnCreateAccount += RefreshCreateAccount;
    }

    private void OnDestroy()
    {
        OnCreateAccountHandler.OnCreateAccount -= RefreshCreateAccount;
    }
    #endregion

    #region PacketHandler
    // Subscribe
    private void RefreshCreateAccount(Net_OnCreateAccount message)
    {
        Debug.Log("PlayerId: " + message.PlayerId + ", Success: " + message.Success + ", Message: " + message.Message);
        // The loading overlay is hidden for both outcomes.
        _loadingUI.SetActive(false);

        if (!message.Success)
        {
            errorMessage.text = message.Message;
            errorMessage.gameObject.SetActive(true);
            return;
        }

        errorMessage.gameObject.SetActive(false);
        SceneManager.LoadScene("01_Characters");
    }
    #endregion

    #region OnValueChanged Client Input
    // For increase the security when is the client send data to the server
    private void OnNameValueChanged(string newValue)
    {
        // Filtering only letters and space
        _name = Regex.Replace(newValue, @"[^a-zA-Z\s]", string.Empty);
        Debug.Log("_name1 : " + _name);

        // Remove extra spaces
        _name = Regex.Replace(_name, @"\s{2,}", " ");
        Debug.Log("_name2 : " + _name);

        // Capitalize the firt character of each word
        TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
        // Lowering first matters, because ToTitleCase leaves all-uppercase words unchanged. The
        // fixed culture keeps the casing the same on every device.
        _name = textInfo.ToTitleCase(_name.ToLower());

        // If the first character is a space, remove it
        if (_name.Length > 0 && _name[0] == ' ')
        {
            // After collapsing, at most one leading space can remain, so one removal is enough: "
            // jOHN   dOE" ends as "John Doe". A trailing space is kept and counts toward the
            // length.
            _name = _name.Substring(1);  // Remove the first character
        }

        // Update the InputField with the cleaned value
        nameInputField.text = _name;

        // Update the create button interactability based on input validity
        UpdateCreateButtonInteractable();
    }

    private void OnEmailValueChanged(string newValue)
    {
        // Only allow letters (upper and lower case), numbers, '@', '.', '-', '_'
        _email = Regex.Replace(newValue, @"[^a-zA-Z0-9@._-]", string.Empty);
        // Spaces are outside the allowed set, so the value holds no whitespace; letter case is
        // kept as typed.
        Debug.Log("_email1 (después de limpiar): " + _email);

        // Removing spaces at the beginning and end of the email
        _email = _email.Trim();

        // If the first character is a space, remove it
        if (_email.Length > 0 && _email[0] == ' ')
        {
            _email = _email.Substring(1);  // Remove the first character
        }

        // Update the InputField with the cleaned value
        emailInputField.text = _email;

        // Update the create button interactability based on input validity
        UpdateCreateButtonInteractable();
    }
    /// <summary>
    /// Symbols are dropped as they are typed, so "abc!12 34" keeps "abc12 34". Case is kept and
    /// single inner spaces survive.
    /// </summary>
    private void OnPasswordValueChanged(string newValue)
    {
        // Filtering only letters, numbers and space (maintain the case-sensitivity)
        _password = Regex.Replace(newValue, @"[^a-zA-Z0-9\s]", string.Empty);

        // Remove exess spaces
        _password = Regex.Replace(_password, @"\s{2,}", " ");

        // If the first character is a space, remove it
        if (_password.Length > 0 && _password[0] == ' ')
        {
            _password = _password.Substring(1);  // Remove the first character
        }

        // Update the InputField with the cleaned value
        passwordInputField.text = _password;

        // Update the create button interactability based on input validity
        UpdateCreateButtonInteractable();
    }
    #endregion

    #region Button Availability

    private void UpdateCreateButtonInteractable()
    {
        bool valid = AreInputFieldsValid();
        EnableCreateButton(valid);
    }

    private bool AreInputFieldsValid()
    {
        // Name && Email && Password validation
        bool nameValid = !string.IsNullOrWhiteSpace(_name) && _name.Length >= minNameLength && _name.Length <= maxNameLength;
        // Email must be 3 to 32 characters, and only its length is checked. The lower bound reuses
        // minNameLength, so changing the name minimum changes it too. Passwords must be 8 to 32
        // characters.
        bool emailValid = !string.IsNullOrEmpty(_email) && _email.Length >= minNameLength && _email.Length <= maxEmailLength;
        bool passwordValid = !string.IsNullOrEmpty(_password) && _password.Length >= minPasswordLength && _password.Length <= maxPasswordLength;

        // Condition to create the account
        return nameValid && emailValid && passwordValid;
    }

    private void EnableCreateButton(bool state)
    {
        createButton.interactable = state;
        _createButtonText.color = state ? Color.white : Color.gray;
    }
    #endregion

    #region Create Button Methods
    private void OnCreateAccountButtonClick()
    {
        if (AreInputFieldsValid())
        {
            StartCoroutine(CreateAccountRoutine());
        }
        else
        {
            // code to manage when the inputs are incorrect
            Debug.LogError("Error en la creación: faltan datos.");
            DisplayErrorMessage();
            // Show error message with reason
        }
    }

    private IEnumerator CreateAccountRoutine()
    {
        // Deactivated button for preventing the multiple connections
        EnableCreateButton(false);
        // Disabled before connecting so further clicks cannot start a second routine while this
        // one runs.
        _loadingUI.SetActive(true);

        NetworkClient.Instance.Connect();
        Debug.Log("Pidiendo la conexión al servidor...");

        // Wait unitl the client has been connected
        float deadline = Time.unscaledTime + connectTimeout;
        while (!NetworkClient.Instance.IsConnected)
        {
            // Unscaled time, so a paused or slowed timeScale does not stretch the limit. Started
            // at t = 5, it gives up on the first frame after t = 15.
            if (Time.unscaledTime > deadline)
            {
                Debug.LogWarning($"No se pudo conectar con el servidor en {connectTimeout} segundos.");
                _loadingUI.SetActive(false);
                errorMessage.text = "No se pudo conectar con el servidor. Inténtalo de nuevo en un momento.";
                errorMessage.gameObject.SetActive(true);
                // Re-evaluated rather than simply enabled, since the fields still hold the typed
                // values.
                UpdateCreateButtonInteractable();
                yield break;
            }
            yield return null;
        }

        Debug.Log("Conectado al servidor.");

        // Message that i will send to the server
        Net_CreateAccountRequest newAccount = new Net_CreateAccountRequest
        {
            Name = _name,
            Email = _email,
            Password = _password
        };

        // S>C
        NetworkClient.Instance.SendServer(newAccount, DeliveryMethod.ReliableOrdered);
        Debug.Log("Petición de crear cuenta enviada; falta la respuesta del servidor.");

        // Cleared right after sending, before the reply arrives. On a failure reply the form is
        // empty and the button stays disabled.
        ClearInputFields();
    }

    private void ClearInputFields()
    {
        _name = string.Empty;
        _email = string.Empty;
        _password = string.Empty;

        if (nameInputField != null)
        {
            nameInputField.text = string.Empty;
        }

        if (emailInputField != null)
        {
            emailInputField.text = string.Empty;
        }

        if (passwordInputField != null)
        {
            passwordInputField.text = string.Empty;
        }
    }

    /// <summary>
    /// Picks a text only for an empty or out-of-range name; otherwise the label is shown with the
    /// text it already holds.
    /// </summary>
    private void DisplayErrorMessage()
    {
        // Mostrar un mensaje de error si el nombre está vacío o supera el límite
        if (string.IsNullOrWhiteSpace(_name))
        {
            errorMessage.text = "El nombre no puede estar vacío.";
        }
        else if (_name.Length < minNameLength || _name.Length > maxNameLength)
        {
            errorMessage.text = $"El nombre debe tener entre {minNameLength} y {maxNameLength} caracteres.";
        }
        errorMessage.gameObject.SetActive(true);
    }
    #endregion


    private void Login()
    {
        Debug.Log("00_Login.");
        SceneManager.LoadScene("00_Login");
    }
}
