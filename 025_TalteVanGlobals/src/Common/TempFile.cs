using System;

namespace TalteVan.Globals.Common
{
    /// <summary>
    /// A file at a given path that is deleted (if still there) when disposed: something is
    /// written to it and then moved to its final place.
    /// </summary>
    public sealed class TempFile : IDisposable
    {
        public TempFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static implicit operator string(TempFile file)
        {
            return file?.Path;
        }

        public void Dispose()
        {
            GlobalUtilities.TryDeleteFile(Path);
        }
    }
}
