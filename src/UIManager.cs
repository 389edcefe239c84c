/*
 * Writes health, mana, experience, level and speed into inspector-assigned sliders and TextMeshPro
 * labels; each Update method overwrites only its own widgets and keeps no state of its own.
 */
using System.Globalization;
using Renredor.Client.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local player's panel. Only the local character's components call it.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    [Header("Health")]
    [SerializeField] private Slider healthSlider;
    [SerializeField] private TextMeshProUGUI healthText;

    [Header("Mana")]
    [SerializeField] private Slider manaSlider;
    [SerializeField] private TextMeshProUGUI manaText;

    [Header("Experience")]
    [SerializeField] private Slider experienceSlider;
    [SerializeField] private TextMeshProUGUI experienceText;
    [SerializeField] private TextMeshProUGUI levelText;

    [Header("Speed")]
    [SerializeField] private TextMeshProUGUI speedText;

    public void UpdatePlayerHealth(int currentHealth, int maxHealth)
    {
        // maxValue is set before value because a Slider clamps value to its range: raising the max
        // from 100 to 150 and then setting 140 works, while the reverse order would clamp 140 to
        // 100.
        healthSlider.maxValue = maxHealth;
        healthSlider.value = currentHealth;
        healthText.text = $"{currentHealth}/{maxHealth}";
    }

    public void UpdatePlayerMana(int currentMana, int maxMana)
    {
        // Same order as health, so the new maximum is in place before the value is clamped.
        manaSlider.maxValue = maxMana;
        manaSlider.value = currentMana;
        manaText.text = $"{currentMana}/{maxMana}";
    }

    /// <summary>
    /// The bar shows progress towards the next level, not the total gathered.
    /// </summary>
    public void UpdatePlayerExperience(Experience experience)
    {
        experienceSlider.maxValue = experience.ExperienceRequiredForNextLevel;
        experienceSlider.value = experience.CurrentExperience;
        experienceText.text = $"{experience.CurrentExperience}/{experience.ExperienceRequiredForNextLevel}";
        levelText.text = $"Level {experience.Level}";
    }

    public void UpdatePlayerSpeed(float moveSpeed)
    {
        // "0.##" gives at most two decimals and drops trailing zeros: 5f shows "Speed 5" and
        // 3.456f shows "Speed 3.46"; the invariant culture keeps the dot as the separator.
        speedText.text = "Speed " + moveSpeed.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
