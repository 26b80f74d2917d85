/*
 * Code-behind for the settings window. It resolves a SettingsDialogModel through the IoC resolver,
 * forwards button and key events to it, and decides when the edited settings may be saved. The OK
 * handler checks the folder and validation state, warns about a baud-rate change while a
 * connection exists, then calls SaveSettings and closes. The close handler closes without saving,
 * so edits held only in the view model are discarded.
 */
namespace Talrarel.UI.Dialogs.Settings
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Interop;
	using Talrarel.BusinessLogic.Devices;
	using Talrarel.Framework.Ioc;
	using Talrarel.Framework.UI;
	using Talrarel.Framework.Units;
	using Talrarel.Globals;
	using Talrarel.Globals.Localization;
	using Talrarel.UI.UserControls;
	using Talrarel.UI.Utilities.Validation;
	using Talrarel.UI.Views.SystemConfiguration;

	// Interaction logic for SettingsDialog.xaml
	public sealed partial class SettingsDialog : MvvmWindow<SettingsDialogModel>
	{
		public SettingsDialog( IResolver resolver )
		{
			this.InitializeComponent();

			// Can't have instance delection in design time because an IoC container would not exist
			if( !DesignerProperties.GetIsInDesignMode( this ) )
			{
				// Set the view model
				this.ViewModel = resolver.Resolve<SettingsDialogModel>();
			}
		}

		private void CloseButtonClick( object sender, RoutedEventArgs e )
		{
			this.Close();
		}

		private void OkButtonClick( object sender, RoutedEventArgs e )
		{
			// When the language selection differs from the saved one, the folder and value checks
			// are skipped and the dialog goes straight on to the baud-rate warning and saving.
			if( !this.ViewModel.IsLanguageUpdated )
			{
				// A null folder also covers the case where the model's constructor dropped a
				// stored folder that no longer exists on disk.
				if( this.ViewModel.DownloadedFilesFolder == null || !Directory.Exists( this.ViewModel.DownloadedFilesFolder ) )
				{
					MessageBox.Show( this, Lang.Settings_SpecifyFolder, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation );
					return;
				}

				if( !this.ViewModel.CheckIsValid() )
				{
					MessageBox.Show( this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation );
					return;
				}
			}

			// This compares against the stored value before SaveSettings overwrites it; moved
			// after the save, the warning could never appear. It is informational only and does
			// not stop the save.
			if( this.ViewModel.ConnectionMaxBaudRate != AppSettings.ConnectionMaxBaudRate && this.ViewModel.AppContext.Connection != null )
			{
				MessageBox.Show( this, Lang.WarningMessage_ChangeMaximumBaudRate, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information );
			}

			this.ViewModel.SaveSettings();
			this.Close();
		}

		private void SelectDownloadedFilesFolder( object sender, RoutedEventArgs e )
		{
			// A null path means the browse dialog returned nothing, so the current folder and
			// HasChanges stay as they were.
			string path = WinFormsDependencies.ShowBrowseForFolderDialog( new WindowInteropHelper( this ), Lang.Settings_SelectFolder, this.ViewModel.DownloadedFilesFolder, true );
			if( path != null )
			{
				this.ViewModel.DownloadedFilesFolder = path;
			}
		}

		private void SetDefaultMetricUnits( object sender, RoutedEventArgs e )
		{
			this.SetDefaultUnits( 0 );
		}

		private void SetDefaultEnglishUnits( object sender, RoutedEventArgs e )
		{
			this.SetDefaultUnits( 10 );
		}

		/// <summary>
		/// Sets each of the eight unit properties to the entry with the given IqUnitId in that
		/// measurement type's list, e.g. 10 picks the id-10 entry of every list. First throws if a
		/// list has no such id, so each list must contain both 0 and 10. Each setter raises its own
		/// notification and marks HasChanges only when the unit actually differs.
		/// </summary>
		private void SetDefaultUnits( int unitsId )
		{
			this.ViewModel.UnitsDepth = LengthMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsVelocity = VelocityMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsFlow = FlowMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsVolume = VolumeMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsArea = AreaMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsTemperature = TemperatureMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsSoundSpeed = SoundSpeedMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
			this.ViewModel.UnitsPressure = PressureMeasurementType.Instance.IqUnits.Where( u => u.IqUnitId == unitsId ).First();
		}

		private void SetDefaultValues( object sender, RoutedEventArgs e )
		{
			this.ViewModel.SetDefaultGraphicslAndTabularSettings();
		}

		/// <summary>
		/// Typing in the box edits the ValidatedDouble directly rather than going through a model
		/// setter, so both key events report the edit to mark HasChanges.
		/// </summary>
		private void MaximumTimeDifference_KeyDown( object sender, KeyEventArgs e )
		{
			this.ViewModel.MaximumTimeDifferenceChanged();
		}

		private void MaximumTimeDifference_KeyUp( object sender, KeyEventArgs e )
		{
			this.ViewModel.MaximumTimeDifferenceChanged();
		}

		private void MaximumIdleTime_KeyDown( object sender, KeyEventArgs e )
		{
			this.ViewModel.MaximumIdleTimeChanged();
		}

		private void MaximumIdleTime_KeyUp( object sender, KeyEventArgs e )
		{
			this.ViewModel.MaximumIdleTimeChanged();
		}
	}
}
