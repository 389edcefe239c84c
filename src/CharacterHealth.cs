using LiteNetLib;
using Networkshared.Packets.ClientServer;
using UnityEngine;

public class CharacterHealth : MonoBehaviour
{
    [Header("Health")]
    [SerializeField] private int maxHealth;
    [SerializeField] private int currentHealth;

    public HealthBar healthBar;

    public int CurrentHealth { get => currentHealth; private set => currentHealth = value; }
    public bool CanBeHealed => !Death && CurrentHealth < maxHealth;
    public bool Death { get; private set; }

    /// <summary>
    /// The server only relays a health request to the other clients, so the local character
    /// applies the new value itself before sending it.
    /// </summary>
    public void IncreaseHealth(int amount)
    {
        Debug.LogWarning($"Request IncreaseHealth amount: {amount}.");
        if (!IsLocalPlayer())
        {
            Debug.LogWarning("playerId es diferente al NetworkClient");
            return;
        }

        if (!CanBeHealed)
        {
            Singleton<DebugManager>.Instance.ShowMessage("Cannot increase health - health is already at maximum.");
            Debug.Log("Cannot increase health - health is already at maximum.");
            return;
        }

        int newHealth = Mathf.Min(currentHealth + amount, maxHealth);
        SetHealth(newHealth, maxHealth);
        SendHealthToServer();
    }

    /// <summary>
    /// Damage on the local character arrives as an amount only; the health left is worked out
    /// here and never drops below zero.
    /// </summary>
    public void TakeDamage1(int amount)
    {
        if (Death)
        {
            Debug.Log("The character is already dead, damage ignored.");
            return;
        }

        int newHealth = Mathf.Max(currentHealth - amount, 0);
        Debug.Log($"TakeDamage1 amount: {amount}, health: {currentHealth} -> {newHealth}.");
        SetHealth(newHealth, maxHealth);
    }

    public void UpdatePlayerHealthAndPanelPlayerHealth(int currentHealth, int maxHealth)
    {
        healthBar.SetHealth(currentHealth);

        if (!IsLocalPlayer())
        {
            //La barra la manejan los hijos que tiene la forma del jugador
            return;
        }

        Singleton<UIManager>.Instance.UpdatePlayerHealth(currentHealth, maxHealth);
    }

    public void SetHealth(int amountCurrent, int amountMax)
    {
        currentHealth = amountCurrent;
        CurrentHealth = currentHealth;
        maxHealth = amountMax;
        healthBar.SetMaxHealth(maxHealth);
        UpdatePlayerHealthAndPanelPlayerHealth(currentHealth, maxHealth);

        if (currentHealth <= 0 && !Death)
        {
            Die();
        }
        else if (currentHealth > 0)
        {
            Death = false;
        }
    }

    /// <summary>
    /// Character.Update sees Death and disables the animator and this component, so the dead pose
    /// is set here, while the animator can still tell the server.
    /// </summary>
    private void Die()
    {
        Death = true;
        Debug.LogWarning($"Character {GetComponent<PlayerId>()?.GetPlayerId()} is dead.");

        PlayerAnimator playerAnimator = GetComponent<PlayerAnimator>();
        if (playerAnimator != null)
        {
            playerAnimator.SetAnimationDead();
        }
    }

    /// <summary>
    /// Brings a dead character back with full health; the local one also reports it, because the
    /// server would otherwise keep it at zero.
    /// </summary>
    public void RestoreCharacter()
    {
        Death = false;
        enabled = true;
        healthBar.ShowHealthBar();
        SetHealth(maxHealth, maxHealth);

        if (IsLocalPlayer())
        {
            SendHealthToServer();
        }
    }

    private void SendHealthToServer()
    {
        var netCharacterHealth = new Net_CharacterHealthRequest()
        {
            Health = new Renredor.Client.Data.Health(currentHealth, maxHealth)
        };

        NetworkClient.Instance.SendServer(netCharacterHealth, DeliveryMethod.ReliableOrdered);
    }

    /// <summary>
    /// PlayerId is read on each call, not cached in Start, because PlayersManager sets health on a
    /// freshly instantiated character before its Start has run.
    /// </summary>
    private bool IsLocalPlayer()
    {
        PlayerId playerId = GetComponent<PlayerId>();
        if (playerId == null)
        {
            Debug.Log($"No se alcanzo a asignar el Id al player");
            return false;
        }

        return playerId.GetPlayerId() == NetworkClient.Instance.LocalPlayerId;
    }
}
