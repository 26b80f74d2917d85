/*
 * Dialog code-behind that edits the deployment schedule stored in the system configuration view
 * model's device configuration. The OK handler first runs the view model's validation and checks
 * that the six start fields form a real date. It warns on short sampling, then copies the
 * sampling, file and battery settings, the two flags and the UTC start time into the shared
 * DeviceConfiguration. Finally it asks the system configuration view model to save.
 */
using System;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
	public sealed partial class DataCollectionScheduleEditor : MvvmWindow<DataCollectionScheduleEditorModel>
	{
		public DataCollectionScheduleEditor(SystemConfigurationViewModel systemConfigurationViewModel)
		{
			this.InitializeComponent();
			this.ViewModel = new DataCollectionScheduleEditorModel(systemConfigurationViewModel);
		}

        private void OkButtonClickOk(object sender, RoutedEventArgs e)
		{
            if (!this.ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Building the DateTime here only tests the fields: the constructor throws for
            // out-of-range combinations such as day 31 with month 4, so that input is reported and
            // the dialog stays open.
            try
            {
                var date = new DateTime(this.ViewModel.StartDateYear.Value, this.ViewModel.StartDateMonth.Value, this.ViewModel.StartDateDay.Value, 
                    this.ViewModel.StartTimeHour.Value, this.ViewModel.StartTimeMinute.Value, this.ViewModel.StartTimeSecond.Value, DateTimeKind.Utc);
            }
            catch (Exception)
            {
                MessageBox.Show(this, Lang.Common_NotAValidDate, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A value below 10 for either sample duration or sample interval only warns; once the
            // message box is dismissed the save still goes ahead.
            if (this.ViewModel.SampleDuration.Value < 10 || this.ViewModel.SampleInterval.Value < 10)
            {
                MessageBox.Show(this, Lang.WarningMessage_FastSamplingEnabled, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

		    // The window closes before the configuration is written, so any error reported by the
		    // handler below appears after the dialog has gone.
		    this.Close();

		    try
		    {
                DeviceConfiguration deviceConfiguration = this.ViewModel.SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;
                deviceConfiguration.SampleDuration = this.ViewModel.SampleDuration.Value;
                deviceConfiguration.SampleInterval = this.ViewModel.SampleInterval.Value;
                deviceConfiguration.MaxFileSize = this.ViewModel.MaxFileSize.Value;
                // A NaN battery voltage or capacity is stored as 0 rather than copied through.
                deviceConfiguration.BatteryVoltage = double.IsNaN(this.ViewModel.BatteryVoltage.Value) ? 0 : this.ViewModel.BatteryVoltage.Value;
                deviceConfiguration.BatteryCapacity = double.IsNaN(this.ViewModel.BatteryCapacity.Value) ? 0 : this.ViewModel.BatteryCapacity.Value;
                deviceConfiguration.RecordAdpFile = this.ViewModel.RecordAdpFile;
                deviceConfiguration.AlignSampleToHour = this.ViewModel.AlignSampleToHour;
                // Rebuilt from the same six fields that passed the check above, so this cannot
                // throw for the date, and it is marked as UTC.
                deviceConfiguration.DeployStartingDateTime = new DateTime(this.ViewModel.StartDateYear.Value, this.ViewModel.StartDateMonth.Value, this.ViewModel.StartDateDay.Value,
                    this.ViewModel.StartTimeHour.Value, this.ViewModel.StartTimeMinute.Value, this.ViewModel.StartTimeSecond.Value, DateTimeKind.Utc);
                // Marks the standard settings as edited on the shared configuration object before
                // the save call.
                deviceConfiguration.StandardSettingsChanged = true;

                this.ViewModel.Resolver.Resolve<MainWindow>();
                this.ViewModel.SystemConfigurationViewModel.SaveChanges();
            }
            catch (Exception exception)
		    {
                // Exceptions the common handler recognises are absorbed here; any other exception
                // is rethrown to the caller.
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, exception))
                {
                    throw;
                }
		    }
		}

		private void CloseButtonClickClose(object sender, RoutedEventArgs e)
		{
            this.Close();
		}
	}
}
