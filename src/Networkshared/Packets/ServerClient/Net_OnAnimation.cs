/*
 * Reads and writes the animation packet: the type byte, the entity id, and the entity type and
 * animation as text names. The entity type is parsed back with Enum.Parse, which throws if the
 * name is not a member of the local enum. The animation stays a string for the receiver to
 * convert.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// The animation an entity now plays, by its AnimationType name.
    /// </summary>
    public struct Net_OnAnimation : INetPacket
    {
        public PacketType Type => PacketType.OnAnimation;
        public string Id { get; set; }
        public EntityType EntityType { get; set; }
        public string AnimationType { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            Id = reader.GetString();
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            AnimationType = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(Id);
            writer.Put(EntityType.ToString());
            writer.Put(AnimationType);
        }
    }
}
