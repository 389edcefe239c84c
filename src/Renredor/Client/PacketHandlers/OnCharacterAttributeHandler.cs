/*
 * Handles OnCharacterAttribute packets: it logs a line, casts to Net_OnCharacterAttribute and
 * forwards the packet to the static OnCharacterAttribute event, so every subscriber hears every
 * packet whatever the connection id.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;
using UnityEngine;


namespace Renredor.Client.PacketHandlers
{

    [HandlerRegister(NetworkShared.PacketType.OnCharacterAttribute)]
    public class OnCharacterAttributeHandler : IPacketHandler
    {
        public static event Action<Net_OnCharacterAttribute> OnCharacterAttribute;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            Debug.Log("OnCharacterAttributeHandler triggered!");

            var characterAttributePacket = (Net_OnCharacterAttribute)iNetPacket;

            OnCharacterAttribute?.Invoke(characterAttributePacket);
        }
    }
}
