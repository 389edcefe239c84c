/*
 * Sends one character's experience for a named attribute. The packet holds a character id, an
 * attribute string and four Experience integers, all written after the packet type byte.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnCharacterAttribute : INetPacket
    {
        public PacketType Type => PacketType.OnCharacterAttribute;

        public string CharacterId { get; set; }
        public string Attribute { get; set; }
        public Experience Experience { get; set; }

        /// <summary>
        /// The leading type byte that Serialize writes is not read here, so the reader must already
        /// be past it. The four integers are read in the same order Serialize writes them.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            CharacterId = reader.GetString();
            Attribute = reader.GetString();
            // C# evaluates arguments left to right, so the constructor gets them in wire order.
            Experience = new Experience(
                reader.GetInt(), // CurrentExperience,
                reader.GetInt(), // TotalExperience
                reader.GetInt(), // Level
                reader.GetInt()  // ExperienceRequiredForNextLevel
            );
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(CharacterId);
            writer.Put(Attribute);
            writer.Put(Experience.CurrentExperience);
            writer.Put(Experience.TotalExperience);
            writer.Put(Experience.Level);
            writer.Put(Experience.ExperienceRequiredForNextLevel);
        }
    }
}
