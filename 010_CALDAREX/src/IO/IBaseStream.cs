/*
 * Minimal contract for writing and reading byte ranges of a caller's array.
 */
namespace CALDAREX.IO
{
    public interface IBaseStream
    {
        void WriteBuffer(byte[] buffer, int offset, int count);
        int ReadBuffer(byte[] buffer, int offset, int count);
    }
}
