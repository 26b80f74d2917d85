using System;

namespace TalteVan.Globals.Tools.TemporaryStorage
{
    /// <summary>
    /// A path in temporary storage that stands for a string path; disposing deletes the file.
    /// </summary>
    public sealed class TemporaryStorageFile : IDisposable
    {
        internal TemporaryStorageFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static implicit operator string(TemporaryStorageFile file)
        {
            return file?.Path;
        }

        public override string ToString()
        {
            return Path;
        }

        public void Dispose()
        {
            GlobalUtilities.TryDeleteFile(Path);
        }
    }
}
