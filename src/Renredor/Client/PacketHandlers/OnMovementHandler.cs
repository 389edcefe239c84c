/*
 * Passes PacketType.OnMovement packets on, as Net_OnMovement, to the static OnMovement event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnMovement)]
    public class OnMovementHandler : IPacketHandler
    {
        /// <summary>
        /// Static: subscribers receive movement packets from every handler instance until they
        /// unsubscribe.
        /// </summary>
        public static event Action<Net_OnMovement> OnMovement;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnMovement)iNetPacket;

            OnMovement?.Invoke(packet);
        }
    }
}
