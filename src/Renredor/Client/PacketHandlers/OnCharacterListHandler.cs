/*
 * Forwards each CharacterListResponse packet to the static OnCharacterList event. A new handler is
 * made for each packet, so the subscribers are what persists between packets.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.CharacterListResponse)]
    public class OnCharacterListHandler : IPacketHandler
    {
        public static event Action<Net_OnCharacterList> OnCharacterList;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCharacterList)iNetPacket;

            OnCharacterList?.Invoke(packet);
        }
    }
}
