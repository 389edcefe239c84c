/*
 * Reports the outcome of account creation. A player id, a success flag and a message string follow
 * the type byte, and Deserialize reads the three back in that order without the type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCreateAccount : INetPacket
    {
        public PacketType Type => PacketType.OnCreateAccount;

        public string PlayerId { get; set; }

        public bool Success { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Field order here must stay the same as in Serialize.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
            Success = reader.GetBool();
            Message = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
            writer.Put((bool)Success);
            writer.Put(Message);
        }
    }
}
