/*
 * Packet asking to create a character from a username and a gender string. Both follow the type
 * byte and are read back in the written order.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CreateCharacterRequest : INetPacket {
        public PacketType Type => PacketType.CreateCharacterRequest;
        public string Username { get; set; }
        public string Gender { get; set; }

        public void Deserialize(NetDataReader reader) {
            Username = reader.GetString();
            Gender = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Username);
            writer.Put(Gender);
        }
    }
}
