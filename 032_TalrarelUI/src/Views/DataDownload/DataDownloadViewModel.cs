/*
 * Holds the bindable state for the data-download view. Files lists the device's new files as
 * FileModel rows, oldest creation time first, and the view's code-behind drives the progress, busy
 * and cancel properties. Each setter raises PropertyChanged only when the value actually changes.
 * HasSelection is recomputed whenever a file reports a selection change.
 */
using System;
using System.Linq;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Framework.UI.Collections;
using Unity;
using System.Windows;
using Common = Talrarel.Globals.Localization.Lang;
using Talrarel.Globals;

namespace Talrarel.UI.Views.DataDownload
{
    public class DataDownloadViewModel : ControlModelBase
    {
        private bool _hasSelection;
        private bool _isBusy;
        private double _operationProgressPercentage;
        private int _downloadingNumberOfFiles;
        private int _downloadingCurrentFile;
        private bool _isCanceling;

        public DataDownloadViewModel(IResolver resolver) : base(resolver)
        {
            // Construction needs AppContext.Connection.DeviceInfo to be available, because the
            // file list is read from it immediately.
            AppContext = Resolver.Resolve<AppContextModel>();
            // A snapshot taken at construction, so files that appear on the device later are not
            // added.
            Files = new NotifyItemsChangedObservableCollection<FileModel>(AppContext.Connection.DeviceInfo.NewFiles.Select(f => new FileModel(f)).OrderBy(f => f.DeviceFileInfo.CreationTime).ToList());
            Files.ItemChanged += (sender, e) =>
                {
                    // The helper decides which property names count, and on a match it scans every
                    // file, so HasSelection turns false once the last selected file is cleared.
                    if (GlobalUtilities.StringIsNullEmptyOrValue(e.PropertyName, "IsSelected"))
                    {
                        HasSelection = Files.Any(f => f.IsSelected);
                    }
                };
        }

        public AppContextModel AppContext { get; private set; }

        public NotifyItemsChangedObservableCollection<FileModel> Files { get; private set; }

        public bool HasSelection
        {
            get { return _hasSelection; }
            // Only the ItemChanged handler sets this, so the view cannot make it disagree with the
            // files.
            private set
            {
                if (_hasSelection == value) return;
                _hasSelection = value;
                NotifyPropertyChanged("HasSelection");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                NotifyPropertyChanged("IsBusy");
            }
        }

        public double OperationProgressPercentage
        {
            get { return _operationProgressPercentage; }
            set
            {
                // Exact double comparison means repeated identical progress reports raise no
                // notification.
                if (_operationProgressPercentage == value) return;
                _operationProgressPercentage = value;
                NotifyPropertyChanged("OperationProgressPercentage");
            }
        }

        public int DownloadingNumberOfFiles
        {
            get { return _downloadingNumberOfFiles; }
            set
            {
                if (_downloadingNumberOfFiles == value) return;
                _downloadingNumberOfFiles = value;
                NotifyPropertyChanged("DownloadingNumberOfFiles");
            }
        }

        public int DownloadingCurrentFile
        {
            get { return _downloadingCurrentFile; }
            set
            {
                if (_downloadingCurrentFile == value) return;
                _downloadingCurrentFile = value;
                NotifyPropertyChanged("DownloadingCurrentFile");
            }
        }

        /// <summary>
        /// Set by the Cancel button and reset to false at the start of each download or format.
        /// </summary>
        public bool IsCanceling
        {
            get { return _isCanceling; }
            set
            {
                if (_isCanceling == value) return;
                _isCanceling = value;
                NotifyPropertyChanged("IsCanceling");
            }
        }
    }
}
