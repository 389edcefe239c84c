using UnityEngine;

/// <summary>
/// NPCs are not attacked on the client; their health is only shown as the server sends it.
/// </summary>
public class NpcHealth : MonoBehaviour
{
    [Header("Health")]
    [SerializeField] private int maxHealth;
    [SerializeField] private int currentHealth;

    [SerializeField] private HealthBar healthBar;

    public int CurrentHealth { get => currentHealth; private set => currentHealth = value; }

    private void Awake()
    {
        // An NPC model without an overhead bar simply keeps the numbers.
        if (healthBar == null)
        {
            healthBar = GetComponentInChildren<HealthBar>();
        }
    }

    public void SetHealth(int amountCurrent, int amountMax)
    {
        CurrentHealth = amountCurrent;
        maxHealth = amountMax;

        if (healthBar != null)
        {
            healthBar.SetMaxHealth(maxHealth);
            healthBar.SetHealth(currentHealth);
        }
    }
}
