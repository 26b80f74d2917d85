/*
 * View model for the charts ribbon group that reads and writes chart options kept in AppSettings
 * and raises PropertyChanged so bound controls refresh. Sample list type, auto-fit and
 * show-samples are stored only in AppSettings, while service mode is cached in a field and
 * refreshed when AppSettings raises SettingsUpdated. The five IsChecked properties are derived
 * from SampleListType, so every change to it announces all six names together. The constructor
 * subscribes to SettingsUpdated, and that subscription stays in place until Dispose removes it.
 */
using System;
using System.ComponentModel;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Settings;
using Talrarel.Framework.Ioc;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Ribbon.Charts
{
    /// <summary>
    /// View model of the charts ribbon group
    /// </summary>
    [Component]
    public sealed class ChartsRibbonGroupModel : INotifyPropertyChanged, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Cached copy of AppSettings.IsServiceModeEnabled, set in the constructor and updated by
        /// AppSettingsUpdated, so the property can tell whether the value really changed before
        /// notifying.
        /// </summary>
        private bool _isServiceModeEnabled;
        /// <summary>
        /// Guards Dispose so the handler is removed at most once; repeated calls do nothing.
        /// </summary>
        private bool _isDisposed;

        #endregion

        #region Public Methods

        public ChartsRibbonGroupModel()
        {
            _isServiceModeEnabled = AppSettings.IsServiceModeEnabled;

            AppSettings.SettingsUpdated += AppSettingsUpdated;
        }

        #endregion

        #region Public Properties


        public string GraphTypeDropDownLabel
        {
            // The localized text is passed through RibbonDropDownLabelAdjuster on every get;
            // nothing is cached and no change notification is raised for this label.
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.Common_GraphType); }
        }

        /// <summary>
        /// Graph display type
        /// </summary>
        public SampleListType SampleListType
        {
            get { return AppSettings.ChartsSampleListType; }
            set
            {
                // Writing and notifying only on a real change keeps bound controls from refreshing
                // needlessly.
                if (AppSettings.ChartsSampleListType != value)
                {
                    AppSettings.ChartsSampleListType = value;
                    NotifySampleListTypeChanged();
                }
            }
        }

        /// <summary>
        /// The setter ignores its value; the state follows SampleListType alone, and its changes
        /// are announced by NotifySampleListTypeChanged.
        /// </summary>
        public bool SampleListTypeDownIsChecked
        {
            get { return SampleListType == SampleListType.DownOnly; }
            set {}
        }

        public bool SampleListTypeUpIsChecked
        {
            get { return SampleListType == SampleListType.UpOnly; }
            set {}
        }

        public bool SampleListTypeDownAndUpIsChecked
        {
            get { return SampleListType == SampleListType.DownAndUp; }
            set {}
        }

        public bool SampleListTypeProcessedIsChecked
        {
            get { return SampleListType == SampleListType.Processed; }
            set {}
        }

        public bool SampleListTypeRawIsChecked
        {
            get { return SampleListType == SampleListType.Raw; }
            set {}
        }

        /// <summary>
        /// Stored directly in AppSettings with no local copy; the notification names the property
        /// as a string literal, so renaming the property means updating that literal too.
        /// </summary>
        public bool IsAutoFitChartEnabled
        {
            get { return AppSettings.ChartsIsAutoFitChartEnabled; }
            set
            {
                if (AppSettings.ChartsIsAutoFitChartEnabled != value)
                {
                    AppSettings.ChartsIsAutoFitChartEnabled = value;
                    NotifyPropertyChanged("IsAutoFitChartEnabled");
                }
            }
        }

        public bool IsShowSamplesEnabled
        {
            get { return AppSettings.ChartsIsShowSamplesEnabled; }
            set
            {
                if (AppSettings.ChartsIsShowSamplesEnabled != value)
                {
                    AppSettings.ChartsIsShowSamplesEnabled = value;
                    NotifyPropertyChanged("IsShowSamplesEnabled");
                }
            }
        }

        public bool IsServiceModeEnabled
        {
            get { return _isServiceModeEnabled; }
            // Private setter: after the constructor, only AppSettingsUpdated changes this value.
            private set
            {
                if (_isServiceModeEnabled != value)
                {
                    _isServiceModeEnabled = value;
                    NotifyPropertyChanged("IsServiceModeEnabled");
                }
            }
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Runs on any settings update; the sample list type is re-announced unconditionally
        /// because no previous value is compared, so bindings re-read it even when it did not
        /// change.
        /// </summary>
        private void AppSettingsUpdated(object sender, EventArgs e)
        {
            IsServiceModeEnabled = AppSettings.IsServiceModeEnabled;
            NotifySampleListTypeChanged();
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Occurs when the value of a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="name">The name.</param>
        void NotifyPropertyChanged(string name)
        {
            // Copying the delegate to a local means a subscriber detaching between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Raises SampleListType plus all five derived IsChecked names; a new sample list option
        /// needs its IsChecked property added here as well.
        /// </summary>
        private void NotifySampleListTypeChanged()
        {
            NotifyPropertyChanged("SampleListType");
            NotifyPropertyChanged("SampleListTypeDownIsChecked");
            NotifyPropertyChanged("SampleListTypeUpIsChecked");
            NotifyPropertyChanged("SampleListTypeDownAndUpIsChecked");
            NotifyPropertyChanged("SampleListTypeProcessedIsChecked");
            NotifyPropertyChanged("SampleListTypeRawIsChecked");
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            if (!_isDisposed)
            {
                _isDisposed = true;

                // Removes the handler added in the constructor; after this the instance no longer
                // follows settings updates.
                AppSettings.SettingsUpdated -= AppSettingsUpdated;
            }
        }

        #endregion
    }
}
