/*
 * Turns this object each frame to face the same way as the scene camera, so it reads flat on
 * screen.
 */
using UnityEngine;

public class LookAtPlayerCamera : MonoBehaviour
{
    [SerializeField] private Camera playerCamera;

    /// <summary>
    /// Replaces any camera set in the Inspector with the first camera found.
    /// </summary>
    void Start()
    {
        playerCamera = FindObjectOfType<Camera>();
        if (playerCamera == null)
        {
            Debug.LogError("No se pudo encontrar la cámara del jugador.");
        }
    }

    void LateUpdate()
    {
        if (playerCamera != null)
        {
            transform.LookAt(transform.position + playerCamera.transform.forward);
        }
    }
}
