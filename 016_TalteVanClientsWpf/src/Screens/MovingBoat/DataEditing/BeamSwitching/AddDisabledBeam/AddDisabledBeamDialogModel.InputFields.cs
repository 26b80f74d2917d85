/*
 * Holds the input fields for adding or editing one disabled-beam range: a beam number from 1 to 4
 * and a start and end sample. Both sample fields take their bounds from the first and last samples
 * in the collection. The add constructor leaves the fields empty; the edit constructor fills them
 * from an existing DisabledBeamInfo and keeps that record in CachedBeamInfo. Validation runs the
 * base field checks and then requires the start to be no greater than the end.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching.AddDisabledBeam
{
    public partial class AddDisabledBeamDialogModel : ScreenModelBase
    {
        /// <summary>
        /// Items are the numbers 1 through 4, each labelled with its invariant-culture text, so
        /// beam 3 shows as "3".
        /// </summary>
        public SelectionField<int> DisableBeamNumber { get; } = new SelectionField<int>(Lang.Common_DisabledBeam, Enumerable
            .Range(1, 4)
            .Select(ix => new SelectionFieldItem<int>(ix, ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo))));

        public AddDisabledBeamDialogModel(ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samples) : base(Lang.MovingBoat_PostProcessing_BeamSwitching_AddDisabledBeam)
        {
            IsEditingDisabledBeam = false;
            // Requires at least one sample. The bounds come from the first and last elements, not
            // a scan for the smallest and largest numbers; samples 100 through 250 give both
            // fields the bounds 100 and 250.
            var minSample = samples[0].SampleNumber;
            var maxSample = samples[samples.Count - 1].SampleNumber;
            StartSample = new IntTextField(Lang.MovingBoat_PostProcessing_BeamSwitching_StartSample, minSample, maxSample);
            EndSample = new IntTextField(Lang.MovingBoat_PostProcessing_BeamSwitching_EndSample, minSample, maxSample);
        }

        public AddDisabledBeamDialogModel(ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samples, BeamSwitchingDialogModel.DisabledBeamInfo disabledBeamInfo) : base(Lang.MovingBoat_PostProcessing_BeamSwitching_EditDisabledBeam)
        {
            IsEditingDisabledBeam = true;
            var minSample = samples[0].SampleNumber;
            var maxSample = samples[samples.Count - 1].SampleNumber;
            StartSample = new IntTextField(Lang.MovingBoat_PostProcessing_BeamSwitching_StartSample, minSample, maxSample);
            EndSample = new IntTextField(Lang.MovingBoat_PostProcessing_BeamSwitching_EndSample, minSample, maxSample);
            // Kept so the caller can tell which existing record this edit replaces.
            CachedBeamInfo = disabledBeamInfo;

            DisableBeamNumber.SelectedNativeValue = disabledBeamInfo.BeamNumber;
            StartSample.SetNativeValue(disabledBeamInfo.DisableFromSampleNumber);
            EndSample.SetNativeValue(disabledBeamInfo.DisableToSampleNumber);
        }

        public IntTextField StartSample { get; }

        public IntTextField EndSample { get; }

        public bool IsEditingDisabledBeam { get; }

        public BeamSwitchingDialogModel.DisabledBeamInfo CachedBeamInfo { get; }

        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            // No extra fields are passed; any failure returns before the order check.
            var baseResult = ValidateInputFields(Array.Empty<IInputField>());
            if (!baseResult.IsSuccessful)
                return baseResult;

            // Compares the last validated values, so equal numbers pass: start 120 with end 120 is
            // accepted, while start 130 with end 120 fails with a context error on this model.
            if (StartSample.LastValidation.Value > EndSample.LastValidation.Value)
                return new ValidationResult(ValidationType.Context, false, Lang.MovingBoat_PostProcessing_BeamSwitching_EndSampleMustBeEqualOrGreaterThanStartSample, this);

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
