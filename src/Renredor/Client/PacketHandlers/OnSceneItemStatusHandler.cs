/*
 * Takes PacketType.OnSceneItemStatus packets, casts them to Net_OnSceneItemStatus and raises the
 * static OnSceneItemStatus event, which all instances share and which is skipped when empty.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnSceneItemStatus)]
    public class OnSceneItemStatusHandler : IPacketHandler
    {
        public static event Action<Net_OnSceneItemStatus> OnSceneItemStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnSceneItemStatus)iNetPacket;

            OnSceneItemStatus?.Invoke(packet);
        }
    }
}
