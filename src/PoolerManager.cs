using System.Collections;
using TMPro;
using UnityEngine;


/// <summary>
/// Initializes the shared object pooler with the damage text prefab.
/// </summary>
public class PoolerManager : MonoBehaviour
{
    [SerializeField] private ObjectPooler sharedObjectPooler;
    [SerializeField] private GameObject canvasDamageTextPrefab;
    [SerializeField] private int initialPoolerQuantity = 30;

    /// <summary>
    /// Fills the shared pool with initialPoolerQuantity damage-text objects (30 by default) at
    /// startup.
    /// </summary>
    private void Start()
    {
        sharedObjectPooler.InitializeSharedPooler(canvasDamageTextPrefab, initialPoolerQuantity);
    }

    private void OnEnable()
    {
        CharacterAttack.EventCreatureDamaged += ShowDamageText;
    }

    private void OnDisable()
    {
        CharacterAttack.EventCreatureDamaged -= ShowDamageText;
    }

    /// <summary>
    /// A text from the pool shows the damage over the creature for a second, then goes back to the
    /// pool by deactivating.
    /// </summary>
    private void ShowDamageText(float damage, CreatureHealth creatureHealth)
    {
        GameObject damageText = sharedObjectPooler.GetInstance();
        damageText.GetComponentInChildren<TMP_Text>(true).text = damage.ToString();
        damageText.transform.position = creatureHealth.transform.position + Vector3.up * 3f;
        damageText.SetActive(true);
        StartCoroutine(HideDamageText(damageText));
    }

    private IEnumerator HideDamageText(GameObject damageText)
    {
        yield return new WaitForSeconds(1f);
        damageText.SetActive(false);
    }
}
