/*
 * Code-behind for a WPF dialog that wraps an ExtractSubsectionDialogModel built from a moving-boat
 * measurement. The constructor fills the two chart context menus and sets the tab order of the six
 * bank fields. OK awaits the model's Extract and closes only when it succeeds, Cancel closes
 * directly, and a focused ValidatedTextBox selects its whole text.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.ExtractSubsection
{
    public partial class ExtractSubsectionDialog : SmartDialogWithModel<ExtractSubsectionDialogModel>
    {
        public ExtractSubsectionDialog(MovingBoatAdcpMeasurementModel measurement)
            : base()
        {
            // This creates the XAML-named menus and text boxes, so it must run before the lines
            // below that use them.
            InitializeComponent();
            ViewModel = new ExtractSubsectionDialogModel(measurement);
            // Both chart menus get the same layout: zoom-to-all, a separator, then the legend
            // item.
            _speedSummaryChartContextMenu.Items.Add(ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _speedSummaryChartContextMenu.Items.Add(new Separator());
            _speedSummaryChartContextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
            _beamDepthChartContextMenu.Items.Add(ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _beamDepthChartContextMenu.Items.Add(new Separator());
            _beamDepthChartContextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
            // Tab order is the left bank's distance, first sample and last sample, then the same
            // three for the right bank. It is set on the inner TextBox of each field.
            _leftBankDistance.TextBox.TabIndex = 0;
            _leftBankFirstSampleNumber.TextBox.TabIndex = 1;
            _leftBankLastSampleNumber.TextBox.TabIndex = 2;
            _rightBankDistance.TextBox.TabIndex = 3;
            _rightBankFirstSampleNumber.TextBox.TabIndex = 4;
            _rightBankLastSampleNumber.TextBox.TabIndex = 5;
        }

        /// <summary>
        /// Runs the extraction before closing; if the entries are invalid, the dialog remains open
        /// and shows why.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            if (!await ViewModel.Extract())
            {
                // When Extract fails without a context message, no box is shown and the dialog
                // simply stays open.
                if (ViewModel.LastContextValidationErrorMessage != null)
                    await this.ShowErrorMessageBox(ViewModel.LastContextValidationErrorMessage);
                return;
            }
            Close();
        }
        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void _gotKeyboardFocusSelectAll(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if (!(sender is ValidatedTextBox t)) return;
            // Selecting from 0 to the text length means typing replaces the old value.
            t.TextBox.SelectionStart = 0;
            t.TextBox.SelectionLength = t.TextBox.Text.Length;
        }
    }
}
