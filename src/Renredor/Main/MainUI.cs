/*
 * UI component for the main screen that wires two buttons in Start: one disconnects and returns to
 * the login scene, and the other sends an experience request to the server.
 */
using System.Collections.Generic;
using Renredor.Client.Data;
using Networkshared.Packets.ClientServer;
using Networkshared.Packets.ServerClient;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Renredor.Main
{
    public class MainUI : MonoBehaviour
    {
        Dictionary<string, PlayerRowUI> _playerInstances = new Dictionary<string, PlayerRowUI>();

        [SerializeField] private GameObject _topPlayersContainer;
        [SerializeField] private Button _logoutButton;
        [SerializeField] private Button _ExperienceButton;

        private void Start()
        {
            // Each button is optional; an unassigned reference is skipped, so the scene still
            // starts without it.
            if (_logoutButton != null)
            {
                _logoutButton.onClick.AddListener(OnLogoutButtonClick);
            }

            if (_ExperienceButton != null)
            {
                _ExperienceButton.onClick.AddListener(OnWalkButtonClick);
            }
        }

        private void OnLogoutButtonClick()
        {
            NetworkClient.Instance.Disconnect();
            SceneManager.LoadScene("00_Login");
        }

        private void OnWalkButtonClick()
        {
            Debug.Log("OnWalkButtonClick press");
            // Sends Amount 0 and an all-zero Experience; ReliableOrdered delivery has LiteNetLib
            // resend the packet until it is acknowledged and keep it in order.
            Net_ExperienceRequest characterStatusRequest = new Net_ExperienceRequest
            {
                Experience = new Experience(0, 0, 0, 0)
            };
            
            NetworkClient.Instance.SendServer(characterStatusRequest,LiteNetLib.DeliveryMethod.ReliableOrdered);
        }
    }
}
