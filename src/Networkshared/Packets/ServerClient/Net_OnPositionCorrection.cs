/*
 * Sends a corrected position to the client as three floats, X, Y and then Z, after the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;
using NetworkShared.Packets.ServerClient;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnPositionCorrection : INetPacket
    {
        public PacketType Type => PacketType.OnPositionCorrection;

        public Position Position { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            // Left-to-right argument evaluation maps the three floats to X, Y and Z in the order
            // Serialize wrote them.
            Position = new Position(reader.GetFloat(), reader.GetFloat(), reader.GetFloat());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(Position.X);
            writer.Put(Position.Y);
            writer.Put(Position.Z);
        }
    }
}
