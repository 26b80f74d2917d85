/*
 * Model behind the scale dialog: holds the scaling mode, two numeric fields and a mirror option,
 * and turns valid manual input into a Range result.
 */
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Scaling;

public class SetScaleDialogModel : ScreenModelWithResultBase<Range>
{
    private bool _isAutomaticScaleSelected;
    private bool _isManualScaleSelected;
    private readonly bool _isVerticalAxis;

    /// <summary>
    /// N2 formats the value with two decimal places.
    /// </summary>
    public DoubleTextField Minimum { get; } = new(Lang.Common_Min, "N2");

    public DoubleTextField Maximum { get; } = new(Lang.Common_Max, "N2");

    public BoolSelectionField MirrorAxis { get; } = new(Lang.Wpf_SetScale_MirrorAxis, Lang.Common_Yes, Lang.Common_No);

    public SetScaleDialogModel(bool isAutomaticScaleSelected, double defaultMin, double defaultMax, bool isVerticalAxis) : base("")
    {
        IsAutomaticScaleSelected = isAutomaticScaleSelected;
        IsManualScaleSelected = !IsAutomaticScaleSelected;
        Minimum.SetNativeValue(defaultMin);
        Maximum.SetNativeValue(defaultMax);
        _isVerticalAxis = isVerticalAxis;
        MirrorAxis.SelectedNativeValue = false;
    }

    public bool OkClicked { get; set; }

    public double Min { get; set; }

    public double Max { get; set; }

    public bool IsAutomaticScaleSelected
    {
        get => _isAutomaticScaleSelected;
        set
        {
            // Field visibility is updated only when the value actually changes, as SetProperty
            // reports; the mirror option shows only for a vertical axis in manual mode.
            if (SetProperty(ref _isAutomaticScaleSelected, value))
            {
                Minimum.IsVisible = !_isAutomaticScaleSelected;
                Maximum.IsVisible = !_isAutomaticScaleSelected;
                MirrorAxis.IsVisible = _isVerticalAxis && !_isAutomaticScaleSelected;
            }
        }
    }

    public bool IsManualScaleSelected
    {
        get => _isManualScaleSelected;
        set => SetProperty(ref _isManualScaleSelected, value);
    }

    protected override ValidationResult ValidateInternal()
    {
        // The result is cleared first so a failed validation never leaves a range from an earlier
        // attempt.
        SetResult(null);
        var result = ValidateInputFields();
        if (!result.IsSuccessful)
        {
            return result;
        }

        // Minimum must be strictly below maximum: 0 and 10 pass and yield Range(0, 10), while 5
        // and 5 fail with a context error.
        if (Minimum.LastValidation!.Value >= Maximum.LastValidation!.Value)
        {
            return new ValidationResult(ValidationType.Context, false, Lang.Common_ValidationError_InvalidValue, this);
        }
        // In automatic mode the result stays null even after validation passes.
        SetResult(IsAutomaticScaleSelected ? null : new Range(Minimum.LastValidation!.Value, Maximum.LastValidation!.Value));
        return ValidationResult.DefaultSuccessContextValidation;
    }
}
