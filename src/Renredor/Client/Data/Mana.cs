/*
 * Pairs a current and a maximum mana value, both set by the constructor.
 */
namespace Renredor.Client.Data
{
    public class Mana
    {
        public int CurrentMana { get; set; }
        public int MaxMana { get; set; }

        public Mana(int currentMana, int maxMana)
        {
            CurrentMana = currentMana;
            MaxMana = maxMana;
        }
    }
}
