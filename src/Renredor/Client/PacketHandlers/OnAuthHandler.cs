/*
 * On successful authentication, stores the player id on the client singleton, loads the character
 * scene and raises the static OnAuth event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnAuth)]
    public class OnAuthHandler : IPacketHandler
    {
        public static event Action<Net_OnAuth> OnAuth;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var OnAuthPacket = (Net_OnAuth)iNetPacket;
            // The id is stored before the event fires, so subscribers can already read it.
            NetworkClient.Instance.LocalPlayerId = OnAuthPacket.PlayerId;
            SceneManager.LoadScene("01_Characters");
            OnAuth?.Invoke(OnAuthPacket);
        }
    }
}
