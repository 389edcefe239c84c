/*
 * Receives PacketType.OnSceneChange packets, casts each to Net_OnSceneChange and raises the static
 * OnSceneChange event, so any code subscribed to it gets them.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnSceneChange)]
    public class OnSceneChangeHandler : IPacketHandler
    {
        public static event Action<Net_OnSceneChange> OnSceneChange;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnSceneChange)iNetPacket;

            OnSceneChange?.Invoke(packet);
        }
    }
}
