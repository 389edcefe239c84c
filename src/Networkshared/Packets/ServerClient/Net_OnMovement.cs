/*
 * Reads and writes a movement packet: the type byte, the player id, the entity type as its enum
 * name, and the position as three floats. Deserialize begins after the type byte and reads the
 * rest in the order Serialize writes it.
 */
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Packets.ServerClient;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// Where an entity moved, passed on by the server to the other clients.
    /// </summary>
    public struct Net_OnMovement : INetPacket
    {
        public PacketType Type => PacketType.OnMovement;
        public string PlayerId { get; set; }
        public EntityType EntityType { get; set; }
        public Position Position { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            PlayerId = reader.GetString();
            // Enum.Parse throws if the name is not a member of the local EntityType, so both ends
            // need the same member names.
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
            writer.Put(EntityType.ToString());
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
        }
    }
}
