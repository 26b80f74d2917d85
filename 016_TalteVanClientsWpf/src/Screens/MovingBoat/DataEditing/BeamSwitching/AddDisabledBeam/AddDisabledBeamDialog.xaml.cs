/*
 * Edit form for one disabled-beam row of the parent beam-switching dialog, opened either blank or
 * prefilled from an existing row. Both constructors pass the parent measurement's samples to the
 * view model, which uses them to bound the sample numbers. A valid OK appends a new row to the
 * parent's DisabledBeams. Closing any other way leaves that list as it was.
 */
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching;
using TalteVan.Framework.Data.MovingBoat;
using System.Windows;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching.AddDisabledBeam
{
    public partial class AddDisabledBeamDialog : SmartDialogWithModel<AddDisabledBeamDialogModel>
    {
        /// <summary>
        /// Kept so OK can append to the parent's table.
        /// </summary>
        private BeamSwitchingDialog _parent;
        public AddDisabledBeamDialog(BeamSwitchingDialog parent)
            : base()
        {
            _parent = parent;
            InitializeComponent();
            // Blank form: the view model seeds the first and last sample numbers and beam 1.
            ViewModel = new AddDisabledBeamDialogModel(parent.ViewModel.Measurement.Samples);
        }

        public AddDisabledBeamDialog(BeamSwitchingDialog parent, BeamSwitchingDialogModel.DisabledBeamInfo disabledBeamInfo)
            : base()
        {
            _parent = parent;
            InitializeComponent();
            // Prefilled from the row being edited. The parent has already removed that row, so a
            // valid OK appends the replacement at the end of the table.
            ViewModel = new AddDisabledBeamDialogModel(parent.ViewModel.Measurement.Samples, disabledBeamInfo);
        }
        /// <summary>
        /// Appends only when the beam and both sample numbers are valid; otherwise the fields
        /// show why and the dialog stays open. The append triggers the parent's reapply.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.Validate())
            {
                if (ViewModel.LastContextValidationErrorMessage != null)
                    await this.ShowErrorMessageBox(ViewModel.LastContextValidationErrorMessage);
                return;
            }
            _parent.ViewModel.DisabledBeams.Add(new BeamSwitchingDialogModel.DisabledBeamInfo(ViewModel.DisableBeamNumber.SelectedNativeValue, ViewModel.StartSample.LastValidation.Value, ViewModel.EndSample.LastValidation.Value));
            Close();
        }

        /// <summary>
        /// Closes without touching the parent table, which the parent's Add and EditSelected read
        /// as a cancel.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
