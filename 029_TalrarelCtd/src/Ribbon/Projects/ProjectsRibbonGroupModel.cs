/*
 * Gives the project ribbon buttons a resolver for their dialogs and tells them whether any file is
 * selected. HasSelectedFiles is announced again each time the file list reports a selection
 * change.
 */
using System.ComponentModel;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.Ribbon.Projects
{
    /// <summary>The project buttons work on the selected files.</summary>
    [Component]
    public sealed class ProjectsRibbonGroupModel : INotifyPropertyChanged
    {
        private readonly FileListModel _fileListModel;

        public ProjectsRibbonGroupModel(IResolver resolver, FileListModel fileListModel)
        {
            Resolver = resolver;
            _fileListModel = fileListModel;
            // The value is not cached. Each selection change announces HasSelectedFiles, and
            // bindings then read the selected count again.
            _fileListModel.SelectionChanged += (s, e) => NotifyPropertyChanged("HasSelectedFiles");
        }

        public IResolver Resolver { get; private set; }

        public bool HasSelectedFiles
        {
            get { return _fileListModel.SelectedItemsCount > 0; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
