using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Talrarel.Ctd.Data
{
    /// <summary>
    /// Holds the casts database: the tables are kept in memory and written to the database file
    /// whenever changes are submitted. Each <see cref="CtdDatabaseModel"/> reads a snapshot of
    /// the tables.
    /// </summary>
    public sealed class DatabaseConnector
    {
        private readonly string _databaseFile;
        private readonly object _syncRoot = new object();

        internal List<CtdFile> CtdFilesTable = new List<CtdFile>();
        internal List<Project> ProjectsTable = new List<Project>();
        internal List<ProjectCtdFile> ProjectCtdFilesTable = new List<ProjectCtdFile>();
        internal List<CtdDevice> DevicesTable = new List<CtdDevice>();

        /// <summary>The tables as they are stored in the database file.</summary>
        public class DatabaseContent
        {
            public List<CtdFile> CtdFiles = new List<CtdFile>();
            public List<Project> Projects = new List<Project>();
            public List<ProjectCtdFile> ProjectCtdFiles = new List<ProjectCtdFile>();
            public List<CtdDevice> Devices = new List<CtdDevice>();
        }

        public DatabaseConnector(string databaseFile)
        {
            _databaseFile = databaseFile;
            if (File.Exists(databaseFile))
            {
                DatabaseContent content;
                try
                {
                    using (var stream = File.OpenRead(databaseFile))
                        content = (DatabaseContent)new XmlSerializer(typeof(DatabaseContent)).Deserialize(stream);
                }
                catch (InvalidOperationException)
                {
                    // A damaged database is started again; the refresh scan rebuilds the file
                    // records from the working files.
                    content = new DatabaseContent();
                }
                CtdFilesTable = content.CtdFiles;
                ProjectsTable = content.Projects;
                ProjectCtdFilesTable = content.ProjectCtdFiles;
                DevicesTable = content.Devices;
                CtdFilesTable.ForEach(f => f.Connector = this);
                ProjectsTable.ForEach(p => p.Connector = this);
            }
        }

        public CtdDatabaseModel GetCtdDatabaseModel()
        {
            lock (_syncRoot)
            {
                return new CtdDatabaseModel(this, CtdFilesTable.ToList(), ProjectsTable.ToList(), ProjectCtdFilesTable.ToList(), DevicesTable.ToList());
            }
        }

        internal void Apply(IEnumerable<Action> changes)
        {
            lock (_syncRoot)
            {
                // The tables are replaced, never changed in place, so snapshots taken earlier
                // stay as they were.
                CtdFilesTable = CtdFilesTable.ToList();
                ProjectsTable = ProjectsTable.ToList();
                ProjectCtdFilesTable = ProjectCtdFilesTable.ToList();
                DevicesTable = DevicesTable.ToList();
                foreach (var change in changes)
                    change();
                Save();
            }
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(_databaseFile))
                return;
            Globals.CommonUtilities.CreateFolderForFileIfNeeded(_databaseFile);
            var content = new DatabaseContent
                {
                    CtdFiles = CtdFilesTable, Projects = ProjectsTable, ProjectCtdFiles = ProjectCtdFilesTable, Devices = DevicesTable
                };
            string temporaryFile = _databaseFile + ".tmp";
            using (var stream = File.Create(temporaryFile))
                new XmlSerializer(typeof(DatabaseContent)).Serialize(stream, content);
            if (File.Exists(_databaseFile))
                File.Delete(_databaseFile);
            File.Move(temporaryFile, _databaseFile);
        }
    }
}
