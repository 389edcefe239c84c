/*
 * Packet with an integer amount and a Mana value. After the type byte it writes the amount, then
 * current mana and max mana, and Deserialize reads all three integers in that order.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;
using System;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CharacterManaRequest : INetPacket {
        public PacketType Type => PacketType.ManaRequest;
        public int Amount { get; set; }
        public Mana Mana { get; set; }

        public void Deserialize(NetDataReader reader) {
            Amount = reader.GetInt();
            Mana = new Mana(reader.GetInt(), reader.GetInt());
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Amount);
            writer.Put(Mana.CurrentMana);
            writer.Put(Mana.MaxMana); 
        }
    }
}
