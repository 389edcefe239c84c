/*
 * Handle takes PacketType.OnItemStatus packets, casts them to Net_OnItemStatus and raises
 * OnItemStatus for whoever subscribed; with no subscribers, the packet goes nowhere.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnItemStatus)]
    public class OnItemStatusHandler : IPacketHandler
    {
        public static event Action<Net_OnItemStatus> OnItemStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnItemStatus)iNetPacket;

            OnItemStatus?.Invoke(packet);
        }
    }
}
