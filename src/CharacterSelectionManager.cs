using LiteNetLib;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using Renredor.Client.PacketHandlers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Character list: asks the server for the account's characters, shows one row each, and a click
/// on a row selects that character behind the loading screen.
/// </summary>
public class CharacterSelectionManager : MonoBehaviour
{
    [SerializeField] private Transform canvasRoot = null;
    [SerializeField] private Transform rowsContainer = null;
    [SerializeField] private GameObject characterRowPrefab = null;

    private void Start()
    {
        OnCharacterListHandler.OnCharacterList += RefreshCharacterList;

        // The account id that OnAuth or OnCreateAccount gave is the local player until a
        // character is chosen.
        var characterListRequest = new Net_CharacterListRequest
        {
            AccountId = NetworkClient.Instance.LocalPlayerId
        };
        NetworkClient.Instance.SendServer(characterListRequest, DeliveryMethod.ReliableOrdered);
    }

    private void OnDestroy()
    {
        OnCharacterListHandler.OnCharacterList -= RefreshCharacterList;
    }

    private void RefreshCharacterList(Net_OnCharacterList message)
    {
        foreach (Transform row in rowsContainer)
        {
            Destroy(row.gameObject);
        }

        foreach (CharacterNetDto character in message.CharacterList)
        {
            GameObject row = Instantiate(characterRowPrefab, rowsContainer);
            row.name = character.Name;
            row.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = character.Name;
            row.transform.Find("Gender").GetComponent<TextMeshProUGUI>().text = character.Gender;
            string characterId = character.Id;
            row.GetComponent<Button>().onClick.AddListener(() => SelectCharacter(characterId));
        }
    }

    private void SelectCharacter(string characterId)
    {
        Debug.Log("Selected character: " + characterId);
        NetworkClient.Instance.SendServer(new Net_CharacterSelectionRequest { CharacterId = characterId }, DeliveryMethod.ReliableOrdered);

        LoadingScreen loadingScreen = LoadingScreen.CloseCharacterPanel(canvasRoot);
        if (loadingScreen != null)
        {
            loadingScreen.OpenLoadingPanel();
            loadingScreen.ValidateLoadingFull();
        }
    }
}
