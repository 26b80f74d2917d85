/*
 * Edits device-wide application settings on a handheld screen, with two-way binding to an
 * ApplicationSettingsViewModel. Each control's change callback writes its value into the view
 * model, and ViewModelPropertyChanged copies view model values back into the controls. The probe
 * offset and calibration period controls are shown only while the pressure sensor is enabled. The
 * back button validates the input before leaving, and restarts the application when the unit
 * system changed.
 */
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using System;
using System.Globalization;
using System.Threading;
using TalteVan.UI.Utilities;
using TalteVan.Units.MeasurementTypeImplementations;
using System.Linq;
using TalteVan.Framework;

namespace TalteVan.UI.Views.DeviceConfiguration.ApplicationSettings
{
    public class ApplicationSettingsView : ViewWithModelBase<ApplicationSettingsViewModel>
    {
        private ScrollBox _scrollBox;
        private ComboBox<UnitType> _unitsComboBox;
        private ComboBox<WadingRod> _wadingRod;
        private ComboBox<FileNamingConvention> _fileNamingConvention;
        private ComboBox<DataFoldersOrganization> _dataFoldersOrganization;
        private ComboBox<GpsMode> _gpsMode;
        /// <summary>
        /// Labels No and Yes map to false and true by their position in the two arrays.
        /// </summary>
        private ComboBox<bool> _usePressureSensor;
        private TextBox _probeOffsetFromWadingRodBottom;
        /// <summary>
        /// Keys come from FrameworkSettings.AirPressureCalibrationPeriodOptions, and the labels
        /// show each option in minutes.
        /// </summary>
        private ComboBox<TimeSpan> _airPressureCalibrationPeriod;

        public ApplicationSettingsView()
            : base(Lang.HH_ApplicationSettings_Title)
        {            
            // Controls are built before the view model is assigned, but their callbacks read
            // ViewModel only when a value changes.
            InitializeComponent();
            ViewModel = new ApplicationSettingsViewModel();
            
        }

