using System.IO;
using System.Reflection;

namespace CALDAREX
{
    // doing this as a lightweight resource loader avoids the bloat and overhead of using resx files. Resx doesn't see a lot
    // of use in this library since it has always been part of the bootstrapping codebase.
    internal class ResourceLoader
    {
        internal static byte[] LoadBinaryResource(string resourceName)
        {
            var assembly = typeof(ResourceLoader).GetTypeInfo().Assembly;

            // read the stream into a new block - don't reuse it since somebody could be holding onto it
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    // A null stream means no resource by that exact name, which is case-sensitive
                    // and includes the namespace prefix.
                    throw new FileNotFoundException();
                }

                long streamLength = stream.Length;
                var data = new byte[streamLength];

                // this method should deliver all the bytes requested or die trying, therefor we can use a simple if
                // without dribbling around like you would in a socket implementation.
                if (streamLength != stream.Read(data, 0, (int)streamLength))
                {
                    throw new IOException();
                }

                return data;
            }
        }
    }
}
