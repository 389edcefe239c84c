/*
 * Pairs a current and a maximum health value, both set by the constructor.
 */
namespace Renredor.Client.Data
{
    public class Health
    {
        public int CurrentHealth { get; set; }
        public int MaxHealth { get; set; }

        public Health(int currentHealth, int maxHealth)
        {
            CurrentHealth = currentHealth;
            MaxHealth = maxHealth;
        }
    }
}
