/*
 * Serial stream that adds break signalling, a settable baud rate, and parity, data-bit and
 * stop-bit options.
 */
namespace CALDAREX
{
    public interface ICommunicationStreamRS232 : ICommunicationStream
    {
        void SetBreak(bool set);

        int BaudRate { get; set; }

        bool SetCommOptions(Parity parity, int dataBits, int stopBits);
    }
}
