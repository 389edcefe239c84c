/*
 * Account creation packet carrying name, email and password strings. Serialize writes the type
 * byte, then the three strings, and Deserialize reads them in the same order, so swapping any two
 * lines on one side mismatches the fields.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CreateAccountRequest : INetPacket {
        public PacketType Type => PacketType.CreateAccountRequest;
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }

        public void Deserialize(NetDataReader reader) {
            Name = reader.GetString();
            Email = reader.GetString();
            Password = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Name);
            writer.Put(Email);
            writer.Put(Password);
        }
    }
}
