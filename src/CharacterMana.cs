/*
 * Holds a character's current and maximum mana and draws it on an in-world ManaBar; for the local
 * player only, it also shows the values on the UIManager panel. IncreaseMana does not change mana
 * itself. It sends the current and maximum values, with the amount, to the server. SetMana is
 * where new values are written and displayed.
 */
using LiteNetLib;
using Networkshared.Packets.ClientServer;
using UnityEngine;

public class CharacterMana : MonoBehaviour
{
    [Header("Mana")]
    [SerializeField] private int maxMana;     // Cantidad máxima de mana que puede tener el personaje
    [SerializeField] private int currentMana;   // Cantidad actual de mana del personaje

    public ManaBar manaBar;

    private PlayerId _playerId;

    public int CurrentMana { get => currentMana; private set => currentMana = value; }
    /// <summary>
    /// False once current mana reaches the maximum, which makes IncreaseMana refuse requests.
    /// </summary>
    public bool CanRegainMana => CurrentMana < maxMana;

    void Start()
    {
        _playerId = GetComponent<PlayerId>();
        if (_playerId == null)
        {
            Debug.LogError("No se pudo obtener la instancia del playerId");
            return;
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
            if (_playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.LogWarning("playerId es diferente al NetworkClient");
                return;
            }

            Debug.LogWarning("N");
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            if (_playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
            {
                Debug.LogWarning("playerId es diferente al NetworkClient");
                return;
            }

            Debug.LogWarning("M");
        }
    }

    public void IncreaseMana(int amount)
    {
        Debug.LogWarning($"Request IncreaseMana amount: {amount}.");
        if (!CanRegainMana)
        {
            Singleton<DebugManager>.Instance.ShowMessage("Cannot increase mana - mana is already at maximum.");
            Debug.Log("Cannot increase mana - mana is already at maximum.");
            return;
        }

        // Carries the mana before the increase plus the requested amount, sent over a reliable
        // ordered channel.
        var netCharacterMana = new Net_CharacterManaRequest()
        {
            Mana = new Renredor.Client.Data.Mana(currentMana, maxMana),
            Amount = amount
        };

        NetworkClient.Instance.SendServer(netCharacterMana, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// Every character's bar is updated; only the local player also updates the UIManager panel.
    /// </summary>
    public void UpdatePlayerManaAndPanelPlayerHealth(int currentMana, int maxMana)
    {
        manaBar.SetMana(currentMana);

        var playerId = base.GetComponent<PlayerId>();
        if (playerId == null)
        {
            Debug.Log($"No se alcanzo a asignar el Id al player");
            return;
        }

        if (playerId.GetPlayerId() != NetworkClient.Instance.LocalPlayerId)
        {
            //La barra la manejan los hijos que tiene la forma del jugador
            return;
        }

        Singleton<UIManager>.Instance.UpdatePlayerMana(currentMana, maxMana);
    }

    public void SetMana(int amountCurrent, int amountMax)
    {
        currentMana = amountCurrent;
        CurrentMana = currentMana;
        maxMana = amountMax;
        // The bar's maximum is set before the current value is pushed to it.
        manaBar.SetMaxMana(maxMana);
        UpdatePlayerManaAndPanelPlayerHealth(currentMana, maxMana);
    }
}
