/*
 * Each handler finds the device that a control belongs to through the control's DataContext, asks
 * the user to confirm where an action is destructive, and then hands the device to a view model
 * method that does the work. Dragging a single .ini file onto a device programs its configuration.
 * The same acceptance check gates both the drag-over and the drop. A "more" toggle button and its
 * popup stay checked while the mouse is over either one.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Talrarel.Ctd.Devices;
using Talrarel.Framework.UI;
using Microsoft.Win32;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.UserControls.Devices
{
	public sealed partial class DevicesControl : MvvmUserControl<DevicesControlModel>
	{
		public DevicesControl()
		{
			InitializeComponent();
		}

		private void DownloadFiles( Object sender, RoutedEventArgs e )
		{
			// The device comes from e.Source's DataContext, not from sender. The direct cast
			// throws if that context is some other type.
			DeviceModel device = (DeviceModel) ( (FrameworkElement) e.Source ).DataContext;
			ViewModel.DownloadNewFiles( device );
		}

		private void RefreshInfo( Object sender, RoutedEventArgs e )
		{
			DeviceModel model = (DeviceModel) ( (FrameworkElement) e.Source ).DataContext;
			ViewModel.RefreshInfo( model );
		}

		private void FormatMemory( Object sender, RoutedEventArgs e )
		{
			DeviceModel model = (DeviceModel) ( (Button) e.Source ).DataContext;
			// Cancel is the default button, and closing the box also yields Cancel, so only an
			// explicit OK continues.
			if( MessageBox.Show( Window.GetWindow( this ), Lang.Devices_Message_ThisWillDeleteAllFilesOnDevice + " " + model.SerialNumber + ". " + Lang.Common_Message_DoYouWantToContinue, "CastAway™-CTD", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel ) == MessageBoxResult.Cancel ) {
				return;
			}
			// A second warning appears only when the device still reports files that have not been
			// downloaded, that is, when NewFilesCount is above zero.
			if( model.DeviceStatus.NewFilesCount > 0 && MessageBoxResult.Cancel == MessageBox.Show( Window.GetWindow( this ), "Not all files on the device have been downloaded and they will be lost. Do you want to continue with the device memory format?", "CastAway™-CTD", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel ) ) {
				return;
			}
			// An inactive device only triggers a warning. The format request is still passed to
			// the view model afterwards.
			if( model.IsActive == false ) {
				MessageBox.Show( Window.GetWindow( this ), Lang.Devices_Message_DeviceWentOffline, "CastAway™-CTD", MessageBoxButton.OK, MessageBoxImage.Warning );
			}
			ViewModel.FormatMemory( model );
		}

		private void CancelOperation( Object sender, RoutedEventArgs e )
		{
			DeviceModel device = (DeviceModel) ( (Button) e.Source ).DataContext;
			ViewModel.CancelOperation( device );
		}

		private void FileDragOver( Object sender, DragEventArgs e )
		{
			// The Copy effect is set only for a file that DragDropFileGetFilePath accepts.
			// Otherwise the event is left unhandled and the default effect stands.
			String file = DragDropFileGetFilePath( sender, e.Data );
			if( String.IsNullOrEmpty( file ) == false ) {
				e.Effects = DragDropEffects.Copy;
				e.Handled = true;
			}
		}

		private void FileDrop( Object sender, DragEventArgs e )
		{
			String file = DragDropFileGetFilePath( sender, e.Data );
			if( String.IsNullOrEmpty( file ) == false ) {
				FrameworkElement element = (FrameworkElement) sender;
				DeviceModel model = (DeviceModel) element.DataContext;
				// The file is programmed only on OK, but the drop is marked handled whether the
				// user confirms or cancels.
				if( MessageBox.Show( Window.GetWindow( element ), "Device '" + model.SerialNumber + "' will be programmed with configuration file '" + Path.GetFileName( file ) + "'. Continue?", "Program INI file", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel ) == MessageBoxResult.OK ) {
					ViewModel.ProgramConfigurationFile( model, file );
				}
				e.Handled = true;
			}
		}

		/// <summary>
		/// Returns the path of a droppable configuration file, or null. The sender must be an
		/// element bound to a DeviceModel that is active, not busy and not communication-disabled.
		/// The data must hold exactly one file with an .ini extension in any letter case. Dropping
		/// two files, or one .txt file, returns null.
		/// </summary>
		private static String DragDropFileGetFilePath( Object sender, IDataObject data )
		{
			FrameworkElement element = sender as FrameworkElement;
			if( element == null )
				return null;
			DeviceModel model = element.DataContext as DeviceModel;
			if( model == null )
				return null;
			if( model.IsCommunicationDisabled || model.IsActive == false || model.IsBusy )
				return null;
			if( data.GetDataPresent( DataFormats.FileDrop, true ) == false )
				return null;
			String[] files = data.GetData( DataFormats.FileDrop, true ) as String[];
			if( files == null )
				return null;
			if( files.Length != 1 )
				return null;
			String file = files[ 0 ];
			// ToLowerInvariant turns the extension of "SETUP.INI" into ".ini", so it matches as
			// well.
			if( Path.GetExtension( file ).ToLowerInvariant() != ".ini" )
				return null;
			return file;
		}

		private void CancelDeviceConfigurationChanges( Object sender, RoutedEventArgs e )
		{
			DeviceModel model = (DeviceModel) ( (Button) e.Source ).DataContext;
			// Discarding edits only clears the configuration model's variables. Unlike saving, it
			// makes no view model call.
			model.DeviceConfigurationModel.ClearVariables();
		}

		private void SaveDeviceConfigurationChanges( Object sender, RoutedEventArgs e )
		{
			DeviceModel deviceModel = (DeviceModel) ( (Button) e.Source ).DataContext;
			ViewModel.SaveConfigurationChanges( deviceModel );
		}

		private void UpgradeFirmware( Object sender, RoutedEventArgs e )
		{
			Button button = (Button) sender;
			// The toggle is looked up by name in the button's namescope and unchecked before any
			// dialog appears.
			ToggleButton moreButton = (ToggleButton) button.FindName( "_deviceButtonMore" );
			moreButton.IsChecked = false;
			FrameworkElement element = (FrameworkElement) sender;
			DeviceModel deviceModel = (DeviceModel) element.DataContext;
			DeviceStatusImmutable status = deviceModel.DeviceStatus;
			// Without a status the action stops silently, because the version and file count used
			// below come from it.
			if( status == null )
				return;
			// The firmware version is shown divided by 100 with invariant formatting, so 250 shows
			// as "2.5" and 123 as "1.23". A version of zero or below shows "?".
			if( MessageBoxResult.Yes != MessageBox.Show( Window.GetWindow( element ), Lang.Devices_Message_CurrentFirmwareVersion + " " + ( status.FirmwareVersion > 0 ? ( (Double) status.FirmwareVersion / 100 ).ToString( NumberFormatInfo.InvariantInfo ) : "?" ) + "\r\n" + Lang.Devices_Message_DoYouWantToUpgradeTheFirmware, "CastAway™-CTD", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No ) ) {
				return;
			}
			// This extra warning counts all files on the device, not just new ones, and appears
			// only when that count is above zero.
			if( status.FilesCount > 0 ) {
				if( MessageBoxResult.OK != MessageBox.Show( Window.GetWindow( element ), Lang.Devices_Message_UpgradeWarning + "\r\n\r\n" + Lang.Devices_Message_UpgradeWarningFormatRecommended + "\r\n\r\n" + Lang.Common_Message_DoYouWantToContinue, "CastAway™-CTD", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel ) ) {
					return;
				}
			}
			OpenFileDialog dialog = new OpenFileDialog {
				Filter = Lang.Common_CastAwayFirmwareFiles + " (*.ctdfw)|*.ctdfw",
				Title = Lang.Common_SelectFirmwareFile,
				Multiselect = false,
				CheckFileExists = true,
				CheckPathExists = true
			};
			// ShowDialog returns a nullable bool. Comparing it with false stops only on an
			// explicit false, which is what a cancelled dialog returns.
			if( dialog.ShowDialog( Window.GetWindow( element ) ) == false )
				return;
			if( MessageBoxResult.OK == MessageBox.Show( Window.GetWindow( element ), Lang.Devices_Message_FirmwareUpgradeInfo + "\r\n\r\n  " + Lang.Common_Device + ": " + deviceModel.SerialNumber + "\r\n  " + Lang.Common_FileName + ": " + Path.GetFileName( dialog.FileName ) + "\r\n\r\n" + Lang.Common_Message_DoYouWantToContinue, "CastAway™-CTD", MessageBoxButton.OKCancel, MessageBoxImage.Question, MessageBoxResult.Cancel ) ) {
				ViewModel.UpgradeFirmware( deviceModel, dialog.FileName );
			}
		}

		private void DeviceButtonMoreMouseLeave( Object sender, MouseEventArgs e )
		{
			ToggleButton moreButton = (ToggleButton) sender;
			Popup popup = (Popup) moreButton.FindName( "_devicePopupMore" );
			// Leaving the button keeps the toggle checked if the pointer has moved onto the popup.
			// The popup's handler does the reverse, so the toggle unchecks only when the mouse is
			// over neither.
			moreButton.IsChecked = moreButton.IsMouseOver || popup.IsMouseOver;
		}

		private void DevicePopupMoreMouseLeave( Object sender, MouseEventArgs e )
		{
			Popup popup = (Popup) sender;
			ToggleButton moreButton = (ToggleButton) popup.FindName( "_deviceButtonMore" );
			moreButton.IsChecked = moreButton.IsMouseOver || popup.IsMouseOver;
		}

		private void ResetFactoryDefaults( Object sender, RoutedEventArgs e )
		{
			Button button = (Button) sender;
			ToggleButton moreButton = (ToggleButton) button.FindName( "_deviceButtonMore" );
			moreButton.IsChecked = false;
			FrameworkElement element = (FrameworkElement) sender;
			DeviceModel deviceModel = (DeviceModel) element.DataContext;
			DeviceStatusImmutable status = deviceModel.DeviceStatus;
			if( status == null )
				return;
			// Factory reset follows the firmware upgrade pattern: uncheck the more toggle, require
			// a status, then ask Yes/No with No as the default.
			if( MessageBoxResult.Yes != MessageBox.Show( Window.GetWindow( element ), Lang.Devices_Message_DoYouWantToResetFactoryDefaults, "CastAway™-CTD", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No ) ) {
				return;
			}
			ViewModel.ResetFactoryDefaults( deviceModel );
		}
	}
}
