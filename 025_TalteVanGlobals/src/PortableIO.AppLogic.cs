using System.IO;
using System.Linq;

namespace TalteVan.Globals
{
    public static partial class PortableIO
    {
        public static void WriteAllBytes(string path, byte[] data)
        {
            using (var stream = FileCreate(path))
                stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Turns user input into a file name without extension: characters not allowed in file
        /// names become '_' and surrounding blanks and dots are removed.
        /// </summary>
        public static string InputStringToProperFileNameWithoutExtension(string input)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string((input ?? "").Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim().Trim('.').Trim();
        }
    }
}
