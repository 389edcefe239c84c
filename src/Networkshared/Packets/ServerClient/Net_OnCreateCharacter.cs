/*
 * Reports the outcome of character creation with the same layout as the account packet: player id,
 * success flag, then message, after the OnCreateCharacter type byte.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCreateCharacter : INetPacket
    {
        public PacketType Type => PacketType.OnCreateCharacter;

        public string PlayerId { get; set; }

        public bool Success { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Reads the fields in the order Serialize writes them, and expects the type byte to be
        /// consumed already.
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
