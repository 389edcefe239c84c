/*
 * Reports damage to an entity: its id, the damage amount, the entity type and the resulting health
 * follow the OnDamage type byte.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnDamage : INetPacket
    {
        public PacketType Type => PacketType.OnDamage;
        public string PlayerId { get; set; }
        public int DamageAmount { get; set; }
        public EntityType EntityType { get; set; }
        public Health Health { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
            DamageAmount = reader.GetInt();
            // The entity type travels as its enum name, so both sides must share the same
            // EntityType names. Enum.Parse throws ArgumentException on a name it does not know.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            // Current health is read before max health, in the order Serialize writes them.
            Health = new Health(reader.GetInt(), reader.GetInt());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(this.PlayerId);
            writer.Put(DamageAmount);
            writer.Put(EntityType.ToString());
            writer.Put(Health.CurrentHealth);
            writer.Put(Health.MaxHealth);
        }
    }
}
