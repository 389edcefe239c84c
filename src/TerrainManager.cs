/*
 * Drives terrain building at startup by visiting each grid cell and asking the assigned
 * GroundGenerator and MountainGenerator to fill it under this transform.
 */
using UnityEngine;

public class TerrainManager : MonoBehaviour
{
    public int terrainWidth = 30;
    public int terrainLength = 30;

    public GroundGenerator groundGenerator;
    public MountainGenerator mountainGenerator;

    private void Start()
    {
        GenerateTerrain();
    }

    private void GenerateTerrain()
    {
        // x runs across terrainWidth and z across terrainLength, with one call pair per cell.
        for (int x = 0; x < terrainWidth; x++)
        {
            for (int z = 0; z < terrainLength; z++)
            {
                // Ground is placed before a possible mountain in each cell, and both are parented
                // to this object.
                groundGenerator.GenerateGround(x, z, transform);
                mountainGenerator.GenerateMountain(x, z, transform);
            }
        }
    }
}
