/*
 * Login packet holding a username and a password as two strings written after the packet type
 * byte; Deserialize expects the reader to be past that byte and reads them in the same order.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_AuthRequest : INetPacket {
        public PacketType Type => PacketType.AuthRequest;
        public string Username { get; set; }
        public string Password { get; set; }

        public void Deserialize(NetDataReader reader) {
            Username = reader.GetString();
            Password = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Username);
            writer.Put(Password);
        }
    }
}
