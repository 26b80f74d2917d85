/*
 * View model of the dialog that adds the selected files of a file list to a project, either an
 * existing one picked from a list or a new one named by the user. The two choices exclude each
 * other: filling one clears the other, and each change re-runs the validation behind IsDataOk.
 * RunUpdate copies the selected file IDs and hands them to a BackgroundWorker, which adds the
 * files one by one, reports percent progress and ends in ProcessingStatus Success or Error.
 * CancelUpdate only flags the status, which the worker polls between files.
 */
namespace Talrarel.Ctd.Dialogs.Projects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using CommonControls.Progress;
    using CtdFiles;
    using Data;
    using Talrarel.Ctd.SharedModels.Files;
    using Globals.Localization;
    using Messaging;
    using Talrarel.Ctd.Projects;
    
    public class AddToProjectDialogModel: INotifyPropertyChanged
    {
        private readonly DatabaseConnector _databaseConnector;
        private readonly FileListModel _fileListModel;
        private readonly ProjectManager _projectManager;
        private readonly CtdFileManager _ctdFileManager;
        private ProjectModel _selectedExistingProject;
        private string _newProjectName;
        private bool _isDataOk;
        private ProcessingStatus _processingStatus;
        private string _updateErrorMessage;
        private int _updateProgress;
        
        public AddToProjectDialogModel(DatabaseConnector databaseConnector, FileListModel fileListModel, ProjectManager projectManager, CtdFileManager ctdFileManager)
        {
            _updateErrorMessage = "";
            _databaseConnector = databaseConnector;
            _fileListModel = fileListModel;
            _projectManager = projectManager;
            _ctdFileManager = ctdFileManager;
            
            using (var context = _databaseConnector.GetCtdDatabaseModel())
            {
                // Loads the project list once, sorted by name; projects created later do not
                // appear in it, though CheckInputFields queries the database afresh.
                ExistingProjects = context.Projects
                    .OrderBy(p => p.Name)
                    .Select(p => new ProjectModel(p))
                    .ToList();
            }
        }

        public List<ProjectModel> ExistingProjects { get; private set; }
        
        public ProjectModel SelectedExistingProject
        {
            get
            {
                return _selectedExistingProject;
            }
            set
            {
                if (_selectedExistingProject != value)
                {
                    _selectedExistingProject = value;
                    NotifyPropertyChanged("SelectedExistingProject");

                    // Choosing a project clears the typed name; setting the name to null does not
                    // loop back, since the NewProjectName setter only resets the selection for a
                    // non-empty name.
                    if (_selectedExistingProject != null)
                    {
                        NewProjectName = null;
                    }

                    CheckInputFields();
                }
            }
        }
        
        public string NewProjectName
        {
            get
            {
                return _newProjectName;
            }
            set
            {
                if (_newProjectName != value)
                {
                    _newProjectName = value;
                    NotifyPropertyChanged("NewProjectName");

                    // Typing a name deselects the project; that setter receives null and so leaves
                    // the name alone, and the equality checks end the chain.
                    if (!string.IsNullOrEmpty(_newProjectName))
                    {
                        SelectedExistingProject = null;
                    }

                    CheckInputFields();
                }
            }
        }

        /// <summary>
        /// No setter: only CheckInputFields changes this, and it raises the notification only when
        /// the value actually flips.
        /// </summary>
        public bool IsDataOk
        {
            get { return _isDataOk;  }
        }
        
        public ProcessingStatus ProcessingStatus
        {
            get { return _processingStatus; }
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
            get { return _updateErrorMessage; }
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
            get { return _updateProgress; }
            private set
            {
                if (_updateProgress != value)
                {
                    _updateProgress = value;
                    NotifyPropertyChanged("UpdateProgress");
                }
            }
        }
        
        /// <summary>
        /// Valid when a project is selected, invalid on a null or empty name, and otherwise valid
        /// only if no stored project has exactly that name, so typing the name of an existing
        /// project gives false.
        /// </summary>
        private void CheckInputFields()
        {
            bool isDataOk;

            if (_selectedExistingProject != null)
            {
                isDataOk = true;
            }
            else if (string.IsNullOrEmpty(_newProjectName))
            {
                isDataOk = false;
            }
            else
            {
                using (var context = _databaseConnector.GetCtdDatabaseModel())
                {
                    isDataOk = !context.Projects.Any(p => p.Name == _newProjectName);
                }
            }
            
            if (_isDataOk != isDataOk)
            {
                _isDataOk = isDataOk;
                NotifyPropertyChanged("IsDataOk");
            }
        }

        /// <summary>
        /// Does not stop the worker directly; BackgroundUpdateDoWork sees the Canceling status
        /// before its next file and ends with the cancel message.
        /// </summary>
        public void CancelUpdate()
        {
            ProcessingStatus = ProcessingStatus.Canceling;
        }
        
        public void RunUpdate()
        {
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += BackgroundUpdateDoWork;
            backgroundWorker.ProgressChanged += BackgroundUpdateReportProgress;
            backgroundWorker.RunWorkerCompleted += BackgroundUpdateWorkerCompleted;
            UpdateProgress = 0;
            // The selected IDs are copied into a list here, on the calling thread, so selection
            // changes during the run do not reach the worker.
            backgroundWorker.RunWorkerAsync(_fileListModel.Where(f => f.IsSelected).Select(f => f.Id).ToList());
            ProcessingStatus = ProcessingStatus.Running;
        }
        
        /// <summary>
        /// Error must be checked first, because reading Result on completed event args whose Error
        /// is set throws. A non-null Result is the message stored by the worker's IOException
        /// handler.
        /// </summary>
        private void BackgroundUpdateWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                UpdateErrorMessage = e.Error.Message;
                ProcessingStatus = ProcessingStatus.Error;
            }
            else if (e.Result != null)
            {
                UpdateErrorMessage = (string) e.Result;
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
                var backgroundWorker = (BackgroundWorker) sender;
                var selectedFileIdList = (IEnumerable<Guid>) e.Argument;
                Guid projectId;

                using (var databaseContext = _databaseConnector.GetCtdDatabaseModel())
                {
                    // The project is resolved by name before the loop, even if the run is then
                    // canceled before any file is added.
                    projectId = _projectManager.GetExistingOrAddNewProject(databaseContext, _selectedExistingProject != null ? _selectedExistingProject.Name : _newProjectName).Id;
                    var numberOfFiles = selectedFileIdList.Count();
                    var numberOfAddedFiles = 0;

                    foreach (var fileId in selectedFileIdList)
                    {
                        if (ProcessingStatus == ProcessingStatus.Canceling)
                        {
                            // Cancellation is turned into an IOException so the catch below
                            // reports it like any I/O failure, as the Error status with the
                            // localized text.
                            throw new IOException(Lang.Dialogs_Projects_CanceledByUser);
                        }

                        _ctdFileManager.AddFileToProject(fileId, projectId, databaseContext);
                        numberOfAddedFiles++;
                        // Percent done, truncated: with 3 files the reports are 33, 66 and 100.
                        // With no files the loop never runs and no progress is reported.
                        var progress = (int)((double)numberOfAddedFiles / (double)numberOfFiles * 100.0);
                        backgroundWorker.ReportProgress(progress);
                    }
                }
            }
            catch (IOException exception)
            {
                // Only IOException is caught here; any other exception escapes and arrives in the
                // completed handler as Error.
                e.Result = exception.Message;
            }
        }

        #region INotifyPropertyChanged Members
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
