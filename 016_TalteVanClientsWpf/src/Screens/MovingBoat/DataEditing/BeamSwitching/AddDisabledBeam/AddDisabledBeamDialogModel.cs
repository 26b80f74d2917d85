/*
 * View model behind the add/edit form for a disabled-beam row. Both constructors put range checks
 * on the two sample-number boxes, seed those boxes, and fill a four-entry beam dropdown labelled 1
 * to 4 with values 0 to 3. The blank constructor seeds the first and last sample numbers and
 * selects beam 1. The editing constructor seeds the row's numbers and selects the row's beam. The
 * samples list is indexed at its first and last entries, so it must hold at least one sample.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using TalteVan.Clients.Wpf.Controls.TextBoxes.NumericTextBox;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching.AddDisabledBeam
{
    public partial class AddDisabledBeamDialogModel : ScreenModelBase
    {
        public AddDisabledBeamDialogModel(List<AppLogic.Screens.MovingBoat.DataSession.MovingBoatSampleModel> samples)
            : base(Lang.MovingBoat_PostProcessing_DisableABeam)
        {
            SetSampleNumberLimits(samples);
            // The default range spans the whole measurement: samples numbered 1 to 640 seed 1 and
            // 640.
            DisableFromSampleNumberBox.InitialObject =  samples[0].SampleNumber;
            DisableToSampleNumberBox.InitialObject = samples[samples.Count - 1].SampleNumber;
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "1", Value = 0 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "2", Value = 1 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "3", Value = 2 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "4", Value = 3 });
            SelectedBeam = BeamDropdownItems[0];
        }

        public AddDisabledBeamDialogModel(List<AppLogic.Screens.MovingBoat.DataSession.MovingBoatSampleModel> samples, BeamSwitchingDialogModel.DisabledBeamInfo disabledBeamInfo)
            : base(Lang.MovingBoat_PostProcessing_DisableABeam)
        {
            SetSampleNumberLimits(samples);
            DisableFromSampleNumberBox.InitialObject = disabledBeamInfo.DisableFromSampleNumber;
            DisableToSampleNumberBox.InitialObject = disabledBeamInfo.DisableToSampleNumber;
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "1", Value = 0 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "2", Value = 1 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "3", Value = 2 });
            BeamDropdownItems.Add(new DropdownItem<int>() { Name = "4", Value = 3 });
            // Rows store a 1-based beam number, so beam 3 selects item index 2, labelled "3" with
            // value 2.
            SelectedBeam = BeamDropdownItems[disabledBeamInfo.BeamNumber - 1];
        }

        /// <summary>
        /// Both boxes get the same rule, with the first sample's number as the lower bound and the
        /// last sample's as the upper bound, both inclusive. The lambdas capture the list itself,
        /// so they read its current first and last entries each time they run.
        /// </summary>
        private void SetSampleNumberLimits(List<AppLogic.Screens.MovingBoat.DataSession.MovingBoatSampleModel> samples)
        {
            DisableFromSampleNumberBox.ValueValidation = (value) =>
            {
                // With samples numbered 1 to 640, a value of 0 or 641 fails and 640 passes.
                if (value < samples[0].SampleNumber || value > samples[samples.Count - 1].SampleNumber)
                {
                    return new TextBoxValidation()
                    {
                        BackgroundColor = Colors.LightYellow,
                        ForegroundColor = Colors.Red,
                        Message = string.Format(Lang.MovingBoat_Screening_Values_ValueNotBetween, samples[0].SampleNumber, samples[samples.Count - 1].SampleNumber)
                    };
                }
                else
                {
                    // A valid value resets the colours and clears the message.
                    return new TextBoxValidation()
                    {
                        BackgroundColor = Colors.White,
                        ForegroundColor = Colors.Black,
                        Message = null
                    };
                }
            };
            DisableToSampleNumberBox.ValueValidation = (value) =>
            {
                if (value < samples[0].SampleNumber || value > samples[samples.Count - 1].SampleNumber)
                {
                    return new TextBoxValidation()
                    {
                        BackgroundColor = Colors.LightYellow,
                        ForegroundColor = Colors.Red,
                        Message = string.Format(Lang.MovingBoat_Screening_Values_ValueNotBetween, samples[0].SampleNumber, samples[samples.Count - 1].SampleNumber)
                    };
                }
                else
                {
                    return new TextBoxValidation()
                    {
                        BackgroundColor = Colors.White,
                        ForegroundColor = Colors.Black,
                        Message = null
                    };
                }
            };
        }
        /// <summary>
        /// The constructors always set SelectedBeam to one of these items.
        /// </summary>
        public ObservableCollection<DropdownItem<int>> BeamDropdownItems { get; set; } = new ObservableCollection<DropdownItem<int>>();
        public DropdownItem<int> SelectedBeam { get; set; }
    }
}
