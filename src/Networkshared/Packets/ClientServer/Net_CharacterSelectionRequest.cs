/*
 * Packet choosing a character by id. The type byte is followed by the single id string, and
 * Deserialize starts reading after that byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CharacterSelectionRequest : INetPacket {
        public PacketType Type => PacketType.CharacterSelectionRequest;
        public string CharacterId { get; set; }

        public void Deserialize(NetDataReader reader) {
            CharacterId = reader.GetString();
        }

        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(CharacterId);
        }
    }
}
