/*
 * Routes PacketType.OnDamage packets to the static OnDamage event as Net_OnDamage objects.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnDamage)]
    public class OnDamageHandler : IPacketHandler
    {
        public static event Action<Net_OnDamage> OnDamage;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            // Throws InvalidCastException if a packet of another type is passed in.
            var packet = (Net_OnDamage)iNetPacket;

            OnDamage?.Invoke(packet);
        }
    }
}
