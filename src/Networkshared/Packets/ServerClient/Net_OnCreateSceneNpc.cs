/*
 * Announces one NPC in the scene by wrapping a SceneNpcNetDto. The DTO writes and reads its own
 * fields, so this packet adds only the type byte in front.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCreateSceneNpc : INetPacket
    {
        public PacketType Type => PacketType.OnCreateSceneNpc;

        public SceneNpcNetDto SceneNpc { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            SceneNpc = new SceneNpcNetDto();
            // The reader must be past the type byte when this runs.
            SceneNpc = reader.Get<SceneNpcNetDto>();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(SceneNpc);
        }

    }
}
