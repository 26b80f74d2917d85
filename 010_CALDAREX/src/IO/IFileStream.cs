/*
 * File stream contract adding position, size, end-of-file, close, flush and disposal to byte reads
 * and writes.
 */
using System;

namespace CALDAREX.IO
{
    public interface IFileStream : IBaseStream, IDisposable
    {
        long Position { get; set; }
        long Size { get; }
        bool IsEndOfFile { get; }

        void Close();
        void Flush();
    }
}
