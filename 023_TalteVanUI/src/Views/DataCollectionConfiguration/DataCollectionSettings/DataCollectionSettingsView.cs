/*
 * Builds a scrollable form for data-collection settings, keeps each control in step with a
 * DataCollectionSettingsViewModel, and validates and saves when the user goes back. The
 * constructor picks the sampling rates on offer, builds the controls, and only then creates the
 * view model. Each control's change callback writes its value into the view model, and
 * ViewModelPropertyChanged writes view-model values back into the controls. The back button
 * validates first, calls the save action only when CheckOriginalValuesChanged reports a change,
 * and then pops the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;
using TalteVan.Framework.Configuration;

namespace TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings
{
    public class DataCollectionSettingsView : ViewWithModelBase<DataCollectionSettingsViewModel>
    {
        private readonly Action _saveAction;
        
        public DataCollectionSettingsView(string backButton, Framework.Configuration.DataCollectionConfiguration configuration, Action saveAction) : base(Lang.HH_Configuration_DataCollection_Title)
        {
            _saveAction = saveAction;
            
            // Desktop builds offer the rates 1, 2, 4, 5 and 10, and other builds offer only 2.
            var samplingRates = GlobalConstants.IsRunningOnDesktop ? new List<double> { 1, 2, 4, 5, 10 } : new List<double> { 2 };
            // The configured rate is added when it is not already listed, so the combo box can
            // show it. For example, a configured 3 on a non-desktop build gives the list 2, 3, and
            // the combo box then appears because the list has more than one entry.
            if (!samplingRates.Contains(configuration.SamplingRate))
            {
                samplingRates.Add(configuration.SamplingRate);
            }
            
            // The controls are built before ViewModel is assigned. Their callbacks read ViewModel
            // only when they fire.
            InitializeComponent(backButton, samplingRates);
            
            ViewModel = new DataCollectionSettingsViewModel(configuration);
        }

        /// <summary>
        /// Each control is placed at the incrementer's current Y, and the incrementer is advanced
        /// afterwards. The sampling-rate combo box is created only for more than one rate, so
        /// _samplingRate can stay null. On a validation failure, the back button marks the failing
        /// control and stays on the view.
        /// </summary>
        public void InitializeComponent(string backButton, List<double> samplingRates)
        {
            var scrollBox = AddChild(new ScrollBox());
            var controlPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            
            FocusManager.Add(_averagingTime =scrollBox.AddChild(new TextBox(DataCollectionSettingsValidation.AveragingTime, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left, null,
                (a, b) =>
                {
                   ViewModel.AveragingTime = _averagingTime.Value; 
                })));
            controlPositionIncrementer.Increment();
            if (samplingRates.Count > 1)
            {
                FocusManager.Add(_samplingRate = scrollBox.AddChild(new ComboBox<double>(Lang.HH_Configuration_DataCollection_SamplingRate, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left,
                                    samplingRates.Select(sr => sr.ToString("R")), samplingRates, (a, b) =>
                {
                    ViewModel.SamplingRate = _samplingRate.SelectedKey;
                })));
                controlPositionIncrementer.Increment();
            }
            
            FocusManager.Add(_salinity = scrollBox.AddChild(new TextBox(DataCollectionSettingsValidation.Salinity, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left, null,
                (a, b) =>
                {
                   ViewModel.Salinity = _salinity.Value; 
                })));
            controlPositionIncrementer.Increment();
            
            FocusManager.Add(_temperature = scrollBox.AddChild(new TextBox(DataCollectionSettingsValidation.Temperature, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left, Lang.HH_Configuration_DataCollection_Measured,
                (a, b) =>
                {
                   ViewModel.Temperature = _temperature.Value; 
                })));
            controlPositionIncrementer.Increment();
            
            FocusManager.Add(_soundSpeed = scrollBox.AddChild(new TextBox(DataCollectionSettingsValidation.SoundSpeed, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left, Lang.HH_Configuration_DataCollection_Calculated,
                (a, b) =>
                {
                   ViewModel.SoundSpeed = _soundSpeed.Value; 
                })));
            controlPositionIncrementer.Increment();
            
            FocusManager.Add(_mountingCorrection = scrollBox.AddChild(new TextBox(DataCollectionSettingsValidation.MountingCorrection, controlPositionIncrementer.ControlY, ControlWithLabelConfiguration.Left, null,
                (a, b) =>
                {
                   ViewModel.MountingCorrection = _mountingCorrection.Value; 
                })));
            controlPositionIncrementer.Increment();
            
            LeftSoftButton = AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, (a, b) =>
            {
                var originalValuesChanged = CheckOriginalValuesChanged();
                var invalid = ViewModel.ValidateInput(originalValuesChanged);
                if (invalid != null)
                {
                    SetErrorControl(invalid);
                    return;
                }

                if (originalValuesChanged)
                {
                    _saveAction();
                }

                View.Navigator.PopView();
            }));
        }

        /// <summary>
        /// Each control is written only when its value differs from the view model's value, so no
        /// redundant write goes back into a control whose own edit just set that value.
        /// </summary>
        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (propertyName.IsNullOrValue(nameof(ViewModel.AveragingTime)))
            {
                if (_averagingTime.Value != ViewModel.AveragingTime)
                {
                    _averagingTime.Value = ViewModel.AveragingTime; 
                }
            }
            // This null check is needed because the combo box does not exist when a single
            // sampling rate was offered.
            if ((_samplingRate != null) && propertyName.IsNullOrValue(nameof(ViewModel.SamplingRate)))
            {
                if (_samplingRate.SelectedKey != ViewModel.SamplingRate)
                {
                    _samplingRate.SelectedKey = ViewModel.SamplingRate;
                }
            }
            if (propertyName.IsNullOrValue(nameof(ViewModel.Salinity)))
            {
                if (_salinity.Value != ViewModel.Salinity)
                {
                    _salinity.Value = ViewModel.Salinity;
                }
            }
            if (propertyName.IsNullOrValue(nameof(ViewModel.Temperature)))
            {
                if (_temperature.Value != ViewModel.Temperature)
                {
                    _temperature.Value = ViewModel.Temperature;
                }
            }
            if (propertyName.IsNullOrValue(nameof(ViewModel.SoundSpeed)))
            {
                if (_soundSpeed.Value != ViewModel.SoundSpeed)
                {
                    _soundSpeed.Value = ViewModel.SoundSpeed;
                }
            }
            if (propertyName.IsNullOrValue(nameof(ViewModel.MountingCorrection)))
            {
                if (_mountingCorrection.Value != ViewModel.MountingCorrection)
                {
                    _mountingCorrection.Value = ViewModel.MountingCorrection;
                }
            }
        }
        
        private TextBox _averagingTime;
        private ComboBox<double> _samplingRate;
        private TextBox _salinity;
        private TextBox _temperature;
        private TextBox _soundSpeed;
        private TextBox _mountingCorrection;
    }
}
