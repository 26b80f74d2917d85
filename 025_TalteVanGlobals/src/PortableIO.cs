using System.IO;

namespace TalteVan.Globals
{
    /// <summary>
    /// File access for code shared by all hosts; it goes through the platform's file operations.
    /// </summary>
    public static partial class PortableIO
    {
        public static Stream FileOpenRead(string path)
        {
            return PlatformUtilities.FileOpenRead(path);
        }

        public static Stream FileCreate(string path)
        {
            return PlatformUtilities.FileCreate(path);
        }
    }
}
