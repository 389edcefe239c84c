/*
 * Applies the same slider-and-gradient display as the health bar to mana. Here the slider,
 * gradient and fill image are public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManaBar : MonoBehaviour
{
    public Slider slider;
    public Gradient gradient;
    public Image fill;

    public void SetMaxMana(int mana)
    {
        slider.maxValue = mana;
        slider.value = mana;
        // A full bar always takes the gradient's colour at position 1.
        fill.color = gradient.Evaluate(1f);
    }

    public void SetMana(int mana)
    {
        slider.value = mana;
        fill.color = gradient.Evaluate(slider.normalizedValue);
    }

    public void HideManaBar()
    {
        gameObject.SetActive(false);
    }

    public void ShowManaBar()
    {
        gameObject.SetActive(true);
    }
}
