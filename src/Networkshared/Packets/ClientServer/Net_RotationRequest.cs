/*
 * Packet rotating an entity: an id, the entity type name, then rotation X, Y and Z floats after
 * the type byte, read back in that order.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_RotationRequest : INetPacket {
        public PacketType Type => PacketType.RotationRequest;
        public string Id;
        public EntityType EntityType;
        public Renredor.Client.Data.Rotation Rotation { get; set; }

        public void Deserialize(NetDataReader reader) {
            Id = reader.GetString();
            // An unknown entity type name makes Enum.Parse throw before the rotation is read.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            // Object initializer members are assigned in source order, so X, Y and Z take the
            // three floats as written.
            Rotation = new Renredor.Client.Data.Rotation() {
                X = reader.GetFloat(),
                Y = reader.GetFloat(),
                Z = reader.GetFloat()
            };
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(EntityType.ToString());
            writer.Put(Rotation.X);
            writer.Put(Rotation.Y);
            writer.Put(Rotation.Z);
        }
    }
}
