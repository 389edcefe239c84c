/*
 * Sends the full list of scene NPCs: a ushort count, then each SceneNpcNetDto's own serialized
 * fields, after the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnSceneNpcStatus : INetPacket
    {
        public PacketType Type => PacketType.OnSceneNpcStatus;
        public SceneNpcNetDto[] SceneNpcList { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            // The ushort count caps the list at 65535 entries, and a count of zero yields an empty
            // array.
            var dataLength = reader.GetUShort();

            SceneNpcList = new SceneNpcNetDto[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                SceneNpcList[i] = reader.Get<SceneNpcNetDto>();
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            // SceneNpcList must be set before Serialize runs, since its Length is read.
            writer.Put((ushort)SceneNpcList.Length);

            for (int i = 0; i < SceneNpcList.Length; i++)
            {
                writer.Put(SceneNpcList[i]);
            }
        }
    }

}
