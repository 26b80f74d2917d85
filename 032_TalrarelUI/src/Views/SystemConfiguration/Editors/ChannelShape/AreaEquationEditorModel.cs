/*
 * Holds the editable fields of an area equation in display units and cross-validates them. The
 * constructor converts the given equation's stages and constants from base units, and
 * AreaEquationEditor converts them back once CheckIsValid succeeds. The two stage fields share one
 * handler, which flags a minimum that is not below the maximum. The three constants share another,
 * which flags all of them being zero. Each handler sends the same message to every field in its
 * group, or passes null to clear it.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;


namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    public class AreaEquationEditorModel : ControlModelBase
    {
        private AreaEquationType _equationType;

        public AreaEquationEditorModel(IResolver resolver, AreaEquation areaEquation) : base(resolver)
        {
            MinStage = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, MinMaxStageChanged);
            MaxStage = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, MinMaxStageChanged);
            ConstantA = new ValidatedDouble("F3", true, ConstantChanged);
            ConstantB = new ValidatedDouble("F3", true, ConstantChanged);
            ConstantC = new ValidatedDouble("F3", true, ConstantChanged);

            // The backing field is set directly, so no change notification is raised during
            // construction.
            _equationType = areaEquation.EquationType;
            MinStage.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(areaEquation.MinStage);
            MaxStage.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(areaEquation.MaxStage);
            // Quadratic keeps ConstantA as stored, and any other type goes through the
            // power-specific display conversion. ConstantC mirrors this: it is copied for Power
            // and area-converted otherwise.
            ConstantA.Value = areaEquation.EquationType == AreaEquationType.Quadratic ? areaEquation.ConstantA : areaEquation.ConvertNativeToDisplayPowerConstantA(PresentationConstants.LengthUnit);
            ConstantB.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(areaEquation.ConstantB);
            ConstantC.Value = areaEquation.EquationType == AreaEquationType.Power ? areaEquation.ConstantC : PresentationConstants.AreaUnit.ConvertFromBaseUnit(areaEquation.ConstantC);
        }

        public ValidatedDouble MinStage { get; private set; }
        public ValidatedDouble MaxStage { get; private set; }
        public ValidatedDouble ConstantA { get; private set; }
        public ValidatedDouble ConstantB { get; private set; }
        public ValidatedDouble ConstantC { get; private set; }

        public AreaEquationType EquationType
        {
            get { return _equationType; }
            set
            {
                // Changing the type does not reconvert the constants already shown. The dialog
                // interprets them according to the type selected when OK is pressed.
                if (_equationType == value) return;
                _equationType = value;
                NotifyPropertyChanged("EquationType");
            }
        }

        private void MinMaxStageChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string minMaxError = null;

            // This is checked only once both stages pass their own checks. Equal values also fail:
            // min 2.0 and max 2.0 puts the error on both fields.
            if (MinStage.IsValidStandalone && MaxStage.IsValidStandalone && (MinStage.Value >= MaxStage.Value))
                minMaxError = Lang.ValidationError_MinMaxStage;

            MinStage.SetGlobalErrorMessage(minMaxError);
            MaxStage.SetGlobalErrorMessage(minMaxError);
        }

        private void ConstantChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string constantError = null;

            // A single nonzero constant clears the error, so 0, 0 and 0.5 pass.
            if (ConstantA.IsValidStandalone && ConstantB.IsValidStandalone && ConstantC.IsValidStandalone && (ConstantA.Value == 0) && (ConstantB.Value == 0) && (ConstantC.Value == 0))
                constantError = Lang.ValidationError_Constant;

            ConstantA.SetGlobalErrorMessage(constantError);
            ConstantB.SetGlobalErrorMessage(constantError);
            ConstantC.SetGlobalErrorMessage(constantError);
        }

        public bool CheckIsValid()
        {
            return MinStage.IsValid && MaxStage.IsValid && ConstantA.IsValid && ConstantB.IsValid && ConstantC.IsValid;
        }
    }
}
