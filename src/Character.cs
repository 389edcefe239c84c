using UnityEngine;

/// <summary>
/// Main character component that connects all character functionalities
/// </summary>
public class Character : MonoBehaviour
{
    #region Properties
    // Access properties that provide direct access to component interfaces
    public CharacterName CharacterName { get; private set; }
    public CharacterHealth CharacterHealth { get; private set; }
    public PlayerAnimator PlayerAnimator { get; private set; }
    /// <summary>
    /// Unlike the three above, these setters are public, so other scripts may replace the
    /// references.
    /// </summary>
    public CharacterMana CharacterMana { get; set; }
    public CharacterExperience CharacterExperience { get; set; }
    public CharacterAttack CharacterAttack { get; set; }
    public PlayerMovement PlayerMovement { get; set; }
    #endregion

    #region Unity Methods
    /// <summary>
    /// Looked up once here; a missing component leaves its property null, and later use of it
    /// throws.
    /// </summary>
    private void Awake()
    {
        // Get required component references
        CharacterName = GetComponent<CharacterName>();
        CharacterHealth = GetComponent<CharacterHealth>();
        PlayerAnimator = GetComponent<PlayerAnimator>();
        CharacterMana = GetComponent<CharacterMana>();
        CharacterExperience = GetComponent<CharacterExperience>();
        PlayerMovement = GetComponent<PlayerMovement>();
        CharacterAttack = GetComponent<CharacterAttack>();
    }

    private void Update()
    {
        // Check for character death
        if (CharacterHealth.Death == true)
        {
            // Disable animator
            PlayerAnimator.enabled = false;
            // Health is disabled but its Death flag is still read here, so while it stays true the
            // bars are hidden again every frame.
            CharacterHealth.enabled = false;

            // Hide UI elements
            CharacterName.HideNameBar();
            HideHealthBar();
            HideManaBar();
        }
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Hides both name and health bars
    /// </summary>
    public void HideBars()
    {
        CharacterName.HideNameBar();
        CharacterHealth.healthBar.HideHealthBar();
        CharacterMana.manaBar.gameObject.SetActive(false);
    }

    private void HideHealthBar()
    {
        CharacterHealth.healthBar.HideHealthBar();
    }

    private void HideManaBar()
    {
        CharacterMana.manaBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores character to normal state
    /// </summary>
    public void RestorePlayer()
    {
        PlayerAnimator.RestoreCharacter();
        CharacterHealth.RestoreCharacter();
    }
    #endregion
}
