/*
 * Packet carrying an amount and an Experience value. After the type byte it writes the amount,
 * then current, total, level and required-for-next-level, five integers in all.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using NetworkShared;

namespace Networkshared.Packets.ClientServer {
    public struct Net_ExperienceRequest : INetPacket {
        public PacketType Type => PacketType.ExperienceRequest;
        public int Amount { get; set; }
        public Experience Experience { get; set; }

        public void Deserialize(NetDataReader reader) {
            Amount = reader.GetInt();
            // The four reads run left to right, so the constructor receives them in the written
            // order: current, total, level, then the next-level requirement.
            Experience = new Experience(reader.GetInt(), reader.GetInt(), reader.GetInt(), reader.GetInt());
        }
        
        public void Serialize(NetDataWriter writer) {
            writer.Put((byte)Type);
            writer.Put(Amount);
            writer.Put(Experience.CurrentExperience);
            writer.Put(Experience.TotalExperience);
            writer.Put(Experience.Level);
            writer.Put(Experience.ExperienceRequiredForNextLevel); 
        }
    }
}
