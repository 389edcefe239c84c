/*
 * Registered for OnAnimation packets; it casts the packet to Net_OnAnimation and forwards it to
 * the static OnCharacterAnimation event, which does nothing when no one has subscribed.
 */
using System;
using LiteNetLib;
using NetworkShared;
using UnityEngine;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnAnimation)]
    public class OnAnimationHandler : IPacketHandler
    {
        public static event Action<Net_OnAnimation> OnCharacterAnimation;
        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var onAnimationPacket = (Net_OnAnimation)iNetPacket;

            OnCharacterAnimation?.Invoke(onAnimationPacket);
        }
    }
}
