using UnityEngine;

/// <summary>
/// Has no behaviour yet; creature movement is not driven from here.
/// </summary>
public class CreatureMovement : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

}
