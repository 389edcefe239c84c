/*
 * Packet requesting an account's character list. After the type byte it carries only the account
 * id string, which Deserialize reads assuming that byte is already consumed.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_CharacterListRequest : INetPacket {
        public PacketType Type => PacketType.CharacterListRequest;
        public string AccountId { get; set; }

        public void Deserialize(NetDataReader reader) {
            AccountId = reader.GetString();
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(AccountId);
        }
    }
}
