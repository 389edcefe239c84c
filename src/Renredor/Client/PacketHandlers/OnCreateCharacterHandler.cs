/*
 * Marked for PacketType.OnCreateCharacter, Handle casts the packet to Net_OnCreateCharacter and
 * raises the static OnCreateCharacter event with it; with no subscribers the packet is simply
 * dropped.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnCreateCharacter)]
    public class OnCreateCharacterHandler : IPacketHandler
    {
        public static event Action<Net_OnCreateCharacter> OnCreateCharacter;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCreateCharacter)iNetPacket;

            OnCreateCharacter?.Invoke(packet);
        }
    }
}
