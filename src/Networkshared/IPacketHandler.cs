/*
 * Handlers get a received packet and the sending peer's id.
 */
namespace NetworkShared
{
    public interface IPacketHandler
    {
        void Handle(INetPacket packet, int connectionId);
    }
}
