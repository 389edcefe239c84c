using Renredor.Client.PacketHandlers;
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Character form. The name is cleaned as it is typed and the selected gender toggle is tracked.
/// The request is sent once connected, and the reply arrives through OnCreateCharacterHandler.
/// </summary>
public class CharacterCreationManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private TMP_InputField nameInputField = null;
    [SerializeField] private ToggleGroup genderToggleGroup = null;
    [SerializeField] private Button createButton = null;
    [SerializeField] private TextMeshProUGUI _createButtonText = null;
    [SerializeField] private GameObject _loadingUI = null;
    [SerializeField] private TextMeshProUGUI errorMessage = null;

    private string _username = string.Empty;
    private string _gender = string.Empty;

    private int minNameLength = 3;
    private int maxNameLength = 15;

    private float connectTimeout = 10f;
    #endregion

    #region Unity Methods
    private void Start()
    {
        createButton.interactable = false;

        // Subscribe to input field and toggle group changes
        nameInputField.onValueChanged.AddListener(OnUsernameValueChanged);
        // Every toggle gets a listener, so one change in the group fires for the toggle going off
        // and for the one going on.
        foreach (var toggle in genderToggleGroup.GetComponentsInChildren<Toggle>())
        {
            // isOn is ignored; the handler reads the group's current state instead.
            toggle.onValueChanged.AddListener((isOn) => OnGenderToggleChanged());
            Debug.Log(toggle.name);
        }


        // Add listener to the create character button
        if (createButton != null)
        {
            createButton.onClick.AddListener(OnCreateCharacterButtonClick);
        }
        else
        {
            Debug.LogError("CreateCharacter button is not assigned!");
        }

        // Initialize error message as hidden
        errorMessage.gameObject.SetActive(false);

        // Subscribe to the character creation packet handler
        OnCreateCharacterHandler.OnCreateCharacter += RefreshCreateCharacter;
    }

    private void OnDestroy()
    {
        // Unsubscribe from the packet handler when the object is destroyed
        OnCreateCharacterHandler.OnCreateCharacter -= RefreshCreateCharacter;
    }
    #endregion

    #region PacketHandler
    private void RefreshCreateCharacter(Net_OnCreateCharacter message)
    {
        // This method handles the server response for character creation
        Debug.Log($"PlayerId: {message.PlayerId}, Success: {message.Success}, Message: {message.Message}");
        _loadingUI.SetActive(false);

        if (!message.Success)
        {
            // If character creation failed, show error message
            errorMessage.text = message.Message;
            errorMessage.gameObject.SetActive(true);
            return;
        }

        // If character creation succeeded, hide error message and move to the next scene
        errorMessage.gameObject.SetActive(false);
        SceneManager.LoadScene("01_Characters");
    }
    #endregion

    #region Character Creation Logic
    private IEnumerator CreateCharacterRoutine()
    {
        // Disable the create button to prevent multiple submissions
        EnableCreateButton(false);
        _loadingUI.SetActive(true);

        // Connect to the server
        NetworkClient.Instance.Connect();
        Debug.Log("Pidiendo la conexión al servidor...");

        // Wait for the connection to the server
        float deadline = Time.unscaledTime + connectTimeout;
        // The deadline uses unscaled time, so a paused timeScale does not stretch the 10 second
        // limit.
        while (!NetworkClient.Instance.IsConnected)
        {
            // If the connection timeouts, display error and stop execution
            if (Time.unscaledTime > deadline)
            {
                Debug.LogWarning($"No se pudo conectar con el servidor en {connectTimeout} segundos.");
                _loadingUI.SetActive(false);
                errorMessage.text = "No se pudo conectar con el servidor. Inténtalo de nuevo en un momento.";
                errorMessage.gameObject.SetActive(true);
                // Re-evaluated rather than simply enabled, since name and gender still hold their
                // values.
                UpdateCreateButtonInteractable();
                yield break;
            }
            yield return null;
        }

        Debug.Log("Conectado al servidor.");

        // Send character creation request to the server
        Net_CreateCharacterRequest newCharacter = new Net_CreateCharacterRequest
        {
            Username = _username,
            Gender = _gender
        };


        Debug.Log($"Enviando request de creación: Username: {newCharacter.Username}, Gender: {newCharacter.Gender}");

        // Send the character creation request as a reliable ordered method
        NetworkClient.Instance.SendServer(newCharacter, DeliveryMethod.ReliableOrdered);
        Debug.Log("Petición de crear personaje enviada; falta la respuesta del servidor.");

        // Clear input fields after sending the request
        ClearInputFields();
    }

    private void EnableCreateButton(bool state)
    {
        // Enable or disable the create button and change its appearance
        createButton.interactable = state;
        _createButtonText.color = state ? Color.white : Color.gray;
    }

    /// <summary>
    /// Resets only the name. _gender and the toggle selection stay, so after a failure reply only
    /// the name needs retyping.
    /// </summary>
    private void ClearInputFields()
    {
        // Clear the character name and reset UI fields
        _username = string.Empty;

        if (nameInputField != null)
        {
            nameInputField.text = string.Empty;
        }
    }
    #endregion

    #region OnValueChanged Client Input
    private void OnUsernameValueChanged(string newValue)
    {
        // Filter out invalid characters, only allowing letters and spaces
        _username = Regex.Replace(newValue, @"[^a-zA-Z\s]", string.Empty);
        Debug.Log("_username1 : " + _username);

        // Remove any double spaces
        _username = Regex.Replace(_username, @"\s{2,}", " ");
        Debug.Log("_username2 : " + _username);

        // Capitalize the first letter of each word
        TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
        // Lowering first matters, because ToTitleCase leaves all-uppercase words unchanged, so
        // "MARIA" would stay "MARIA". The fixed en-US culture keeps the casing the same on every
        // device.
        _username = textInfo.ToTitleCase(textInfo.ToLower(_username));

        // If the first character is a space, remove it
        if (_username.Length > 0 && _username[0] == ' ')
        {
            // After collapsing, at most one leading space can remain, so one removal is enough: "
            // ana  luz" ends as "Ana Luz". A trailing space stays and counts toward the 15.
            _username = _username.Substring(1);  // Remove the first character
        }

        // Update the InputField with the cleaned value
        nameInputField.text = _username;

        // Update the create button interactability based on input validity
        UpdateCreateButtonInteractable();
    }

    private void OnGenderToggleChanged()
    {
        // With no toggle on, this is null and the gender is cleared.
        Toggle activeToggle = genderToggleGroup.ActiveToggles().FirstOrDefault(); // Get the selected toggle

        if (activeToggle != null)
        {
            TextMeshProUGUI toggleText = activeToggle.GetComponentInChildren<TextMeshProUGUI>();

            // A toggle without a TMP label leaves the previous gender in place.
            if (toggleText != null)
            {
                // The value sent to the server is the label text itself, so renaming a label
                // changes what is sent.
                _gender = toggleText.text; // Store the selected gender
            }
        }
        else
        {
            _gender = string.Empty;
        }

        Debug.Log("Selected Gender: " + _gender);
        UpdateCreateButtonInteractable();
    }
    #endregion

    #region Button Availability
    private void UpdateCreateButtonInteractable()
    {
        bool valid = AreInputFieldsValid();
        EnableCreateButton(valid && !_loadingUI.activeSelf);
    }

    /// <summary>
    /// The name must be 3 to 15 characters after cleaning, and any non-empty gender label counts as
    /// selected.
    /// </summary>
    private bool AreInputFieldsValid()
    {
        // Username && Gender validation
        bool nameValid = !string.IsNullOrWhiteSpace(_username) && _username.Length >= minNameLength && _username.Length <= maxNameLength;
        bool genderValid = !string.IsNullOrEmpty(_gender);

        // Condition to create the character
        return nameValid && genderValid;
    }
    #endregion

    #region Create Button Methods
    private void OnCreateCharacterButtonClick()
    {
        // Check if inputs are valid, then send the create character request
        if (AreInputFieldsValid())
        {
            StartCoroutine(CreateCharacterRoutine());
            return;
        }
        else
        {
            Debug.LogError("Error en la creación: faltan datos.");
            DisplayErrorMessage();
        }
    }

    /// <summary>
    /// Checks run in order, so a name problem hides a missing gender; only the first failing rule
    /// is shown.
    /// </summary>
    private void DisplayErrorMessage()
    {
        // Display appropriate error message depending on which input is invalid
        if (string.IsNullOrWhiteSpace(_username))
        {
            errorMessage.text = "El nombre no puede estar vacío.";
        }
        else if (_username.Length < minNameLength || _username.Length > maxNameLength)
        {
            errorMessage.text = $"El nombre debe tener entre {minNameLength} y {maxNameLength} caracteres.";
        }
        else if (string.IsNullOrEmpty(_gender))
        {
            errorMessage.text = "Debe seleccionar un género.";
        }
        errorMessage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Loads the character list scene without contacting the server.
    /// </summary>
    public void CharacterList()
    {
        Debug.Log("01_Characters.");
        SceneManager.LoadScene("01_Characters");
    }
    #endregion
}
