using UnityEngine;

/// <summary>
/// Carries no behaviour; serves as a marker component for the name bar.
/// </summary>
public class NameBar : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
}
