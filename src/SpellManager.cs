/*
 * Spawns the assigned prefab unrotated at the fixed point (0, 2, 0).
 */
using UnityEngine;

public class SpellManager : MonoBehaviour
{
    public GameObject prefab;
    public void InstanciarPrefabEnPosicion()
    {
        Debug.Log(prefab.name);
        Instantiate(prefab, new Vector3(0, 2, 0), Quaternion.identity);
    }
}
