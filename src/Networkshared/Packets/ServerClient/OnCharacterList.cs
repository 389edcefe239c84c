/*
 * Sends the player's character list: a ushort count followed by each CharacterNetDto, whose own
 * methods write and read the id, name, gender and an online flag. The packet carries the
 * CharacterListResponse type byte, which Deserialize expects the caller to have consumed.
 */
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCharacterList : INetPacket
    {
        public PacketType Type => PacketType.CharacterListResponse;
        public CharacterNetDto[] CharacterList { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            var dataLength = reader.GetUShort();
            CharacterList = new CharacterNetDto[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                // Get<T> builds a new CharacterNetDto and runs its Deserialize, which moves the
                // reader past one entry.
                CharacterList[i] = reader.Get<CharacterNetDto>();
            }
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            // At most 65535 characters fit in the ushort count.
            writer.Put((ushort)CharacterList.Length);

            for (int i = 0; i < CharacterList.Length; i++)
            {
                writer.Put(CharacterList[i]);
            }
        }
    }

    public struct CharacterNetDto : INetSerializable
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Gender { get; set; }
        public bool IsOnline { get; set; }

        /// <summary>
        /// Field order must match Serialize exactly, because the fields are read back by position
        /// alone.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            this.Id = reader.GetString();
            this.Name = reader.GetString();
            this.Gender = reader.GetString();
            this.IsOnline = reader.GetBool();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put(Id);
            writer.Put(Name);
            writer.Put(Gender);
            writer.Put(IsOnline);
        }
    }
}
