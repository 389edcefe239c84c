/*
 * Turns each PacketType.OnEquipmentStatus packet into a Net_OnEquipmentStatus and raises the
 * static OnEquipmentStatus event with it.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnEquipmentStatus)]
    public class OnEquipmentStatusHandler : IPacketHandler
    {
        public static event Action<Net_OnEquipmentStatus> OnEquipmentStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnEquipmentStatus)iNetPacket;

            // With no subscribers the event is null and nothing is called.
            OnEquipmentStatus?.Invoke(packet);
        }
    }
}
