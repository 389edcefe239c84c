/*
 * Reads and writes a rotation packet: the type byte, the player id, the entity type by name, and
 * three Euler angle floats. The angles go into a new Rotation each time the packet is read.
 */
using LiteNetLib.Utils;
using NetworkShared;
using Renredor.Client.Data;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// An entity's new rotation as Euler angles, passed on by the server to the other clients.
    /// </summary>
    public struct Net_OnRotation : INetPacket
    {
        public PacketType Type => PacketType.OnRotation;
        public string PlayerId { get; set; }
        public EntityType EntityType { get; set; }
        public Rotation Rotation { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            PlayerId = reader.GetString();
            EntityType = (EntityType)System.Enum.Parse(typeof(EntityType), reader.GetString());
            // Object initializers run in written order, so the three reads fill X, Y and Z in the
            // same order Serialize writes them.
            Rotation = new Rotation { X = reader.GetFloat(), Y = reader.GetFloat(), Z = reader.GetFloat() };
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
            writer.Put(EntityType.ToString());
            writer.Put(Rotation.X);
            writer.Put(Rotation.Y);
            writer.Put(Rotation.Z);
        }
    }
}
