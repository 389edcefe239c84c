/*
 * Casts PacketType.OnPositionCorrection packets to Net_OnPositionCorrection and raises the static
 * OnPositionCorrection event with each one; when no one has subscribed, the ?. call does nothing.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnPositionCorrection)]
    public class OnPositionCorrectionHandler : IPacketHandler
    {
        public static event Action<Net_OnPositionCorrection> OnPositionCorrection;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnPositionCorrection)iNetPacket;

            OnPositionCorrection?.Invoke(packet);
        }
    }
}
