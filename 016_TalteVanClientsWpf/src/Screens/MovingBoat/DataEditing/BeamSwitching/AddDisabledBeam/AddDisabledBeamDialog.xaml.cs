using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching;
using TalteVan.Framework.Data.MovingBoat;
using System.Windows;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching.AddDisabledBeam
{
    public partial class AddDisabledBeamDialog : SmartDialogWithModel<AddDisabledBeamDialogModel>
    {
        private BeamSwitchingDialog _parent;
        public AddDisabledBeamDialog(BeamSwitchingDialog parent)
            : base()
        {
            _parent = parent;
            InitializeComponent();
            ViewModel = new AddDisabledBeamDialogModel(parent.ViewModel.Measurement.Samples);
        }

        public AddDisabledBeamDialog(BeamSwitchingDialog parent, BeamSwitchingDialogModel.DisabledBeamInfo disabledBeamInfo)
            : base()
        {
            _parent = parent;
            InitializeComponent();
            ViewModel = new AddDisabledBeamDialogModel(parent.ViewModel.Measurement.Samples, disabledBeamInfo);
        }
        /// <summary>
        /// Appends only when both boxes hold a final value and a beam is chosen. The append
        /// triggers the parent's reapply. The dropdown value is 0-based, hence + 1.
        /// </summary>
        private async void Ok(object sender, RoutedEventArgs e)
        {
            if(ViewModel.DisableFromSampleNumberBox.FinalObject != null && ViewModel.DisableToSampleNumberBox.FinalObject != null && ViewModel.SelectedBeam != null)
            {
                _parent.ViewModel.DisabledBeams.Add(new BeamSwitchingDialogModel.DisabledBeamInfo(ViewModel.SelectedBeam.Value + 1, (int)ViewModel.DisableFromSampleNumberBox.FinalObject, (int)ViewModel.DisableToSampleNumberBox.FinalObject));
            }
            Close();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
        }
    }
}
