/*
 * Handles PacketType.OnSceneNpcStatus packets: each is cast to Net_OnSceneNpcStatus and passed to
 * the static OnSceneNpcStatus event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnSceneNpcStatus)]
    public class OnSceneNpcStatusRequestHandler : IPacketHandler
    {
        /// <summary>
        /// Static, so one subscriber list serves every instance.
        /// </summary>
        public static event Action<Net_OnSceneNpcStatus> OnSceneNpcStatus;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnSceneNpcStatus)iNetPacket;

            OnSceneNpcStatus?.Invoke(packet);
        }
    }
}
