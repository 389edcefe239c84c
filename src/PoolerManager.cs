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
}
