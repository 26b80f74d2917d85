using System;
using System.Windows;
using Unity;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// Window for editing the water temperature, salinity and sound speed settings
    /// in the System Configuration Editor View
    /// </summary>
    public sealed partial class TemperatureSalinityEditor
    {
        /// <summary>
        /// Constructor for the <see cref="TemperatureSalinityEditor"/> window.
        /// </summary>
        /// <param name="systemConfigurationViewModel">The system configuration being edited</param>
        public TemperatureSalinityEditor(ISystemConfigurationEditorViewModel systemConfigurationViewModel)
        {
            // InitializeComponent runs first, and the view model is then assigned to the window.
            InitializeComponent();
            ViewModel = new TemperatureSalinityEditorModel(systemConfigurationViewModel);
        }

        /// <summary>
        /// Click event handler for the ok button
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // On invalid input the window stays open and nothing is written to the configuration.
            if (!ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            Close();
            try
            {
                var deviceConfiguration = ViewModel.SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;

                // Set new values from the View Model
                deviceConfiguration.WaterSalinity = ViewModel.WaterSalinity.Value;
                deviceConfiguration.WaterTemperatureMode = ViewModel.WaterTemperatureMode;
                // The editor shows temperature in the display unit, while the configuration stores
                // it in the base unit.
                deviceConfiguration.WaterTemperature = PresentationConstants.TemperatureUnit.ConvertToBaseUnit(ViewModel.WaterUserTemperature.Value);
                deviceConfiguration.WaterSoundSpeedMode = ViewModel.WaterSoundSpeedMode;
                deviceConfiguration.FlowSettingsConfiguration.UseIceDetection = ViewModel.IsIceDetectionEnabled;
                if (ViewModel.WaterSoundSpeedMode == IqSoundSpeedMode.Computed)
                {
                    // if the mode is calculated the fixed value needs to be set to zero
                    deviceConfiguration.WaterSoundSpeed = 0;
                }
                else
                {
                    // The cast truncates, so 1480.9 in base units is stored as 1480.
                    deviceConfiguration.WaterSoundSpeed = (int)PresentationConstants.VelocityUnit.ConvertToBaseUnit(ViewModel.WaterFixedSoundSpeed.Value);
                }

                // This flag is set before SaveChanges so the save sees the standard settings as
                // changed.
                deviceConfiguration.StandardSettingsChanged = true;

                ViewModel.Resolver.Resolve<MainWindow>();

                ViewModel.SystemConfigurationViewModel.SaveChanges();
            }
            catch (Exception ex)
            {
                // Exceptions that the helper reports are absorbed. Any others are rethrown with
                // their original stack trace.
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Close button handler for the temperature and salinity editor
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
