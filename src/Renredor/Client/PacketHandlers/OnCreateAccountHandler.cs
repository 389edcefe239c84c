using System;
using NetworkShared;
using NetworkShared.Attributes;
using Networkshared.Packets.ServerClient;

namespace Renredor.Client.PacketHandlers
{
    /// <summary>
    /// A new account is signed in at once: its id is kept as the local player until a character
    /// is chosen.
    /// </summary>
    [HandlerRegister(NetworkShared.PacketType.OnCreateAccount)]
    public class OnCreateAccountHandler : IPacketHandler
    {
        public static event Action<Net_OnCreateAccount> OnCreateAccount;

        public void Handle(INetPacket iNetPacket, int connectionId)
        {
            var packet = (Net_OnCreateAccount)iNetPacket;
            if (packet.Success)
            {
                NetworkClient.Instance.LocalPlayerId = packet.PlayerId;
            }

            OnCreateAccount?.Invoke(packet);
        }
    }
}
