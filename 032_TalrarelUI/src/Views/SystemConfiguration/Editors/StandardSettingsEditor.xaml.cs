/*
 * Code-behind for the standard settings window, which validates the view model and writes its
 * values into the snapshot's device configuration on OK. Invalid input keeps the window open. A
 * short sampling period only produces a warning. After closing, the values are copied and the
 * configuration view model is asked to save, and any exception the common handler does not accept
 * is rethrown.
 */
using System;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    public sealed partial class StandardSettingsEditor : MvvmWindow<StandardSettingsEditorModel>
    {
        public StandardSettingsEditor(SystemConfigurationViewModel systemConfigurationViewModel)
        {
            InitializeComponent();
            ViewModel = new StandardSettingsEditorModel(systemConfigurationViewModel);
        }
        
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Returns before anything is closed or written, so the user can correct the fields in
            // place.
            if (!ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A duration or interval below 10 only warns; the save continues after the message is
            // dismissed.
            if (ViewModel.SampleDuration.Value < 10 || ViewModel.SampleInterval.Value < 10)
                MessageBox.Show(this, Lang.WarningMessage_FastSamplingEnabled, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);

            // The window closes before the values are copied, so failures from the copy or the
            // save are reported with the window already closed.
            Close();
            try
            {
                var deviceConfiguration = ViewModel.SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;
                deviceConfiguration.FileName = ViewModel.FileName.Value;
                deviceConfiguration.SiteName = ViewModel.SiteName.Value;
                deviceConfiguration.OperatorName = ViewModel.OperatorName.Value;
                deviceConfiguration.Comments = ViewModel.Comments.Value;
                deviceConfiguration.WaterSalinity = ViewModel.WaterSalinity.Value;
                deviceConfiguration.SampleDuration = ViewModel.SampleDuration.Value;
                deviceConfiguration.SampleInterval = ViewModel.SampleInterval.Value;
                deviceConfiguration.MaxFileSize = ViewModel.MaxFileSize.Value;
                // NaN from an empty or unparsed battery field is stored as 0, not NaN; battery
                // capacity below follows the same rule.
                deviceConfiguration.BatteryVoltage = double.IsNaN(ViewModel.BatteryVoltage.Value) ? 0 : ViewModel.BatteryVoltage.Value;
                deviceConfiguration.BatteryCapacity = double.IsNaN(ViewModel.BatteryCapacity.Value) ? 0 : ViewModel.BatteryCapacity.Value;
                deviceConfiguration.RecordAdpFile = ViewModel.RecordAdpFile;
                deviceConfiguration.AlignSampleToHour = ViewModel.AlignSampleToHour;
                deviceConfiguration.StandardSettingsChanged = true;
                ViewModel.Resolver.Resolve<MainWindow>();
                ViewModel.SystemConfigurationViewModel.SaveChanges();
            }
            catch (Exception exception)
            {
                // Exceptions the common handler reports are swallowed here; any other type
                // propagates to the caller of the click handler.
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, exception))
                    throw;
            }
        }
    }
}
