/*
 * Notified of outgoing packets as type, subtype and data view, and of incoming parsed packets.
 */
namespace CALDAREX.Ycp
{
    public interface IYcpPacketCallback
    {
        void OnWritePacket(byte type, byte subType, CALDAREX.Collections.ByteArrayView data);
        void OnReadPacket(YcpPacket packet);
    }
}
