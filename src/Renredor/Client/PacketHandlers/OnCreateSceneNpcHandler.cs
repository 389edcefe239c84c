/*
 * Receives PacketType.OnCreateSceneNpc packets, casts each to Net_OnCreateSceneNpc and raises the
 * static OnCreateSceneNpc event; the null-conditional call skips the raise when nobody subscribed.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnCreateSceneNpc)]
    public class OnCreateSceneNpcHandler : IPacketHandler
    {
        public static event Action<Net_OnCreateSceneNpc> OnCreateSceneNpc;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCreateSceneNpc)iNetPacket;

            OnCreateSceneNpc?.Invoke(packet);
        }
    }
}
