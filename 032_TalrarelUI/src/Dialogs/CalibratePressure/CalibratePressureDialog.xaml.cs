/*
 * Shows a pressure calibration prompt and reports the user's choice to the caller through
 * DialogResult and ContinueWithManualCalibration. The first constructor picks localized button
 * labels from a first-attempt or repeat flag, and the second takes labels from the caller. Each
 * button handler sets the result before closing.
 */
using System.Windows;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.CalibratePressure
{
    /// <summary>
    /// Logic for asking the user to confirm or cancel pressure calibration.
    /// </summary>
    public partial class CalibratePressureDialog
    {
        /// <summary>
        /// When bRepeat is true, the calibrate and decline buttons become repeat and exit, and the
        /// manual calibration button is shown with its label. Otherwise that button keeps the
        /// visibility set in XAML.
        /// </summary>
        public CalibratePressureDialog(string message, bool bRepeat, bool enableTooltip = false)
        {
            InitializeComponent();
            ContinueWithManualCalibration = false;

            if (enableTooltip)
            {
                _tooltipText.Visibility = Visibility.Visible;
            }

            _textCalibratePressure.Text = message;

            if (bRepeat)
            {
                _buttonCalibrate.Content = Lang.CalibratePressure_Repeat;
                _buttonDoNotCalibrate.Content = Lang.CalibratePressure_Exit;
                _buttonTryManualCal.Visibility = Visibility.Visible;
                _buttonTryManualCal.Content = Lang.CalibratePressure_TryManualPressureCalibration;
            }
            else
            {
                _buttonCalibrate.Content = Lang.CalibratePressure_Calibrate;
                _buttonDoNotCalibrate.Content = Lang.CalibratePressure_DoNotCalibrate;
            }
        }

        /// <summary>
        /// Only TryManualCalibration sets this to true. The second constructor never assigns it, so
        /// there it keeps its default of false.
        /// </summary>
        public bool ContinueWithManualCalibration { get; set; }

        public CalibratePressureDialog(string message, string button1message, string button2message,
            bool enableTooltip = false)
        {
            InitializeComponent();
            if (enableTooltip)
            {
                _tooltipText.Visibility = Visibility.Visible;
            }
            _textCalibratePressure.Text = message;
            _buttonCalibrate.Content = button1message;
            _buttonDoNotCalibrate.Content = button2message;
        }

        private void CalibratePressureSensorButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void DoNotCalibrateButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void WindowClosed(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// This returns true just as the calibrate button does, so a caller must read
        /// ContinueWithManualCalibration to tell a manual attempt from a repeat.
        /// </summary>
        private void TryManualCalibration(object sender, RoutedEventArgs e)
        {
            ContinueWithManualCalibration = true;
            DialogResult = true; 
            Close();
        }
    }
}
