/*
 * Handles PacketType.OnSceneCreatureStatus: the packet is cast to Net_OnSceneCreatureStatus and
 * given to every subscriber of the static OnSceneCreatureStatus event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnSceneCreatureStatus)]
    public class OnSceneCreatureStatusHandler : IPacketHandler
    {
        public static event Action<Net_OnSceneCreatureStatus> OnSceneCreatureStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            // Throws InvalidCastException when handed a packet of another type.
            var packet = (Net_OnSceneCreatureStatus)iNetPacket;

            OnSceneCreatureStatus?.Invoke(packet);
        }
    }
}
