/*
 * Server reply to a failed login. A bool flag and a message string follow the type byte and are
 * read back in that order, the flag first.
 */
using LiteNetLib.Utils;

namespace NetworkShared.Packets.ServerClient
{
    public struct Net_OnAuthFail: INetPacket
    {
        public PacketType Type => PacketType.OnAuthFail;
        public bool Success { get; set; }
        public string Message { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            Success = reader.GetBool();
            Message = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(Success);
            writer.Put(Message);
        }
    }
}
