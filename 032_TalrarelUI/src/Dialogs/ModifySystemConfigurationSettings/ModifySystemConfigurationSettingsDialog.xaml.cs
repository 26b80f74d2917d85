/*
 * Lets the user edit system configuration settings through a view model resolved from the
 * container, and reports through DialogResult whether saving changed anything. Save checks every
 * edited field, but checks the temperature and sound speed values only when their modes use them.
 * A failed check leaves the window open with a warning. The view model is disposed whenever the
 * window closes.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.UI.Dialogs.ModifySystemConfigurationSettings
{
    /// <summary>
    /// Interaction logic for ModifySystemConfigurationSettingsDialog.xaml
    /// </summary>
    public sealed partial class ModifySystemConfigurationSettingsDialog 
    {
        #region Constructor

        /// <summary>
        /// The dialog is to modify the system configuration
        /// </summary>
        public ModifySystemConfigurationSettingsDialog(IResolver resolver)
        {
            InitializeComponent();

            // Resolve the ViewModel
            ViewModel = resolver.Resolve<ModifySystemConfigurationSettingsDialogModel>();
        }

        #endregion

        /// <summary>
        /// Save button click handling
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // User temperature is checked only in User mode, and fixed sound speed only in Fixed
            // mode. So an invalid user temperature does not block saving while the mode is
            // Measured, and any mode other than the two named for a setting fails the check.
            if (ViewModel.VerticalBeamPercentGood.IsValid &&
                ViewModel.MaxHoursNoPressureAdjust.IsValid &&
                ViewModel.MaximumBeamSnrDifferenceWarning.IsValid &&
                ViewModel.MaximumSystemTiltChangeWarning.IsValid &&
                ViewModel.MaximumSystemTiltWarning.IsValid &&
                ViewModel.MaximumTemperatureWarning.IsValid &&
                ViewModel.MinimumTemperatureWarning.IsValid &&
                ViewModel.WaterDetectionMethod.IsValid &&
                ViewModel.WaterDetectionSnr.IsValid &&
                ViewModel.RecordSubsampleProfiles.IsValid &&
                ((ViewModel.WaterTemperatureMode.Equals(IqTemperatureMode.Measured)) || 
                 (ViewModel.WaterTemperatureMode.Equals(IqTemperatureMode.User) && ViewModel.WaterUserTemperature.IsValid)) &&
                ((ViewModel.WaterSoundSpeedMode.Equals(IqSoundSpeedMode.Computed)) || 
                 (ViewModel.WaterSoundSpeedMode.Equals(IqSoundSpeedMode.Fixed) && ViewModel.WaterFixedSoundSpeed.IsValid)))
            {
                ViewModel.SaveConfigurationSettings();

                // Setting DialogResult on a window shown with ShowDialog closes it, so both
                // branches end the dialog. True tells the caller that the view model reported
                // SettingsChanged after saving.
                if (ViewModel.SettingsChanged)
                {
                    DialogResult = true;
                }
                else
                {
                    DialogResult = false;
                }
            }
            else
            {
                // DialogResult stays unset, so the window remains open for corrections.
                MessageBox.Show(GetWindow(this), Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Cancel button click
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Window closed
        /// </summary>
        /// <param name="sender">Object generating event</param>
        /// <param name="e">Event arguments</param>
        private void MvvmWindow_Closed(object sender, EventArgs e)
        {
            // This handler runs however the window closes, including through Save and Cancel.
            ViewModel.Dispose();

            Close();
        }
    }
}
