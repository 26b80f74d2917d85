/*
 * Disposable, seekable file stream over the base read and write, adding size, end-of-file, close
 * and flush.
 */
namespace CALDAREX
{
    public interface IFileStream : IBaseStream, System.IDisposable
    {
        long Position { get; set; }
        long Size { get; }
        bool IsEndOfFile { get; }

        void Close();
        void Flush();
    }
}
