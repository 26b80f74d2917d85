/*
 * Minimal byte stream that writes or reads a count of bytes starting at an array offset, with
 * reads returning an int.
 */
namespace CALDAREX
{
    public interface IBaseStream
    {
        void WriteBuffer(byte[] buffer, int offset, int count);
        int ReadBuffer(byte[] buffer, int offset, int count);
    }
}
