/*
 * Builds a terrainWidth by terrainLength grid at startup. Each integer cell gets a random ground
 * tile plus independent random rolls for a mountain, grass and an obstacle, all parented to this
 * object. A random walk then drops path blocks. Shared density fields set each roll's chance. The
 * mountain rule repeats MountainGenerator's, but here the height is halved as a float.
 */
using UnityEngine;

public class ProceduralTerrainGenerator : MonoBehaviour
{
    public GameObject[] groundTypes;
    public GameObject mountainType;
    public GameObject grassType;
    public GameObject[] obstacleTypes;
    public GameObject pathBlock;
    public int terrainWidth = 30;
    public int terrainLength = 30;
    public int minMountainHeight = 1;
    public int maxMountainHeight = 3;
    public float mountainDensity = 0.1f;
    public float grassDensity = 0.2f;
    public float obstacleDensity = 0.05f;
    public int pathLength = 10;
    public float pathDensity = 0.2f;

    private void Start()
    {
        // The terrain is built before the path. Path blocks use the same y of 1 as grass and
        // obstacles, so all three can overlap.
        GenerateTerrain();
        GeneratePath();
    }

    private void GenerateTerrain()
    {
        // The defaults create 30 × 30 = 900 ground tiles at integer x and z.
        for (int x = 0; x < terrainWidth; x++)
        {
            for (int z = 0; z < terrainLength; z++)
            {
                // Generate ground
                GameObject ground = Instantiate(GetRandomGround(), new Vector3(x, 0f, z), Quaternion.identity);
                ground.transform.parent = transform;

                // Generate mountains
                if (Random.value < mountainDensity)
                {
                    // The integer max is exclusive, so +1 makes maxMountainHeight reachable;
                    // the centre sits at half the height, so 3 gives y 1.5.
                    int height = Random.Range(minMountainHeight, maxMountainHeight + 1);
                    GameObject mountain = Instantiate(mountainType, new Vector3(x, height / 2f, z), Quaternion.identity);
                    mountain.transform.localScale = new Vector3(1f, height, 1f);
                    // Repeats the position passed to Instantiate. It sits after the scaling, so
                    // the centre stays at half the height.
                    mountain.transform.position = new Vector3(x, height / 2f, z);
                    mountain.transform.parent = transform;
                }

                // Generate grass
                if (Random.value < grassDensity)
                {
                    GameObject grass = Instantiate(grassType, new Vector3(x, 1f, z), Quaternion.identity);
                    grass.transform.parent = transform;
                }

                // Generate obstacles
                if (Random.value < obstacleDensity)
                {
                    // This prefab comes from GetRandomObstacle, which may have changed its
                    // transform first.
                    GameObject obstacle = Instantiate(GetRandomObstacle(), new Vector3(x, 1f, z), Quaternion.identity);
                    obstacle.transform.parent = transform;
                }
            }
        }
    }

    private void GeneratePath()
    {
        // The walk can start at any cell, edges included.
        int startX = Random.Range(0, terrainWidth);
        int startZ = Random.Range(0, terrainLength);
        int pathX = startX;
        int pathZ = startZ;

        for (int i = 0; i < pathLength; i++)
        {
            // Each step places a block only with chance pathDensity. The defaults of 10 steps at
            // 0.2 give about two blocks. Blocks are not parented to this transform.
            if (Random.value < pathDensity)
            {
                // Generate path block
                GameObject block = Instantiate(pathBlock, new Vector3(pathX, 1f, pathZ), Quaternion.identity);
            }

            // The integer max of 2 is exclusive, so each direction is -1, 0 or 1, and diagonal
            // steps are possible.
            int xDir = Random.Range(-1, 2);
            int zDir = Random.Range(-1, 2);

            // Only the (0, 0) case is replaced, always with a step toward +x.
            if (xDir == 0 && zDir == 0)
            {
                xDir = 1; // Move at least one block in a direction
            }

            pathX += xDir;
            pathZ += zDir;

            // Clamp the path within the terrain boundaries
            pathX = Mathf.Clamp(pathX, 0, terrainWidth - 1);
            // At an edge the clamp can undo the step: pathX 29 plus 1 stays at 29 on a 30-wide
            // grid, so the walk can stay on one cell.
            pathZ = Mathf.Clamp(pathZ, 0, terrainLength - 1);
        }
    }

    private GameObject GetRandomGround()
    {
        // The index is 0 to Length - 1, because the integer max is exclusive.
        return groundTypes[Random.Range(0, groundTypes.Length)];
    }

    private GameObject GetRandomObstacle()
    {
        GameObject obstacle = obstacleTypes[Random.Range(0, obstacleTypes.Length)];
        // This edits the array's own object, not a new instance. Any copy made from it afterwards
        // has a y scale of 2. Instantiate's position argument still decides where the copy
        // appears.
        if (obstacleTypes.Length > 1 && obstacle == obstacleTypes[1])
        {
            // Adjust the position of the second obstacle
            obstacle.transform.localScale = new Vector3(1f, 2f, 1f);
            obstacle.transform.position = new Vector3(obstacle.transform.position.x, 1f, obstacle.transform.position.z);
        }
        return obstacle;
    }

}
