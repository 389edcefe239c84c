using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// The server's answer to a character selection: whether that character may enter, and why
    /// not.
    /// </summary>
    public struct Net_OnCharacterSelection : INetPacket
    {
        public PacketType Type => PacketType.OnCharacterSelection;
        public string CharacterId { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            CharacterId = reader.GetString();
            Success = reader.GetBool();
            Message = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(CharacterId);
            writer.Put(Success);
            writer.Put(Message);
        }
    }
}
