/*
 * Keeps the project table in step with file assignments. GetExistingOrAddNewProject looks a name
 * up in the caller's model, then in a fresh model, and inserts the project only when both searches
 * find nothing. The two remove methods delete projects that no ProjectCtdFiles row points to. Each
 * submitted change raises ProjectsUpdated through the synchronization context captured when the
 * singleton was built, so handlers run on that thread.
 */
using System;
using System.Linq;
using System.Threading;
using Talrarel.Ctd.Data;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.Projects
{
    /// <summary>
    /// Creates projects when files are assigned to new project names and removes projects that no
    /// longer hold files.
    /// </summary>
    [Component(Lifestyle.Singleton)]
    public sealed class ProjectManager
    {
        private readonly DatabaseConnector _databaseConnector;
        /// <summary>
        /// Captured at construction. It is null when the singleton is built on a thread without a
        /// synchronization context, and then events are raised on whichever thread made the change.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public ProjectManager(DatabaseConnector databaseConnector)
        {
            _databaseConnector = databaseConnector;
        }

        public event EventHandler ProjectsUpdated;

        /// <summary>Returns the project with this name, adding it to the database when there is none.</summary>
        public Project GetExistingOrAddNewProject(CtdDatabaseModel context, string projectName)
        {
            // The caller's model is searched first, so a project it already knows is returned
            // without opening a second model.
            var project = context.Projects.FirstOrDefault(p => p.Name == projectName);
            if (project == null)
            {
                // A separate model holds the insert, so SubmitChanges commits only the new project
                // and none of the caller's pending changes. Its own search finds a project added
                // since the caller's model was read.
                using (var model = _databaseConnector.GetCtdDatabaseModel())
                {
                    project = model.Projects.FirstOrDefault(p => p.Name == projectName);
                    if (project == null)
                    {
                        project = new Project { Id = Guid.NewGuid(), Name = projectName };
                        model.InsertProject(project);
                        model.SubmitChanges();
                        NotifyProjectsUpdated();
                    }
                }
            }
            return project;
        }

        public void RemoveProjectIfEmpty(Guid projectId)
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // Both checks run in the same model. A project that is already gone, or that still
                // has a file link, is left alone, so repeated calls for one id delete and notify
                // at most once.
                if (model.Projects.Any(p => p.Id == projectId) && !model.ProjectCtdFiles.Any(pf => pf.ProjectId == projectId))
                {
                    model.DeleteProject(projectId);
                    model.SubmitChanges();
                    NotifyProjectsUpdated();
                }
            }
        }

        public void RemoveAllEmptyProjects()
        {
            using (var model = _databaseConnector.GetCtdDatabaseModel())
            {
                // ToList finishes the query before any DeleteProject call, so deleting does not
                // alter the results of a query still being read.
                var emptyProjects = model.Projects.Where(p => !model.ProjectCtdFiles.Any(pf => pf.ProjectId == p.Id)).Select(p => p.Id).ToList();
                // With no empty project there is no submit and no ProjectsUpdated.
                if (emptyProjects.Count == 0)
                    return;
                emptyProjects.ForEach(model.DeleteProject);
                model.SubmitChanges();
            }
            // Raised after the model is disposed, whereas the other two methods raise inside their
            // using block.
            NotifyProjectsUpdated();
        }

        private void NotifyProjectsUpdated()
        {
            // Raises at once when no context was captured or the caller already runs on it.
            // Otherwise Post queues Raise, so handlers may run after this method has returned.
            if (_context == null || _context == SynchronizationContext.Current)
                Raise();
            else
                _context.Post(o => Raise(), null);
        }

        private void Raise()
        {
            // Copying the delegate keeps the null check and the call on the same handler list if a
            // subscriber leaves in between.
            var handler = ProjectsUpdated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
