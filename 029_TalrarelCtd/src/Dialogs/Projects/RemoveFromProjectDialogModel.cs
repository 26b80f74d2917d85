/*
 * Backs a dialog that removes the files currently selected in the file list from one chosen
 * project. The constructor loads the projects that hold at least one selected file, sorted by
 * name. The caller then sets SelectedProject and calls RunUpdate, which hands a copy of the
 * selected ids to a BackgroundWorker. The worker removes each file from the project, reports
 * percent progress, and then asks the project manager to drop the project if it is now empty.
 * CancelUpdate only changes the status, and the worker checks it between files.
 */
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Projects;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Globals.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Talrarel.Ctd.Dialogs.Projects
{
    public class RemoveFromProjectDialogModel : INotifyPropertyChanged
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly FileListModel _fileListModel;
        private readonly ProjectManager _projectManager;
        private readonly CtdFileManager _ctdFileManager;

        private ProjectModel _selectedProject;
        private ProcessingStatus _processingStatus;
        private string _updateErrorMessage;
        private int _updateProgress;

        public RemoveFromProjectDialogModel(DatabaseConnector databaseConnector, FileListModel fileListModel, 
            ProjectManager projectManager, CtdFileManager ctdFileManager)
        {
            _updateErrorMessage = "";

            _databaseConnector = databaseConnector;
            _fileListModel = fileListModel;
            _projectManager = projectManager;
            _ctdFileManager = ctdFileManager;

            // The selection is read here only to filter the project list; RunUpdate reads it
            // again, so a later change is used for the removal but Projects is not refreshed.
            List<Guid> selectedIds = fileListModel.Where(f => f.IsSelected).Select(f => f.Id).ToList();

            using (CtdDatabaseModel model = _databaseConnector.GetCtdDatabaseModel())
            {
                // A project qualifies if any of its ProjectCtdFiles links to a selected file; with
                // nothing selected the list is empty. ToList runs the query before the database
                // model is disposed.
                Projects = model.Projects.Where(p => p.ProjectCtdFiles.Any(pf => selectedIds.Contains(pf.CtdFileId)))
                                         .OrderBy(p => p.Name).Select(p => new ProjectModel(p)).ToList();
            }
        }

        public List<ProjectModel> Projects { get; private set; }

        public ProjectModel SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            set
            {
                if (_selectedProject != value)
                {
                    _selectedProject = value;
                    NotifyPropertyChanged("SelectedProject");
                }
            }
        }
        public ProcessingStatus ProcessingStatus
        {
            get
            {
                return _processingStatus;
            }
            set
            {
                if (_processingStatus != value)
                {
                    _processingStatus = value;
                    NotifyPropertyChanged("ProcessingStatus");
                }
            }
        }
        public string UpdateErrorMessage
        {
            get
            {
                return _updateErrorMessage;
            }
            set
            {
                if (_updateErrorMessage != value)
                {
                    _updateErrorMessage = value;
                    NotifyPropertyChanged("UpdateErrorMessage");
                }
            }
        }
        public int UpdateProgress
        {
            get
            {
                return _updateProgress;
            }
            // Private setter: only the worker's progress reports change this value.
            private set
            {
                if (_updateProgress != value)
                {
                    _updateProgress = value;
                    NotifyPropertyChanged("UpdateProgress");
                }
            }
        }

        public void CancelUpdate()
        {
            ProcessingStatus = ProcessingStatus.Canceling;
        }

        public void RunUpdate()
        {
            // With no project chosen the call does nothing, and ProcessingStatus stays as it was.
            if (_selectedProject == null)
                return;

            var worker = new BackgroundWorker();

            worker.WorkerReportsProgress = true;
            worker.DoWork += BackgroundUpdateDoWork;
            worker.ProgressChanged += BackgroundUpdateReportProgress;
            worker.RunWorkerCompleted += BackgroundUpdateWorkerCompleted;

            UpdateProgress = 0;
            // The selection is copied into a list on the calling thread, so the worker enumerates
            // this snapshot rather than the live file list.
            List<Guid> selectedIds = _fileListModel.Where(f => f.IsSelected).Select(f => f.Id).ToList();
            worker.RunWorkerAsync(selectedIds);

            ProcessingStatus = ProcessingStatus.Running;
        }

        private void BackgroundUpdateWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Exceptions other than IOException escape DoWork and arrive here as Error;
            // IOException messages, including cancellation, arrive as a string Result.
            if (e.Error != null)
            {
                UpdateErrorMessage = e.Error.Message;
                ProcessingStatus = ProcessingStatus.Error;
            }
            else if (e.Result != null)
            {
                UpdateErrorMessage = (string)e.Result;
                ProcessingStatus = ProcessingStatus.Error;
            }
            else
            {
                ProcessingStatus = ProcessingStatus.Success;
            }
        }

        private void BackgroundUpdateReportProgress(object sender, ProgressChangedEventArgs e)
        {
            UpdateProgress = e.ProgressPercentage;
        }

        private void BackgroundUpdateDoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = null;
            try
            {
                var bw = (BackgroundWorker)sender;
                var ids = (IEnumerable<Guid>)e.Argument;
                // With zero ids the loop never runs, so the division below is never reached.
                int totalFiles = ids.Count();
                // A double avoids integer division. For example, after 1 of 3 files the ratio is
                // 33.33, which is truncated to 33, and the last file gives 100.
                double filesCompleted = 0;

                using (CtdDatabaseModel model = _databaseConnector.GetCtdDatabaseModel())
                {
                    foreach (Guid id in ids)
                    {
                        // The check runs before each file, so files already removed stay removed.
                        // The IOException carries the localized cancel message to the catch below.
                        if (ProcessingStatus == ProcessingStatus.Canceling)
                            throw new IOException(Lang.Dialogs_Projects_CanceledByUser);

                        // All removals share the one database model opened above.
                        _ctdFileManager.RemoveFileFromProject(id, _selectedProject.Id, model);

                        filesCompleted++;
                        int progress = (int)((filesCompleted / totalFiles) * 100);
                        bw.ReportProgress(progress);
                    }
                }
                // Runs after the model is disposed, and only if the loop finished without an
                // IOException, so a canceled run never removes the project.
                _projectManager.RemoveProjectIfEmpty(_selectedProject.Id);

            }
            catch (IOException ex)
            {
                // Any IOException ends the run, and its message becomes the result that the
                // completion handler shows as the error.
                e.Result = ex.Message;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
