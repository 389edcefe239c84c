/*
 * Forwards PacketType.OnRotation packets, cast to Net_OnRotation, to the OnRotation event's
 * subscribers.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnRotation)]
    public class OnRotationHandler : IPacketHandler
    {
        public static event Action<Net_OnRotation> OnRotation;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnRotation)iNetPacket;

            // No subscribers: the event is null and the packet is dropped.
            OnRotation?.Invoke(packet);
        }
    }
}
