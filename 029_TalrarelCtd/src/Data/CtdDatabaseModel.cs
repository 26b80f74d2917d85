using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrarel.Ctd.Data
{
    /// <summary>
    /// One unit of work on the casts database: queries see the tables as they were when the
    /// model was taken; inserts, deletes and changed records are written by SubmitChanges.
    /// </summary>
    public sealed class CtdDatabaseModel : IDisposable
    {
        private readonly DatabaseConnector _connector;
        private readonly List<Action> _changes = new List<Action>();

        internal CtdDatabaseModel(DatabaseConnector connector, List<CtdFile> ctdFiles, List<Project> projects,
                                  List<ProjectCtdFile> projectCtdFiles, List<CtdDevice> devices)
        {
            _connector = connector;
            CtdFiles = ctdFiles.AsQueryable();
            Projects = projects.AsQueryable();
            ProjectCtdFiles = projectCtdFiles.AsQueryable();
            Devices = devices.AsQueryable();
        }

        public IQueryable<CtdFile> CtdFiles { get; private set; }
        public IQueryable<Project> Projects { get; private set; }
        public IQueryable<ProjectCtdFile> ProjectCtdFiles { get; private set; }
        public IQueryable<CtdDevice> Devices { get; private set; }

        public void InsertCtdFile(CtdFile ctdFile)
        {
            ctdFile.Connector = _connector;
            _changes.Add(() => _connector.CtdFilesTable.Add(ctdFile));
        }

        /// <summary>Deletes the file record and its project links.</summary>
        public void DeleteCtdFile(Guid ctdFileId)
        {
            _changes.Add(() =>
                {
                    _connector.CtdFilesTable.RemoveAll(f => f.Id == ctdFileId);
                    _connector.ProjectCtdFilesTable.RemoveAll(pf => pf.CtdFileId == ctdFileId);
                });
        }

        public void InsertProject(Project project)
        {
            project.Connector = _connector;
            _changes.Add(() => _connector.ProjectsTable.Add(project));
        }

        public void DeleteProject(Guid projectId)
        {
            _changes.Add(() =>
                {
                    _connector.ProjectsTable.RemoveAll(p => p.Id == projectId);
                    _connector.ProjectCtdFilesTable.RemoveAll(pf => pf.ProjectId == projectId);
                });
        }

        public void InsertProjectCtdFile(Guid projectId, Guid ctdFileId)
        {
            _changes.Add(() =>
                {
                    if (!_connector.ProjectCtdFilesTable.Any(pf => pf.ProjectId == projectId && pf.CtdFileId == ctdFileId))
                        _connector.ProjectCtdFilesTable.Add(new ProjectCtdFile { ProjectId = projectId, CtdFileId = ctdFileId });
                });
        }

        public void DeleteProjectCtdFile(Guid projectId, Guid ctdFileId)
        {
            _changes.Add(() => _connector.ProjectCtdFilesTable.RemoveAll(pf => pf.ProjectId == projectId && pf.CtdFileId == ctdFileId));
        }

        public void InsertDevice(CtdDevice device)
        {
            _changes.Add(() => _connector.DevicesTable.Add(device));
        }

        public void DeleteDevice(Guid deviceId)
        {
            _changes.Add(() => _connector.DevicesTable.RemoveAll(d => d.Id == deviceId));
        }

        /// <summary>
        /// Writes the pending inserts and deletes, and changes made to records read from this
        /// model, to the database file.
        /// </summary>
        public void SubmitChanges()
        {
            var changes = _changes.ToList();
            _changes.Clear();
            _connector.Apply(changes);
        }

        public void Dispose()
        {
            _changes.Clear();
        }
    }
}
