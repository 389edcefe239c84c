/*
 * Handles PacketType.OnCreateSceneCreature packets by casting them to Net_OnCreateSceneCreature
 * and forwarding them to the OnCreateSceneCreature event.
 */
using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    [HandlerRegister(NetworkShared.PacketType.OnCreateSceneCreature)]
    public class OnCreateSceneCreatureHandler : IPacketHandler
    {
        /// <summary>
        /// Static: one subscriber list shared by every handler instance.
        /// </summary>
        public static event Action<Net_OnCreateSceneCreature> OnCreateSceneCreature;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCreateSceneCreature)iNetPacket;

            OnCreateSceneCreature?.Invoke(packet);
        }
    }
}
