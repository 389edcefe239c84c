/*
 * Reports an experience failure with a player id, an experience value and an error message, after
 * the type byte.
 */
using LiteNetLib.Utils;
using System;
using NetworkShared;

namespace Networkshared.Packets.ServerClient
{
    /// <summary>
    /// Unlike the other packets here, this is a class, so copies of a reference share one instance.
    /// </summary>
    public class Net_OnExperienceFail : INetPacket
    {
        public PacketType Type => PacketType.OnExperienceFail;

        public string PlayerId { get; set; }

        /// <summary>
        /// Experience travels as a ushort, so only values from 0 to 65535 fit, unlike the int
        /// experience used in the other packets.
        /// </summary>
        public ushort PlayerExperience { get; set; }

        public string ErrorMessage { get; set; }

        public void Deserialize(NetDataReader reader)
        {
            this.PlayerId = reader.GetString();
            PlayerExperience = reader.GetUShort();
            ErrorMessage = reader.GetString();
        }

        public void Serialize(NetDataWriter writer)
        {
            writer.Put((byte)Type);
            writer.Put(PlayerId);
            writer.Put(PlayerExperience);
            writer.Put(ErrorMessage);
        }
    }
}
