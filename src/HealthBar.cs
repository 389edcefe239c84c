/*
 * Drives a UI slider that shows health and tints its fill from a gradient by the fraction of
 * maximum health remaining.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Gradient gradient;
    [SerializeField]
    private Image fill;

    /// <summary>
    /// Call before SetHealth so the slider range is set. The slider clamps later values into
    /// 0..maxHealth.
    /// </summary>
    public void SetMaxHealth(int maxHealth)
    {
        slider.maxValue = maxHealth;
        slider.value = maxHealth;
        fill.color = gradient.Evaluate(1f);
    }

    public void SetHealth(int health)
    {
        slider.value = health;
        // normalizedValue is the value's fraction of the range. For example, 30 of 120 gives 0.25,
        // which picks the gradient colour at that point.
        fill.color = gradient.Evaluate(slider.normalizedValue);
    }

    public void HideHealthBar()
    {
        gameObject.SetActive(false);
    }

    public void ShowHealthBar()
    {
        gameObject.SetActive(true);
    }
}
