/*
 * Sends a player's experience state: the id and four integers in fixed order (current, total,
 * level, and experience required for the next level), after the OnExperience type byte.
 */
using Renredor.Client.Data;
using LiteNetLib.Utils;
using System;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    public struct Net_OnExperience : INetPacket
    {
        public PacketType Type => PacketType.OnExperience;

        public string PlayerId { get; set; }
        public Experience Experience { get; set; }

        /// <summary>
        /// Reads no type byte, so the reader must already be past it.
        /// </summary>
        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
            // Arguments are evaluated left to right, so each integer lands in the constructor slot
            // named beside it.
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
            writer.Put(PlayerId);
            writer.Put(Experience.CurrentExperience);
            writer.Put(Experience.TotalExperience);
            writer.Put(Experience.Level);
            writer.Put(Experience.ExperienceRequiredForNextLevel);
        }
    }
}
