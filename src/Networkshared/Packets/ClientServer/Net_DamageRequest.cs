/*
 * Packet reporting damage: a target id, an amount, the damage type and entity type as enum names,
 * and a character id. All of these follow the type byte and are read back in the same order.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_DamageRequest : INetPacket {
        public PacketType Type => PacketType.DamageRequest;
        public string Id { get; set; }
        public int DamageAmount { get; set; }
        public DamageType DamageType { get; set; }
        public EntityType EntityType { get; set; }
        public string CharacterId { get; set; }

        public void Deserialize(NetDataReader reader) {
            Id = reader.GetString();
            DamageAmount = reader.GetInt();
            // Both enums are sent as names; Enum.Parse throws on a name the receiver does not
            // define, and the exception stops Deserialize before the remaining fields are set.
            DamageType = (DamageType)System.Enum.Parse(typeof(DamageType), reader.GetString());
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            CharacterId = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(DamageAmount);
            writer.Put(DamageType.ToString());
            writer.Put(EntityType.ToString());
            writer.Put(CharacterId);
        }
    }
}
