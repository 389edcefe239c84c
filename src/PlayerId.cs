/*
 * Stores the id string that other components compare with NetworkClient.Instance.LocalPlayerId to
 * tell whether this object is the local player.
 */
using UnityEngine;

public class PlayerId : MonoBehaviour
{
    [SerializeField] private string playerId;

    public void SetPlayerId(string playerId)
    {
        this.playerId = playerId;
    }

    public string GetPlayerId()
    {
        return playerId;
    }
}
