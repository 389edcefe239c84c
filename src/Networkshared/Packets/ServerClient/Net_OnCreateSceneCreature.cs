/*
 * Announces one creature in the scene by wrapping a SceneCreatureNetDto. The DTO's own Serialize
 * and Deserialize lay out its fields after this packet's type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCreateSceneCreature : INetPacket
    {
        public PacketType Type => PacketType.OnCreateSceneCreature;

        public SceneCreatureNetDto SceneCreature { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            SceneCreature = new SceneCreatureNetDto();
            // Get<T> creates the value and runs its Deserialize on this reader.
            SceneCreature = reader.Get<SceneCreatureNetDto>();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(SceneCreature);
        }
    }
}
