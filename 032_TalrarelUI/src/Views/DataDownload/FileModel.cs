using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views.DataDownload
{
    /// <summary>
    /// One new file on the instrument's recorder, as listed for download.
    /// </summary>
    public class FileModel : ModelBase
    {
        private bool _isSelected;
        private string _notes;

        public FileModel(DeviceFileInfo deviceFileInfo)
        {
            DeviceFileInfo = deviceFileInfo;
        }

        public DeviceFileInfo DeviceFileInfo { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The outcome of the last download attempt, shown beside the file.
        /// </summary>
        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes == value) return;
                _notes = value;
                NotifyPropertyChanged("Notes");
            }
        }
    }
}
