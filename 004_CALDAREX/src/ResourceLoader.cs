/*
 * Reads an embedded resource of the executing assembly into a byte array.
 */
using System.Linq;
using System.IO;
using System.Reflection;
using System.Resources;

namespace CALDAREX
{
    /// <summary>
    /// Class that handles loading resources from the assembly
    /// </summary>
    class ResourceLoader
    {
        /// <summary>
        /// Throws FileNotFoundException when no resource has the given name, because the lookup
        /// then returns a null stream. Throws IOException when a single Read does not deliver the
        /// whole length.
        /// </summary>
        internal static byte[] LoadBinaryResource(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            using(Stream stream = asm.GetManifestResourceStream(resourceName))
            {
                if(stream == null)
                {
                    throw new FileNotFoundException();
                }
                long fileSize = stream.Length;
                byte[] data = new byte[fileSize];
                if(fileSize != stream.Read(data, 0 , (int)fileSize))
                {
                    throw new IOException();
                }
                return data;
            }
        }
    }
}
