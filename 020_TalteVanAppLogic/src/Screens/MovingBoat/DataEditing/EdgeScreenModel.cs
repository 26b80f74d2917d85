/*
 * Edits one bank edge of a moving-boat transect and converts the fields back into an Edge. The
 * constructor loads every field from an existing Edge. It then hooks the edge method and auto edge
 * profile fields so that their changes re-run UpdateFieldVisibility, which hides inputs that do
 * not apply. ValidateInternal relies on those visibilities, replacing hidden fields with fixed
 * values instead of their contents. IsVisible lets the owning screen show or hide the whole edge.
 */
using System;
using TalteVan.Framework;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public class EdgeScreenModel : ScreenModelWithResultBase<Edge>
	{
	    /// <summary>
	    /// Backs IsVisible; every edge starts out visible.
	    /// </summary>
	    private bool _isVisible = true;
		public MeasurementValueTextField DistanceToBank { get; } = new MeasurementValueTextField(Lang.MovingBoat_DistanceToBank, Measurements.Distance, true, 0, 1000);
		public EnumSelectionField<EdgeMethod> EdgeMethod { get; } = new EnumSelectionField<EdgeMethod>(Lang.MovingBoat_EdgeMethod);
		public MeasurementValueTextField EstimatedFlow { get; } = new MeasurementValueTextField(Lang.MovingBoat_EstimatedFlow, Measurements.Discharge, true, 0, null);
		public BoolSelectionField AutoEdgeProfilesEnabled { get; } = new BoolSelectionField(Lang.MovingBoat_EnableAutoEdgeProfiles, Lang.Common_Yes, Lang.Common_No);
		public IntTextField NumberOfEdgeProfiles { get; } = new IntTextField(Lang.MovingBoat_NumberOfAutoEdgeProfiles, 1, 10000);
		public BoolSelectionField ShowEdgeDialog { get; } = new BoolSelectionField(Lang.MovingBoat_ShowEdgeDialog, Lang.Common_Yes, Lang.Common_No);
		public MeasurementValueTextField GaugeHeight { get; } = new MeasurementValueTextField(Lang.Common_Stationary_GaugeHeight, Measurements.Depth, true);
		public DateTimeTextField GaugeHeightObservationTime { get; }
		public DoubleTextField UserEdgeCoefficient { get; } = new DoubleTextField(Lang.MovingBoat_UserEdgeCoefficient, "F4", true);

        public EdgeScreenModel(EdgeType edgeType, Edge edge, TimeSpan dataCollectionLocalTimeUtcOffset, bool isRealTime)
            : base(edgeType.Translate())
		{
			DistanceToBank.SetNativeValue(edge.DistanceToBank);
			EdgeMethod.SelectedNativeValue = edge.EdgeMethod;
			EstimatedFlow.SetNativeValue(edge.EstimatedFlow);
			// A stored profile count of zero or less means auto edge profiles are off, and the
			// count field then shows 40 as a starting value; for example, a count of 0 loads as
			// the toggle set to No with 40 displayed.
			AutoEdgeProfilesEnabled.SelectedNativeValue = edge.NumberOfEdgeProfiles > 0;
			NumberOfEdgeProfiles.SetNativeValue(edge.NumberOfEdgeProfiles > 0 ? edge.NumberOfEdgeProfiles : 40);
			ShowEdgeDialog.SelectedNativeValue = edge.ShowEdgeDialog;
			GaugeHeight.SetNativeValue(edge.GaugeHeight);

			// Built here rather than inline because it needs the data collection UTC offset passed
			// to the constructor for its local-time display.
			GaugeHeightObservationTime = new DateTimeTextField(Lang.Common_Stationary_GaugeHeightObservationTime, dataCollectionLocalTimeUtcOffset, FrameworkConstants.MinSensibleDate, FrameworkConstants.MaxSensibleDate);
			GaugeHeightObservationTime.SetNativeValue(edge.GaugeHeightObservationTime);
			UserEdgeCoefficient.SetNativeValue(edge.UserEdgeCoefficient);

			// Sets the visibilities once for the loaded values before the change handlers take
			// over.
			UpdateFieldVisibility();
			EdgeMethod.PropertyChanged += (sender, args) =>
			{
				if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(EdgeMethod.Text)))
				{
					UpdateFieldVisibility();
				}
			};
			
			AutoEdgeProfilesEnabled.PropertyChanged += (sender, args) =>
			{
				if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(AutoEdgeProfilesEnabled.SelectedNativeValue)))
				{
					UpdateFieldVisibility();
				}
			};

            // Outside real-time collection the auto edge profile and edge dialog settings cannot
            // be changed.
            AutoEdgeProfilesEnabled.IsEnabled = isRealTime;
            NumberOfEdgeProfiles.IsEnabled = isRealTime;
            ShowEdgeDialog.IsEnabled = isRealTime;
        }

	    public bool IsVisible
	    {
	        get => _isVisible;
	        set => SetProperty(ref _isVisible, value);
	    }

        private void UpdateFieldVisibility()
		{
			// Only show the estimated flow if the the method is an estimated flow mode.
			EstimatedFlow.IsVisible = EdgeMethod.SelectedNativeValue == Framework.Data.MovingBoat.EdgeMethod.UserEstimate;

            // Only show the number of profiles if it's set to yes
			NumberOfEdgeProfiles.IsVisible = AutoEdgeProfilesEnabled.SelectedNativeValue;
			
			// The user edge coefficient only applies to the Slope edge method.
			UserEdgeCoefficient.IsVisible = EdgeMethod.SelectedNativeValue == Framework.Data.MovingBoat.EdgeMethod.Slope;
		}

		protected override ValidationResult ValidateInternal()
		{
			// Clears the previous result so that a failed validation does not leave an old Edge
			// behind.
			SetResult(null);

			var validation = base.ValidateInputFields();
			if (validation.IsSuccessful == false)
				return validation;
			
			// Estimated flow becomes NaN when its field is hidden, meaning the method is not
			// UserEstimate. The profile count becomes 0 when auto profiles are off, which matches
			// the constructor's greater-than-zero test so a loaded edge keeps its state when saved
			// again. The edge dialog flag is true whenever its field is hidden.
			SetResult(new Edge(
				DistanceToBank.LastValidation.Value,
				EdgeMethod.LastValidation.Value,
                EstimatedFlow.IsVisible ? EstimatedFlow.LastValidation.Value : double.NaN,
				AutoEdgeProfilesEnabled.SelectedNativeValue ? NumberOfEdgeProfiles.LastValidation.Value : 0,
                !ShowEdgeDialog.IsVisible || ShowEdgeDialog.LastValidation.Value,
                GaugeHeight.LastValidation.Value,
				// UTC times were converted to local time for display, but want retain UTC kind value when converting back.
                // This serves to add the value and kind back after conversion.
				DateTime.SpecifyKind(GaugeHeightObservationTime.LastValidation.Value, DateTimeKind.Utc),
                UserEdgeCoefficient.LastValidation.Value));

			return ValidationResult.DefaultSuccessContextValidation;
		}
	}
}
