/*
 * Packet without fields that asks for the status of scene items; Serialize writes the type byte
 * alone.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_SceneItemStatusRequest : INetPacket {
        public PacketType Type => PacketType.SceneItemStatusRequest;

        public void Deserialize(NetDataReader reader) { }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
        }
    }
}
