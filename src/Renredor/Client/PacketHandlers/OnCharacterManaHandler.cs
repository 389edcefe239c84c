/*
 * Forwards each OnMana packet to the static OnCharacterMana event. A new handler is made for each
 * packet, so the subscribers are what persists between packets.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnMana)]
    public class OnCharacterManaHandler : IPacketHandler
    {
        public static event Action<Net_OnCharacterMana> OnCharacterMana;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCharacterMana)iNetPacket;

            OnCharacterMana?.Invoke(packet);
        }
    }
}
