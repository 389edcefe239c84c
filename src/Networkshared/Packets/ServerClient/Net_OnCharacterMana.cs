/*
 * Sends a character's mana: the character id, then current and max mana as integers, after the
 * OnMana type byte that Deserialize leaves for the caller to consume.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{

    public struct Net_OnCharacterMana : INetPacket
    {
        public PacketType Type => PacketType.OnMana;
        public string CharacterId { get; set; }
        public Mana Mana { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            CharacterId = reader.GetString();
            // Current mana is read first and max second, mirroring Serialize.
            Mana = new Mana(reader.GetInt(), reader.GetInt());
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(CharacterId);
            writer.Put(Mana.CurrentMana);
            writer.Put(Mana.MaxMana);
        }
    }

}
