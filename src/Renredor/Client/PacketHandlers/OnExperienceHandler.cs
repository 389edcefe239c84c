/*
 * Casts incoming PacketType.OnExperience packets to Net_OnExperience and publishes them through
 * the static OnExperience event, which every handler instance shares.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnExperience)]
    public class OnExperienceHandler : IPacketHandler
    {
        public static event Action<Net_OnExperience> OnExperience;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnExperience)iNetPacket;

            OnExperience?.Invoke(packet);
        }
    }
}
