using System;
using UnityEngine;

public class CreatureHealth : MonoBehaviour
{
    [Header("Health")]
    [SerializeField] private int maxHealth;
    [SerializeField] private int currentHealth;

    [SerializeField] private HealthBar healthBar;

    /// <summary>
    /// Raised once, by the hit that takes the creature to zero.
    /// </summary>
    public event Action<DamageSource> EventCreatureDeath;

    public int CurrentHealth { get => currentHealth; private set => currentHealth = value; }
    public bool CanBeHealed => !Death && CurrentHealth < maxHealth;
    public bool Death { get; private set; }

    private void Awake()
    {
        // The bar lives on the creature's overhead canvas when the inspector leaves it unset.
        if (healthBar == null)
        {
            healthBar = GetComponentInChildren<HealthBar>();
        }
    }

    /// <summary>
    /// A creature that arrives at zero is dead without raising the death event; its manager hides
    /// the canvas itself.
    /// </summary>
    public void SetHealth(int amountCurrent, int amountMax)
    {
        currentHealth = amountCurrent;
        maxHealth = amountMax;
        Death = currentHealth <= 0;

        if (healthBar != null)
        {
            healthBar.SetMaxHealth(maxHealth);
            healthBar.SetHealth(currentHealth);
        }
    }

    public void TakeDamage(int amount, DamageSource source)
    {
        if (Death)
        {
            Debug.Log($"Creature {gameObject.name} is already dead, damage ignored.");
            return;
        }

        CurrentHealth = Mathf.Max(currentHealth - amount, 0);
        Debug.Log($"Creature {gameObject.name} takes {amount} damage from {source}, health: {currentHealth}/{maxHealth}.");

        if (healthBar != null)
        {
            healthBar.SetHealth(currentHealth);
        }

        if (currentHealth <= 0)
        {
            Death = true;
            EventCreatureDeath?.Invoke(source);

            CreatureAnimator creatureAnimator = GetComponent<CreatureAnimator>();
            if (creatureAnimator != null)
            {
                creatureAnimator.SetAnimation(AnimationType.Dead);
            }
        }
    }
}
