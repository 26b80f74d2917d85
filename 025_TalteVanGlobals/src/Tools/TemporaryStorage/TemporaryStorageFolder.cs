using System;

namespace TalteVan.Globals.Tools.TemporaryStorage
{
    /// <summary>
    /// A folder in temporary storage that stands for a string path; disposing deletes it with
    /// everything in it.
    /// </summary>
    public sealed class TemporaryStorageFolder : IDisposable
    {
        internal TemporaryStorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static implicit operator string(TemporaryStorageFolder folder)
        {
            return folder?.Path;
        }

        public override string ToString()
        {
            return Path;
        }

        public void Dispose()
        {
            GlobalUtilities.TryDeleteFolder(Path);
        }
    }
}
