/*
 * Forwards each OnHealth packet to the static OnHealth event. A new handler is made for each
 * packet, so the event's subscribers are what persists between packets.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnHealth)]
    public class OnCharacterHealthHandler : IPacketHandler
    {
        public static event Action<Net_OnCharacterHealth> OnHealth;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCharacterHealth)iNetPacket;

            OnHealth?.Invoke(packet);
        }
    }
}
