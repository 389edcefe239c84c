/*
 * Casts PacketType.OnServerStatus packets to Net_OnServerStatus and raises the static
 * OnServerStatus event with them; when nothing has subscribed, the packet is discarded.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using NetworkShared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnServerStatus)]
    public class OnServerStatusRequestHandler : IPacketHandler
    {
        public static event Action<Net_OnServerStatus> OnServerStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnServerStatus)iNetPacket;

            OnServerStatus?.Invoke(packet);
        }
    }
}
