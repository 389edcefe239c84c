/*
 * Keeps a creature's string identifier on its GameObject, editable in the Inspector or set at
 * runtime.
 */
using UnityEngine;

public class CreatureId : MonoBehaviour
{
    [SerializeField]
    private string creatureId;

    public void SetCreatureId(string creatureId)
    {
        this.creatureId = creatureId;
    }

    public string GetCreatureId()
    {
        return creatureId;
    }
}
