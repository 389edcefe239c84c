using UnityEngine;

/// <summary>
/// Has no behaviour; server movement packets are applied by SceneNpcManager.
/// </summary>
public class NpcMovement : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
