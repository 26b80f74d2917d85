/*
 * Copies every file of a session into a new zip at a given path, optionally replacing the stored
 * session properties.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Tools;
using TalteVan.Globals;

namespace TalteVan.Framework.Data.SessionStorage.SessionIO
{
    public static class DataSessionReaderWriterExtensions
    {
        /// <summary>
        /// Walks directories breadth-first from "/" and uses each listed file path unchanged, both
        /// as the GetData path and as the zip entry name.
        /// </summary>
        public static void CopyDataWithEditsTo(this IDataSessionReaderWriter readerWriter, string path, DataSessionProperties dataSessionPropertiesOverride)
        {
            using (var writer = new SimpleZipWriter(path))
            {
                // Writing the override first and skipping the stored properties file during the
                // walk gives the zip exactly one properties entry. With a null override, the
                // stored file is copied like any other.
                if (dataSessionPropertiesOverride != null)
                {
                    writer.PutEntry(DataSessionUtilities.DataSessionPropertiesFile, dataSessionPropertiesOverride.Serialize());
                }

                var directoriesNotYetSearched = new Queue<string>(new[] { "/" });
                while (directoriesNotYetSearched.Any())
                {
                    var directory = directoriesNotYetSearched.Dequeue();
                    foreach (var file in readerWriter.ListFiles(directory))
                    {
                        if (file != DataSessionUtilities.DataSessionPropertiesFile || dataSessionPropertiesOverride == null)
                        {
                            using (var fileStream = readerWriter.GetData(file))
                            {
                                writer.PutEntry(file, fileStream);
                            }
                        }
                    }
                    foreach (var subDirectory in readerWriter.ListDirectories(directory))
                    {
                        directoriesNotYetSearched.Enqueue(subDirectory);
                    }
                }
            }
        }
    }
}
