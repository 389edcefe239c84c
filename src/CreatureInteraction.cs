/*
 * Controls a creature's targeting effect object and exposes a box collider found on it or its
 * children. The effect can be shown, hidden, or moved onto the creature with a fixed 90-degree
 * tilt on X. The size getters return fixed values that depend only on whether Awake found a
 * collider.
 */
using UnityEngine;

public class CreatureInteraction : MonoBehaviour
{
    [SerializeField]
    private GameObject targetFX;
    private BoxCollider boxCollider;

    private void Awake()
    {
        // The search includes child objects, so the collider may sit on a child. The result is
        // null if there is none, and the getters below test for that.
        boxCollider = GetComponentInChildren<BoxCollider>();
    }

    public void ShowTargetedCreature(bool state)
    {
        targetFX.SetActive(state);
    }

    public void DisableSelectedCreatureSprite()
    {
        targetFX.SetActive(false);
    }

    public void MoveTargetToLootPosition()
    {
        // Verificar si targetFX es nulo y mostrar un mensaje de advertencia en la consola
        if (targetFX == null)
        {
            Debug.LogWarning("TargetFX is not assigned.");
            return;
        }

        // Posición que deseas asignar
        Vector3 newPosition = new Vector3(0f, 0f, -0.75f);

        // Asignar la posición directamente
        targetFX.transform.position = newPosition;
        // Overwrites the fixed position assigned just above, so the effect ends up at this
        // creature's world position.
        targetFX.transform.position = transform.position;

        // Rotación en X de 90 grados
        Quaternion newRotation = Quaternion.Euler(90f, 0f, 0f);

        // Asignar la rotación directamente
        targetFX.transform.rotation = newRotation;
    }

    public BoxCollider GetCollider()
    {
        return boxCollider;
    }

    /// <summary>
    /// Returns 1 whenever a collider exists, without reading its size. 0 means Awake found no
    /// collider.
    /// </summary>
    public float GetCapsuleHeight()
    {
        if (boxCollider != null)
        {
            return 1f;
        }
        else
        {
            Debug.LogWarning("boxCollider is not found.");
            return 0f;
        }
    }

    public float GetCapsuleRadius()
    {
        if (boxCollider != null)
        {
            return 1f;
        }
        else
        {
            Debug.LogWarning("boxCollider is not found.");
            return 0f;
        }
    }
}
