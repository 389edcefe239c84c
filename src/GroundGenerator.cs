/*
 * Places one randomly chosen ground prefab at grid cell (x, 0, z) under a given parent;
 * TerrainManager calls it once per cell.
 */
using UnityEngine;

public class GroundGenerator : MonoBehaviour
{
    public GameObject[] groundTypes;

    public void GenerateGround(int x, int z, Transform parent)
    {
        GameObject ground = Instantiate(GetRandomGround(), new Vector3(x, 0f, z), Quaternion.identity);
        ground.transform.parent = parent;
    }

    private GameObject GetRandomGround()
    {
        // The integer overload's max is exclusive, so with 3 types the index is 0, 1 or 2.
        return groundTypes[Random.Range(0, groundTypes.Length)];
    }
}
