/*
 * Packet moving an entity: an id, the entity type name and a Position sent as three floats X, Y, Z
 * after the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_MovementRequest : INetPacket {
        public PacketType Type => PacketType.MovementRequest;
        public string Id;
        public EntityType EntityType;
        public NetworkShared.Packets.ServerClient.Position Position { get; set; }


        public void Deserialize(NetDataReader reader) {
            Id = reader.GetString();
            // Enum.Parse throws on an entity type name the receiver does not define.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            // Arguments evaluate left to right, so the three reads fill x, y and z in the order
            // Serialize wrote them.
            Position = new NetworkShared.Packets.ServerClient.Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(EntityType.ToString());
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
        }
    }
}
