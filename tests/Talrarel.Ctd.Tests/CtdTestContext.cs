/*
 * Builds one isolated set of the program's managers per test. A unique temporary folder holds the
 * database, working files and generated raw casts, and all of it is deleted on Dispose. The
 * constructor registers the logger, DatabaseConnector and CtdFileManager in the Unity container
 * before resolving ProjectManager. WriteRawCast produces a raw file with a known profile, and
 * AddCast imports it through CtdFileManager and looks up its record by file name. Record and
 * Stored read back the database entry and the processed file on disk for a given id.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Messaging;
using Talrarel.Ctd.Projects;
using Talrarel.Framework.Ioc;
using Unity;

namespace Talrarel.Ctd.Tests
{
    /// <summary>
    /// The program's managers set up as Program.Main sets them up, on a temporary folder, with
    /// generated cast files.
    /// </summary>
    public sealed class CtdTestContext : IDisposable
    {
        /// <summary>
        /// A new GUID per context keeps tests from sharing files or a database, even when they run
        /// in parallel.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "CtdTests-" + Guid.NewGuid().ToString("N"));
        public readonly UnityContainer Container = new UnityContainer();
        public readonly DatabaseConnector DatabaseConnector;
        public readonly CtdFileManager CtdFileManager;
        public readonly ProjectManager ProjectManager;
        public readonly IResolver Resolver;

        public CtdTestContext()
        {
            Directory.CreateDirectory(Folder);
            // Application components are registered first, then the shared instances below.
            // ProjectManager is resolved only after all of them are in the container.
            Container.RegisterAllApplicationComponents();
            Resolver = Container.Resolve<IResolver>();
            var logger = new Logger();
            Container.RegisterInstance(logger);
            // The database file lives under the test folder, so a second DatabaseConnector on the
            // same path reads the same data.
            DatabaseConnector = new DatabaseConnector(Path.Combine(Folder, "Database", "CtdDatabase.sdf"));
            Container.RegisterInstance(DatabaseConnector);
            CtdFileManager = new CtdFileManager(Resolver, DatabaseConnector, logger, Path.Combine(Folder, "Working Files"));
            Container.RegisterInstance(CtdFileManager);
            ProjectManager = Resolver.Resolve<ProjectManager>();
        }

        /// <summary>
        /// Writes a raw cast file: 8 samples a second down to maxDepth metres at 1 m/s and back up,
        /// on 10.13 dbar of air pressure; temperature 20 - depth / 2, conductivity 50000 - 100 * depth.
        /// </summary>
        public string WriteRawCast(string serialNumber, DateTime castTime, double maxDepth = 10, string castType = "Cast", string extension = ".ctd",
                                   double latitude = 45, double longitude = 13)
        {
            var text = new StringBuilder();
            text.AppendLine("% Device," + serialNumber);
            text.AppendLine("% Cast time (UTC)," + castTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "% Start latitude,{0}", latitude));
            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "% Start longitude,{0}", longitude));
            text.AppendLine("% Samples per second,8");
            text.AppendLine("% Cast type," + castType);
            text.AppendLine("Sample,Time (s),Pressure (dbar),Temperature (C),Conductivity (uS/cm),Housing temperature (C)");
            // Depth moves in whole steps of 1/8 m: maxDepth 10 gives half = 80 and 161 rows. The
            // cast truncates, so maxDepth 0.3 gives 2 steps, the same as 0.25.
            int half = (int)(maxDepth * 8);
            for (int i = 0; i <= 2 * half; i++)
            {
                // Depth rises by 1/8 m per row up to half / 8 and then falls back symmetrically.
                // For example, i = 100 with half = 80 gives (160 - 100) / 8 = 7.5 m.
                double depth = (i <= half ? i : 2 * half - i) / 8.0;
                // Invariant culture keeps the decimal point whatever the machine's culture.
                // Pressure adds the 10.13 dbar surface reading, and the housing temperature is
                // fixed at 20.
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},20", i + 1, i / 8.0, depth + 10.13, 20 - depth / 2, 50000 - 100 * depth));
            }
            // The same serial number and time give the same name, so writing a cast twice
            // overwrites the file; tests use this to re-import one cast.
            string fileName = serialNumber.ToLowerInvariant() + "_" + castTime.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            string path = Path.Combine(Folder, fileName + extension);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        /// <summary>Stores a generated cast in the working files folder and adds its record.</summary>
        public Guid AddCast(string serialNumber, DateTime castTime, double maxDepth = 10, string castType = "Cast")
        {
            string raw = WriteRawCast(serialNumber, castTime, maxDepth, castType);
            CtdFileManager.ImportDownloadedFile(raw);
            using (var model = DatabaseConnector.GetCtdDatabaseModel())
                return model.CtdFiles.Single(f => f.FileName == Path.GetFileNameWithoutExtension(raw)).Id;
        }

        public CtdFile Record(Guid id)
        {
            using (var model = DatabaseConnector.GetCtdDatabaseModel())
                return model.CtdFiles.Single(f => f.Id == id);
        }

        public CtdDiskFileInfo Stored(Guid id)
        {
            // Reads the processed file from disk rather than the database, so it shows what was
            // actually written to the file.
            return new CtdDiskFileInfo(CtdFileManager.GetProcessedFileStoragePath(Record(id).FileName));
        }

        public void Dispose()
        {
            Container.Dispose();
            // The recursive delete removes the database along with every generated and stored
            // file.
            Directory.Delete(Folder, true);
        }
    }
}
