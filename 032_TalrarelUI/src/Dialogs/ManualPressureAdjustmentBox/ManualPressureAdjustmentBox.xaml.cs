using System;
using System.Globalization;
using System.Windows;
using Talrarel.Globals.Localization;
using Talrarel.UI;

namespace Talrarel.UI.Dialogs.ManualPressureAdjustmentBox
{
    /// <summary>
    /// Interaction logic for ManualPressureAdjustmentBox.xaml
    /// </summary>
    public partial class ManualPressureAdjustmentBox
    {
        public ManualPressureAdjustmentBox()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets the manual pressure offset.</summary>
        /// <value>The manual pressure offset.</value>
        public double ManualPressureOffset { get; set; }


        /// <summary>
        /// Cancel: close the window and do nothing.
        /// </summary>
        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// OK: store the offset in the base unit then close the window.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            var temp = _pressureAdjustTextBox.Text.Trim();

            if (string.IsNullOrWhiteSpace(temp))
            {
                _pressureAdjustTextBox.Text = Lang.Exceptions_InvalidEntry;
            }

            double offsetValue;

            // Parsing uses the current culture, so "1,5" means 1.5 where a comma is the decimal
            // separator. NumberStyles.Float allows a sign and an exponent but no thousands
            // separators. Empty input also fails here, and the dialog stays open.
            if (!double.TryParse(temp, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out offsetValue))
            {
                var myWindow = Window.GetWindow(this);
                MessageBox.Show(myWindow, Lang.Common_IncorrectNumberFormat, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The text is read in the current length unit and stored in the base unit.
            ManualPressureOffset = PresentationConstants.LengthUnit.ConvertToBaseUnit(offsetValue);

            // This line is reached only after a successful parse, so a true result means the
            // offset was set.
            this.DialogResult = true;

            // Close the form
            this.Close();
        }
    }
}
