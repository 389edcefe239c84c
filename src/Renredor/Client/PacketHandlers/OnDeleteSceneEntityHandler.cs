/*
 * For PacketType.OnDeleteSceneEntity packets, Handle casts to Net_OnDeleteSceneEntity and hands
 * the result to every subscriber of the static OnDeleteSceneEntity event, or to none if the event
 * is empty.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnDeleteSceneEntity)]
    public class OnDeleteSceneEntityHandler : IPacketHandler
    {
        public static event Action<Net_OnDeleteSceneEntity> OnDeleteSceneEntity;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnDeleteSceneEntity)iNetPacket;

            OnDeleteSceneEntity?.Invoke(packet);
        }
    }
}
