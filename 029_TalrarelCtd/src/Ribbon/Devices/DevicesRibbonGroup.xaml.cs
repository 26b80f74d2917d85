/*
 * Code-behind for the devices ribbon group that handles add and remove clicks by calling its view
 * model and reporting results with message boxes. Adding shows a success message and clears the
 * entered serial number only when AddNewDevice returns true. Removing first asks for confirmation
 * naming the chosen serial number, and calls RemoveDevice only on OK. The remove command can
 * execute only while the view model lists at least one device.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Ribbon.Devices
{
    /// <summary>
    /// Interaction logic for DevicesRibbonGroup.xaml
    /// </summary>
    public sealed partial class DevicesRibbonGroup : MvvmRibbonGroup<DevicesRibbonGroupModel>
    {
        #region Public Methods

        public DevicesRibbonGroup()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Event Handlers

        private void AddDeviceClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.AddNewDevice())
            {
                MessageBox.Show(Window.GetWindow(this),
                                Lang.Devices_Message_NewDeviceAddedSuccessfully,
                                "CastAway™-CTD",
                                MessageBoxButton.OK,
                                MessageBoxImage.Information);

                // Clearing happens only after success, so a failed add leaves the typed serial
                // number in place.
                ViewModel.NewDeviceSerialNumber = string.Empty;
            }
        }

        private void RemoveDeviceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ViewModel.Devices.Count > 0);
        }

        private void RemoveDeviceClick(object sender, RoutedEventArgs e)
        {
            // With no serial number chosen for removal, the click does nothing and no dialog
            // appears.
            if (!string.IsNullOrEmpty(ViewModel.RemoveDeviceSerialNumber))
            {
                // Cancel is the default result, so only an explicit OK removes the device.
                if (MessageBoxResult.OK ==
                    MessageBox.Show(Window.GetWindow(this),
                                                          Lang.Devices_Message_RemoveDevice + " " +
                                                          ViewModel.RemoveDeviceSerialNumber,
                                                          "CastAway™-CTD",
                                                          MessageBoxButton.OKCancel,
                                                          MessageBoxImage.Question, MessageBoxResult.Cancel))
                {
                    ViewModel.RemoveDevice();

                    MessageBox.Show(Window.GetWindow(this),
                                    Lang.Devices_Message_DeviceRemovedSuccessfully,
                                    "CastAway™-CTD",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                }
            }
        }

        #endregion
    }
}
