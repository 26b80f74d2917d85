using System;
using System.IO;

namespace Talrarel.Globals
{
    /// <summary>
    /// A new empty file in the temporary folder, deleted when disposed; converts to its path.
    /// </summary>
    public sealed class TempFile : IDisposable
    {
        public TempFile()
        {
            FilePath = Path.GetTempFileName();
        }

        public string FilePath { get; private set; }

        public static implicit operator string(TempFile file)
        {
            return file == null ? null : file.FilePath;
        }

        public void Dispose()
        {
            CommonUtilities.TryDeleteFile(FilePath);
        }
    }
}
