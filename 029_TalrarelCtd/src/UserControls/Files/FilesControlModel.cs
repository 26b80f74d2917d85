/*
 * Holds the file list for the files user control and forwards selection sync requests to the
 * control once it has been registered through SetFilesControl.
 */
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.UserControls.Files
{
    [Component(Lifestyle.Transient)]
    public sealed class FilesControlModel : Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        /// <summary>
        /// Null until SetFilesControl is called; until then a sync request does nothing.
        /// </summary>
        private FilesControl _filesControl;

        public FileListModel Files { get; private set; }

        public FilesControlModel(FileListModel files)
        {
            Files = files;
        }
        
        public void SetFilesControl(FilesControl filesControl)
        {
            _filesControl = filesControl;
        }

        public void SyncControlSelectionWithFilesCollection()
        {
            if(_filesControl != null)
                _filesControl.SyncControlSelectionWithFilesCollection();
        }
    }
}