        /// <summary>
        /// Controls stack top to bottom through the shared incrementer. ShowHidePressureSensor runs
        /// only after both optional controls exist. Calibration labels use invariant "0.#" minutes,
        /// so 90 seconds shows as 1.5 and 15 minutes as 15. The back button leaves only when
        /// ValidateInput returns null; otherwise SetErrorControl shows the error and the view stays
        /// open. A unit change counts only when some value changed. It pops the view, shows a
        /// restart notice for 3.5 seconds, sets UIConstants.RestartRequired and closes the
        /// application.
        /// </summary>
        public void InitializeComponent()
        {
            _scrollBox = AddChild(new ScrollBox());

            ControlPositionIncrementer controlYIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

            FocusManager.Add(_unitsComboBox = _scrollBox.AddChild(new ComboBox<UnitType>(Lang.HH_ApplicationSettings_Units + " (" + Lang.HH_Other_RestartRequired + ")", controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, (a, b) =>
            {
                ViewModel.Units = _unitsComboBox.SelectedKey;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_wadingRod = _scrollBox.AddChild(new ComboBox<WadingRod>(Lang.HH_ApplicationSettings_WadingRod, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, (a, b) =>
            {
                ViewModel.WadingRod = _wadingRod.SelectedKey;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_fileNamingConvention = _scrollBox.AddChild(new ComboBox<FileNamingConvention>(Lang.HH_ApplicationSettings_FileNamingConvention, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, (a, b) =>
            {
                ViewModel.FileNamingConvention = _fileNamingConvention.SelectedKey;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_dataFoldersOrganization = _scrollBox.AddChild(new ComboBox<DataFoldersOrganization>(Lang.HH_ApplicationSettings_DataFoldersOrganization, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, (a, b) =>
            {
                ViewModel.DataFoldersOrganization = _dataFoldersOrganization.SelectedKey;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_gpsMode = _scrollBox.AddChild(new ComboBox<GpsMode>(Lang.HH_ApplicationSettings_GpsMode, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, (a, b) =>
            {
                ViewModel.GpsMode = _gpsMode.SelectedKey;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_usePressureSensor = _scrollBox.AddChild(new ComboBox<bool>(Lang.HH_ApplicationSettings_UsePressureSensor, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, new[] { Lang.SS_Common_No, Lang.SS_Common_Yes }, new bool[] { false, true }, (a, b) =>
            {
                ViewModel.UsePressureSensor = _usePressureSensor.SelectedKey;
                ShowHidePressureSensor();

            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_probeOffsetFromWadingRodBottom = _scrollBox.AddChild(new TextBox(ApplicationSettingsValidation.ProbeOffsetFromWadingRodBottom, controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) =>
            {
                ViewModel.ProbeOffsetFromWadingRodBottom = _probeOffsetFromWadingRodBottom.Value;
            })));

            controlYIncrementer.Increment();

            FocusManager.Add(_airPressureCalibrationPeriod = _scrollBox.AddChild(new ComboBox<TimeSpan>(Lang.HH_ApplicationSettings_AirPressureCalibrationPeriod + " (" + TimeSpanMeasurementType.MinuteUnit.Abbreviation + ")", controlYIncrementer.ControlY, ControlWithLabelConfiguration.Left, FrameworkSettings.AirPressureCalibrationPeriodOptions.Select(m => m.TotalMinutes.ToString("0.#", NumberFormatInfo.InvariantInfo)), FrameworkSettings.AirPressureCalibrationPeriodOptions, (a, b) =>
            {
                ViewModel.AirPressureCalibrationPeriod = _airPressureCalibrationPeriod.SelectedKey;

            })));

            controlYIncrementer.Increment();

            ShowHidePressureSensor();

            LeftSoftButton = AddChild(new Button(Lang.HH_DeviceConfiguration_BackButton, ButtonType.SoftLeftWithArrow, (a, b) =>
            {
                var isChanged = CheckOriginalValuesChanged();

                var isUnitChanged = isChanged && _unitsComboBox.CheckOriginalValuesChanged();

                var result = ViewModel.ValidateInput(isChanged);

                if (result != null)
                {
                    SetErrorControl(result);
                    return;
                }

                Navigator.PopView();

                if (isUnitChanged)
                {
                    Navigator.PushPopupView(new MessageBox(Lang.SS_Common_RestartNeeded, Lang.SS_Common_Restart, MessageBoxButtonType.None, MessageBoxButtonType.None));

                    Thread.Sleep(3500);

                    UIConstants.RestartRequired = true;

                    GlobalUtilities.CloseApplication();
                }
            }));
        }

        /// <summary>
        /// Keeps visibility, focus registration and scroll box membership of both optional controls
        /// in step with the pressure sensor choice. The IsVisible checks mean repeated calls never
        /// add a control twice or remove one that is absent. Both controls were the last ones
        /// added, so re-adding them appends them in their original order.
        /// </summary>
        private void ShowHidePressureSensor()
        {
            if (_usePressureSensor.SelectedKey && !_probeOffsetFromWadingRodBottom.IsVisible)
            {
                _probeOffsetFromWadingRodBottom.IsVisible = true;
                FocusManager.Add(_probeOffsetFromWadingRodBottom);
                _scrollBox.AddChild(_probeOffsetFromWadingRodBottom);
            }                
            else if (!_usePressureSensor.SelectedKey && _probeOffsetFromWadingRodBottom.IsVisible)
            {
                _probeOffsetFromWadingRodBottom.IsVisible = false;
                FocusManager.Remove(_probeOffsetFromWadingRodBottom);
                _scrollBox.RemoveChild(_probeOffsetFromWadingRodBottom);
            }

            if (_usePressureSensor.SelectedKey && !_airPressureCalibrationPeriod.IsVisible)
            {
                _airPressureCalibrationPeriod.IsVisible = true;
                FocusManager.Add(_airPressureCalibrationPeriod);
                _scrollBox.AddChild(_airPressureCalibrationPeriod);
            }                
            else if (!_usePressureSensor.SelectedKey && _airPressureCalibrationPeriod.IsVisible)
            {
                _airPressureCalibrationPeriod.IsVisible = false;
                FocusManager.Remove(_airPressureCalibrationPeriod);
                _scrollBox.RemoveChild(_airPressureCalibrationPeriod);
            }
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Each block runs when IsNullOrValue accepts the name for its property, and it writes
            // the control only when the control differs from the view model.
            if (propertyName.IsNullOrValue(nameof(ViewModel.Units)))
            {
                if (_unitsComboBox.SelectedKey != ViewModel.Units)
                {
                    _unitsComboBox.SelectedKey = ViewModel.Units;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.WadingRod)))
            {
                if (_wadingRod.SelectedKey != ViewModel.WadingRod)
                {
                    _wadingRod.SelectedKey = ViewModel.WadingRod;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.FileNamingConvention)))
            {
                if (_fileNamingConvention.SelectedKey != ViewModel.FileNamingConvention)
                {
                    _fileNamingConvention.SelectedKey = ViewModel.FileNamingConvention;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.DataFoldersOrganization)))
            {
                if (_dataFoldersOrganization.SelectedKey != ViewModel.DataFoldersOrganization)
                {
                    _dataFoldersOrganization.SelectedKey = ViewModel.DataFoldersOrganization;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.GpsMode)))
            {
                if (_gpsMode.SelectedKey != ViewModel.GpsMode)
                {
                    _gpsMode.SelectedKey = ViewModel.GpsMode;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.UsePressureSensor)))
            {
                if (_usePressureSensor.SelectedKey != ViewModel.UsePressureSensor)
                {
                    _usePressureSensor.SelectedKey = ViewModel.UsePressureSensor;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.ProbeOffsetFromWadingRodBottom)))
            {
                if (_probeOffsetFromWadingRodBottom.Value != ViewModel.ProbeOffsetFromWadingRodBottom)
                {
                    _probeOffsetFromWadingRodBottom.Value = ViewModel.ProbeOffsetFromWadingRodBottom;
                }
            }

            if (propertyName.IsNullOrValue(nameof(ViewModel.AirPressureCalibrationPeriod)))
            {
                if (_airPressureCalibrationPeriod.SelectedKey != ViewModel.AirPressureCalibrationPeriod)
                {
                    _airPressureCalibrationPeriod.SelectedKey = ViewModel.AirPressureCalibrationPeriod;
                }
            }
        }
    }
}
