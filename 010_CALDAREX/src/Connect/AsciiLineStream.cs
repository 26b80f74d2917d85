using CALDAREX.Ycp;

namespace CALDAREX.Connect
{
    /// <summary>
    /// ASCII lines of a connection. They travel through the connection's YcpMaster, whose reader
    /// turns each incoming text line into a type 6 (AsciiPacket) packet.
    /// </summary>
    public class AsciiLineStream
    {
        private YcpMaster ycp;

        public AsciiLineStream(YcpMaster ycp)
        {
            this.ycp = ycp;
        }
    }
}
