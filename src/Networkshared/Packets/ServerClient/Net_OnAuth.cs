/*
 * Carries a player id in an OnAuth packet: Serialize writes the packet type byte and then the id
 * string, and Deserialize reads back only the id.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnAuth : INetPacket
    {
        public PacketType Type => PacketType.OnAuth;

        public string PlayerId { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
        }
    }
}
