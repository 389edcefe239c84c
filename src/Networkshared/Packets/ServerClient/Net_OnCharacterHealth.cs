/*
 * Sends a player's health as an OnHealth packet: the id, then current and max health as two
 * integers, after the type byte.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCharacterHealth : INetPacket
    {
        public PacketType Type => PacketType.OnHealth;

        public string PlayerId { get; set; }
        public Health Health { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
            // Arguments evaluate left to right, so the first integer becomes current health and
            // the second max, matching Serialize.
            Health = new Health(reader.GetInt(), reader.GetInt());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
            writer.Put(Health.CurrentHealth);
            writer.Put(Health.MaxHealth);
        }
    }
}
