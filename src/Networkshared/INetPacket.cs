using LiteNetLib.Utils;

namespace NetworkShared
{
    /// <summary>
    /// A packet that writes its PacketType byte first, so the receiver can pick its class.
    /// </summary>
    public interface INetPacket : INetSerializable
    {
        PacketType Type { get; }
    }
}
