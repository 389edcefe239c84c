/*
 * Dispatches PacketType.OnItemPickUp packets, cast to Net_OnItemPickUp, to subscribers of the
 * static OnItemPickUp event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnItemPickUp)]
    public class OnItemPickUpHandler : IPacketHandler
    {
        public static event Action<Net_OnItemPickUp> OnItemPickUp;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            // A packet of any other type makes this cast throw.
            var packet = (Net_OnItemPickUp)iNetPacket;

            OnItemPickUp?.Invoke(packet);
        }
    }
}
