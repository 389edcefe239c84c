using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of one prefab for reuse. A character's pooler holds its weapon's
/// projectiles; the shared one holds the damage texts.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [SerializeField] private int initialQuantity = 10;

    private readonly List<GameObject> instances = new List<GameObject>();
    private GameObject prefab;
    private GameObject poolParent;

    public void CreatePooler(GameObject objectPrefab)
    {
        InitializeSharedPooler(objectPrefab, initialQuantity);
    }

    public void InitializeSharedPooler(GameObject objectPrefab, int quantity)
    {
        if (objectPrefab == null)
        {
            Debug.LogError("ObjectPooler: no prefab to fill the pool with.");
            return;
        }

        if (prefab != null)
        {
            DestroyPooler();
        }

        prefab = objectPrefab;
        // The copies hang from a holder at the scene root and the origin, so their local position
        // is their world position (CharacterAttack places projectiles through localPosition).
        poolParent = new GameObject($"Pool - {prefab.name}");

        for (int i = 0; i < quantity; i++)
        {
            CreateInstance();
        }

        Debug.Log($"ObjectPooler: {quantity} instances of {prefab.name} created.");
    }

    /// <summary>
    /// Hands out an inactive copy, growing the pool when all are in use; the caller activates it.
    /// </summary>
    public GameObject GetInstance()
    {
        if (prefab == null)
        {
            Debug.LogError("ObjectPooler: the pool has not been created.");
            return null;
        }

        foreach (GameObject instance in instances)
        {
            if (instance != null && !instance.activeSelf)
            {
                return instance;
            }
        }

        return CreateInstance();
    }

    public void DestroyPooler()
    {
        if (poolParent != null)
        {
            Destroy(poolParent);
        }

        instances.Clear();
        poolParent = null;
        prefab = null;
    }

    private GameObject CreateInstance()
    {
        GameObject instance = Instantiate(prefab, poolParent.transform);
        instance.SetActive(false);
        instances.Add(instance);
        return instance;
    }

    private void OnDestroy()
    {
        DestroyPooler();
    }
}
