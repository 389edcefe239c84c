/*
 * Tells the client which scene to switch to by sending the scene name string after the
 * OnSceneChange type byte. Deserialize reads only the name.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnSceneChange : INetPacket
    {
        public PacketType Type => PacketType.OnSceneChange;

        public string SceneName { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            SceneName = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(SceneName);
        }
    }
}
