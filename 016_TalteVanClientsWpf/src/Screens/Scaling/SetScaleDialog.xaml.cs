/*
 * Dialog that lets the user choose automatic or manual axis scaling, validating a manual range
 * before copying it to the model and recording the OK outcome there.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.Clients.Wpf.Screens.Scaling;

public partial class SetScaleDialog : SmartDialogWithModel<SetScaleDialogModel>
{
    public SetScaleDialog(bool isAutomaticScaleSelected, double defaultMin, double defaultMax, bool isVerticalAxis)
    {
        ViewModel = new SetScaleDialogModel(isAutomaticScaleSelected, defaultMin, defaultMax, isVerticalAxis);
        InitializeComponent();
    }

    private async void Ok(object sender, RoutedEventArgs e)
    {
        // Automatic scaling skips validation, so Min and Max keep whatever the model already held.
        if (ViewModel.IsManualScaleSelected)
        {
            if (!ViewModel.Validate())
            {
                if (ViewModel.LastContextValidationErrorMessage != null)
                {
                    await this.ShowErrorMessageBox(ViewModel.LastContextValidationErrorMessage);
                }
                // Returning without Close leaves the dialog open so the user can correct the
                // input.
                return;
            }
            // A successful manual validation stores a non-null Range, which the null-forgiving
            // access relies on.
            var range = ViewModel.GetResult()!;
            ViewModel.Min = range.Min;
            ViewModel.Max = range.Max;
        }
        ViewModel.OkClicked = true;
        Close();
    }
    
    private void CancelButtonClick(object sender, RoutedEventArgs e)
    {
        ViewModel.OkClicked = false;
        Close();
    }
}
