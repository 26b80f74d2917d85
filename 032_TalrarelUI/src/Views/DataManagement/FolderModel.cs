namespace Talrarel.UI.Views.DataManagement {
    using Talrarel.BusinessLogic.FileStorage;
    using Talrarel.Framework.UI;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>Represents a folder in the file storage.</summary>
    public class FolderModel : ModelBase
    {
        #region Fields
        private ReadOnlyCollection<FileModel> _files;
        private int _selectedFilesCount;
        #endregion

        /// <summary>Initializes a new instance of the <see cref="FolderModel" /> class.</summary>
        public FolderModel(DataManagementViewModel dataManagementViewModel, string folderName, IEnumerable<FileInfo> files)
        {
            DataManagementViewModel = dataManagementViewModel;
            Name = folderName;
            // ToArray builds every FileModel once, so the list never re-runs the selection. Each
            // one gets this folder as its parent, which routes its selection changes back to
            // FileSelectionChanged.
            Files = new ReadOnlyCollection<FileModel>(files.Select(f => new FileModel(this, f)).ToArray());
        }

        /// <summary>Gets the DataManagementViewModel which contains this folder.</summary>
        public DataManagementViewModel DataManagementViewModel { get; private set; }

        /// <summary>Gets the name of this folder.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the cached file list.</summary>
        public ReadOnlyCollection<FileModel> Files {
            get { return _files; }
            private set {
                if (_files == value) {
                    return;
                }

                _files = value;
                NotifyPropertyChanged("Files");
            }
        }

        /// <summary>The number of selected files in this folder.</summary>
        public int SelectedFilesCount {
            get { return _selectedFilesCount; }
            private set {
                if (_selectedFilesCount == value) {
                    return;
                }

                _selectedFilesCount = value;
                NotifyPropertyChanged("SelectedFilesCount");
            }
        }

        /// <summary>Tells the parent that the selection state of one of our files changed</summary>
        public void FileSelectionChanged(FileModel fileModel) {
            // The count moves by one per call, so this must run exactly once per real change of
            // IsSelected, after the new state is set. Otherwise the count drifts.
            SelectedFilesCount += fileModel.IsSelected ? 1 : -1;
            NotifyPropertyChanged("SelectedFilesCount");

            // The parent is told last, so it already sees this folder's updated count.
            DataManagementViewModel.FileSelectionChanged(fileModel);
        }

    }
}
