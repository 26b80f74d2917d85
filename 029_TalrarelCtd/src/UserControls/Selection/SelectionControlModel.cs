/*
 * View model holding a read-only observable list of the currently selected files. It also exposes
 * visibility flags for the chosen sample list type and the display units for conductivity,
 * temperature and pressure. The constructor fills the list from files already selected and
 * subscribes to FileListModel.SelectionChanged and the static AppSettings.SettingsUpdated.
 * Selection events add, remove or clear entries, and settings updates raise change notifications
 * for the visibility and unit properties. Dispose unsubscribes both handlers.
 */
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Framework.Units;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Talrarel.Framework.Ioc;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;

namespace Talrarel.Ctd.UserControls.Selection
{
    [Component]
    public sealed class SelectionControlModel : INotifyPropertyChanged, IDisposable
    {
        //
        // Fields...
        //

        private readonly ObservableCollection<FileModel> _files = new ObservableCollection<FileModel>();
        /// <summary>
        /// The last sample list type seen, used only to decide whether a settings update must raise
        /// visibility notifications. The visibility getters read AppSettings directly.
        /// </summary>
        private SampleListType _samplesListType;
        private IUnitOfMeasurement _conductivityUnit;
        private IUnitOfMeasurement _temperatureUnit;
        private IUnitOfMeasurement _pressureUnit;
        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool _disposed;

        //
        // Constructors...
        //

        public SelectionControlModel(FileListModel fileListModel)
        {
            //
            // Set fields...
            //

            FileListModel = fileListModel;
            // The field receives the current setting, and the chained assignment writes the same
            // value back to AppSettings.
            _samplesListType = AppSettings.ChartsSampleListType = AppSettings.ChartsSampleListType;
            _conductivityUnit = CtdConductivityMeasurement.Instance.DisplayUnit;
            _temperatureUnit = CtdTemperatureMeasurement.Instance.DisplayUnit;
            _pressureUnit = CtdPressureMeasurement.Instance.DisplayUnit;

            //
            // Populate observable collection...
            //

            foreach (var fileModel in FileListModel.Where(f => f.IsSelected))
            {
                // Only files selected at construction are added here, and the chart auto-load rule
                // is not applied to them. Later changes arrive through
                // FileListModelSelectionChanged.
                _files.Add(fileModel);
            }

            //
            // Create the readonly observable collection...
            //

            this.Files = new ReadOnlyObservableCollection<FileModel>(_files);

            //
            // Subscribe to events...
            //

            FileListModel.SelectionChanged += FileListModelSelectionChanged;
            // AppSettings.SettingsUpdated is static, so this subscription keeps the instance
            // reachable until Dispose removes it.
            AppSettings.SettingsUpdated += AppSettingsUpdated;

        }


        //
        // Properties...
        //

        public FileListModel FileListModel { get; private set; }
        public ReadOnlyObservableCollection<FileModel> Files { get; private set; }

        //
        // Binding...
        //

        public Visibility RawVisibility
        {
            get
            {
                // Of the five visibility properties, at most one is Visible: the one matching the
                // current setting. If the setting is none of the five types, all are Collapsed.
                if (AppSettings.ChartsSampleListType != SampleListType.Raw)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ProcessedVisibility
        {
            get
            {
                if (AppSettings.ChartsSampleListType != SampleListType.Processed)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility DownVisibility
        {
            get
            {
                if (AppSettings.ChartsSampleListType != SampleListType.DownOnly)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility UpVisibility
        {
            get
            {
                if (AppSettings.ChartsSampleListType != SampleListType.UpOnly)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility DownAndUpVisibility
        {
            get
            {
                if (AppSettings.ChartsSampleListType != SampleListType.DownAndUp)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public IUnitOfMeasurement ConductivityUnit
        {
            get
            {
                return _conductivityUnit;
            }

            // Raises PropertyChanged only when the reference changes, so AppSettingsUpdated can
            // assign on every settings update without redundant notifications.
            private set
            {
                if (_conductivityUnit != value)
                {
                    _conductivityUnit = value;
                    NotifyPropertyChanged("ConductivityUnit");
                }
            }
        }

        public IUnitOfMeasurement TemperatureUnit
        {
            get
            {
                return _temperatureUnit;
            }

            private set
            {
                if (_temperatureUnit != value)
                {
                    _temperatureUnit = value;
                    NotifyPropertyChanged("TemperatureUnit");
                }
            }
        }

        public IUnitOfMeasurement PressureUnit
        {
            get
            {
                return _pressureUnit;
            }

            private set
            {
                if (_pressureUnit != value)
                {
                    _pressureUnit = value;
                    NotifyPropertyChanged("PressureUnit");
                }
            }
        }

        //
        // Private methods...
        //

        private void FileListModelSelectionChanged(object sender, FileSelectionChangedEventArgs e)
        {
            // Change types other than these three are ignored.
            switch (e.SelectionChangeType)
            {
                case FileSelectionChangeType.SelectionCleared:
                    _files.Clear();
                    break;

                case FileSelectionChangeType.FileSelected:
                    _files.Add(e.FileModel);

                    // The count includes the file just added. With a limit of 3, the first three
                    // files selected get their charts turned on and the fourth does not. Files
                    // already in the list from construction count toward the limit.
                    if (_files.Count <= AppSettings.ChartsAutoLoadMaxNumber)
                    {
                        e.FileModel.IsChartDisplayed = true;
                    }

                    break;

                case FileSelectionChangeType.FileUnselected:
                    // Remove does nothing if the file is not in the list.
                    _files.Remove(e.FileModel);
                    break;
            }
        }

        void AppSettingsUpdated(object sender, EventArgs e)
        {

            // The five visibility notifications are raised only when the sample list type actually
            // changed.
            if (_samplesListType != AppSettings.ChartsSampleListType)
            {
                _samplesListType = AppSettings.ChartsSampleListType;
                NotifyPropertyChanged("ProcessedVisibility");
                NotifyPropertyChanged("DownVisibility");
                NotifyPropertyChanged("UpVisibility");
                NotifyPropertyChanged("DownAndUpVisibility");
                NotifyPropertyChanged("RawVisibility");
            }
            // Units are read again on every update; the private setters skip notifications for
            // unchanged values.
            ConductivityUnit = CtdConductivityMeasurement.Instance.DisplayUnit;
            TemperatureUnit = CtdTemperatureMeasurement.Instance.DisplayUnit;
            PressureUnit = CtdPressureMeasurement.Instance.DisplayUnit;
        }



        public void Dispose()
        {
            // Idempotent: only the first call unsubscribes.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            FileListModel.SelectionChanged -= FileListModelSelectionChanged;
            AppSettings.SettingsUpdated -= AppSettingsUpdated;

        }

        //
        // Property changed...
        //

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var onPropertyChanged = PropertyChanged;
            if (onPropertyChanged != null)
            {
                onPropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
