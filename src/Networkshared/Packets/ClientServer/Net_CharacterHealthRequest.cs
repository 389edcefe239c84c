/*
 * Packet carrying a Health value as two integers, current then max, after the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;
using Renredor.Client.Data;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CharacterHealthRequest : INetPacket {
        public PacketType Type => PacketType.HealthRequest;
        public Health Health { get; set; }

        public void Deserialize(NetDataReader reader) {
            // Arguments evaluate left to right, so the first int read, the written CurrentHealth,
            // goes to the constructor's first parameter.
            Health = new Health(reader.GetInt(), reader.GetInt());
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Health.CurrentHealth);
            writer.Put(Health.MaxHealth); 
        }
    }
}
