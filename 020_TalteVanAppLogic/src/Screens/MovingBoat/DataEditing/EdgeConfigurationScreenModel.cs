/*
 * Edits the start or end edge of a moving-boat transect and produces an EdgeConfiguration. It
 * holds an EdgeScreenModel for each bank plus a start edge selector. Mode decides which bank is
 * shown: in StartEdge mode it is the bank matching the selected start edge, and in EndEdge mode it
 * is the other bank. During real-time use, helpers stamp the shown bank's gauge height observation
 * time with the current UTC time. For the end edge, they also copy the start edge gauge height
 * onto the end bank.
 */
using System;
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
	public partial class EdgeConfigurationScreenModel : ScreenModelWithResultBase<EdgeConfiguration>
	{
		public EdgeConfigurationMode Mode { get; }
		public EnumSelectionField<EdgeType> StartEdge { get; }
		public EdgeScreenModel LeftBank { get; }
		public EdgeScreenModel RightBank { get; }
		public BoolSelectionField ApplyToAll { get; }

		private void AdjustStartEdgeVisibility()
		{
			// The start edge selector is hidden in EndEdge mode and also while ApplyToAll is
			// selected.
			StartEdge.IsVisible = Mode != EdgeConfigurationMode.EndEdge && ApplyToAll.SelectedNativeValue == false;
		}

		private void AdjustLeftRightBankVisibilities()
		{
			if (Mode == EdgeConfigurationMode.StartEdge)
			{
				LeftBank.IsVisible = StartEdge.SelectedNativeValue == EdgeType.LeftBank;
				RightBank.IsVisible = StartEdge.SelectedNativeValue == EdgeType.RightBank;
			}
			else if (Mode == EdgeConfigurationMode.EndEdge)
			{
				// For example, start edge LeftBank in EndEdge mode hides LeftBank and shows
				// RightBank; any other Mode leaves both visibilities as they were.
				LeftBank.IsVisible = StartEdge.SelectedNativeValue != EdgeType.LeftBank;
				RightBank.IsVisible = StartEdge.SelectedNativeValue != EdgeType.RightBank;
			}
		}

		private void UpdateGaugeHeightObservationTimeToCurrentTimeForBothBanks(bool isRealTime)
		{
			UpdateGaugeHeightObservationTimeToCurrentTime(LeftBank, EdgeType.LeftBank, isRealTime);
			UpdateGaugeHeightObservationTimeToCurrentTime(RightBank, EdgeType.RightBank, isRealTime);
		}

		private void UpdateGaugeHeightObservationTimeToCurrentTime(EdgeScreenModel edgeScreenModel, EdgeType edgeType, bool isRealTime)
		{
			// Outside real-time collection the stored observation time is kept as loaded.
			if (isRealTime == false)
				return;

			if (Mode == EdgeConfigurationMode.StartEdge)
			{
				if (StartEdge.SelectedNativeValue == edgeType)
				{
					edgeScreenModel.GaugeHeightObservationTime.SetNativeValue(DateTime.UtcNow);
				}
			}
			else if (Mode == EdgeConfigurationMode.EndEdge)
			{
				if (StartEdge.SelectedNativeValue != edgeType)
				{
					edgeScreenModel.GaugeHeightObservationTime.SetNativeValue(DateTime.UtcNow);
				}
			}
		}

		private void UpdateEndEdgeGaugeHeightToStartEdgeGaugeHeight(EdgeConfiguration edgeConfiguration, bool isRealTime)
		{
			if (isRealTime == false)
				return;

			// Only the end edge takes over the start edge gauge height; any start edge other than
			// LeftBank copies the right bank value onto the left bank.
			if (Mode == EdgeConfigurationMode.EndEdge)
			{
				if (StartEdge.SelectedNativeValue == EdgeType.LeftBank)
				{
					RightBank.GaugeHeight.SetNativeValue(edgeConfiguration.LeftBank.GaugeHeight);
				}
				else
				{
					LeftBank.GaugeHeight.SetNativeValue(edgeConfiguration.RightBank.GaugeHeight);
				}
			}
		}

		protected override ValidationResult ValidateInternal()
		{
			// All three are validated before any result is checked, so each LastValidation is
			// current. The first failure is returned, checked in the order start edge, left bank,
			// right bank.
			StartEdge.Validate();
			LeftBank.Validate();
			RightBank.Validate();

			if ((StartEdge.LastValidation as ValidationResult).IsSuccessful == false)
				return StartEdge.LastValidation;

			if (LeftBank.LastValidation.IsSuccessful == false)
				return LeftBank.LastValidation;

			if (RightBank.LastValidation.IsSuccessful == false)
				return RightBank.LastValidation;

			// The banks' results are only read after both passed validation.
			SetResult(new EdgeConfiguration(StartEdge.LastValidation.Value, LeftBank.GetResult(), RightBank.GetResult()));

			return ValidationResult.DefaultSuccessContextValidation;
		}
	}
}
