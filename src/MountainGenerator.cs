/*
 * Adds, with a set chance per cell, one mountain column stretched to a random whole height under a
 * parent transform.
 */
using UnityEngine;

public class MountainGenerator : MonoBehaviour
{
    public GameObject mountainType;
    public int minMountainHeight = 1;
    public int maxMountainHeight = 3;
    public float mountainDensity = 0.1f;

    public void GenerateMountain(int x, int z, Transform parent)
    {
        // The density is a chance per cell: 0.1 gives roughly one mountain in ten cells.
        if (Random.value < mountainDensity)
        {
            // Adding 1 makes maxMountainHeight reachable: the defaults give 1, 2 or 3.
            int mountainHeight = Random.Range(minMountainHeight, maxMountainHeight + 1);
            // This is integer division: height 3 centres the column at y 1, and height 1 at y 0.
            GameObject mountain = Instantiate(mountainType, new Vector3(x, mountainHeight / 2, z), Quaternion.identity);
            mountain.transform.localScale = new Vector3(1f, mountainHeight, 1f);
            mountain.transform.position = new Vector3(x, mountainHeight / 2, z);
            mountain.transform.parent = parent;
        }
    }
}
