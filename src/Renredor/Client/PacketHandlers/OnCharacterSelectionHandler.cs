using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;
using UnityEngine.SceneManagement;

namespace Renredor.Client.PacketHandlers
{
    /// <summary>
    /// An accepted character becomes the local player and the map is loaded, as OnAuthHandler
    /// loads its scene; a refusal only tells the subscribers.
    /// </summary>
    [HandlerRegister(NetworkShared.PacketType.OnCharacterSelection)]
    public class OnCharacterSelectionHandler : IPacketHandler
    {
        public static event Action<Net_OnCharacterSelection> OnCharacterSelection;
        public static event Action<Net_OnCharacterSelection> OnCharacterSelectionRejected;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCharacterSelection)iNetPacket;
            if (!packet.Success)
            {
                OnCharacterSelectionRejected?.Invoke(packet);
                return;
            }

            NetworkClient.Instance.LocalPlayerId = packet.CharacterId;
            SceneManager.LoadScene("01_Main");
            OnCharacterSelection?.Invoke(packet);
        }
    }
}
