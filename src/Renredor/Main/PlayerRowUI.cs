/*
 * Unity component holding only a player id string set in the Inspector.
 */
using Networkshared.Packets.ServerClient;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

namespace Renredor.Main
{
    public class PlayerRowUI : MonoBehaviour
    {
        [SerializeField] private string _playerId;
    }
}
