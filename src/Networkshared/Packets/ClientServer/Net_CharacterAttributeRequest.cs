/*
 * Packet asking to change a named character attribute by an integer amount. The type byte comes
 * first, then the name and the 32-bit amount, which Deserialize reads back in that order.
 */
using LiteNetLib.Utils;
using NetworkShared;
using System;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CharacterAttributeRequest : INetPacket {
        public PacketType Type => PacketType.CharacterAttributeRequest;
        public string Attribute { get; set; }
        public int Amount { get; set; }

        public void Deserialize(NetDataReader reader) {
            Attribute = reader.GetString();
            Amount = reader.GetInt();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Attribute);
            writer.Put(Amount);
        }
    }
}
