/*
 * Packet naming an entity and an animation. Serialize writes a type byte, then three strings, and
 * Deserialize reads the strings back in the same order, starting after that byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_AnimationRequest : INetPacket {
        public PacketType Type => PacketType.AnimationRequest;
        public string Id;
        public EntityType EntityType;
        public string AnimationType { get; set; }


        public void Deserialize(NetDataReader reader) {
            Id = reader.GetString();
            // The entity type travels as its name, so Enum.Parse throws on any name the receiver
            // does not define.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            AnimationType = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(EntityType.ToString());
            writer.Put(AnimationType);
        }
    }
}
