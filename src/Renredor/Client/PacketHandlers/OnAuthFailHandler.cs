/*
 * Handles OnAuthFail packets by logging a line, casting to Net_OnAuthFail and raising the static
 * OnAuthFail event; a packet of another type makes the cast throw.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using NetworkShared.Packets.ServerClient;
using UnityEngine;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnAuthFail)]
    public class OnAuthFailHandler : IPacketHandler
    {
        public static event Action<Net_OnAuthFail> OnAuthFail;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {

            Debug.Log("FAIL!");
            var onAuthFailPacket = (Net_OnAuthFail)iNetPacket;

            OnAuthFail?.Invoke(onAuthFailPacket);
        }
    }
}
