using System;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
	public partial class EdgeConfigurationScreenModel
	{
		/// <summary>
		/// In StartEdge or EndEdge mode only the bank being measured is shown; Edit shows both. In
		/// real time that bank's gauge height time is set to now, and the end edge starts from the
		/// start edge's gauge height.
		/// </summary>
		public EdgeConfigurationScreenModel(EdgeConfiguration edgeConfiguration, EdgeConfigurationMode mode, TimeSpan dataCollectionLocalTimeUtcOffset, bool isRealTime)
			: base(Lang.MovingBoat_EdgeConfiguration)
		{
			Mode = mode;
			StartEdge = new EnumSelectionField<EdgeType>(Lang.MovingBoat_StartEdge) { SelectedNativeValue = edgeConfiguration.StartEdge };
			LeftBank = new EdgeScreenModel(EdgeType.LeftBank, edgeConfiguration.LeftBank, dataCollectionLocalTimeUtcOffset, isRealTime);
			RightBank = new EdgeScreenModel(EdgeType.RightBank, edgeConfiguration.RightBank, dataCollectionLocalTimeUtcOffset, isRealTime);
			ApplyToAll = new BoolSelectionField(Lang.Common_ApplyToAllMeasurements, Lang.Common_Yes, Lang.Common_No, false);

			UpdateEndEdgeGaugeHeightToStartEdgeGaugeHeight(edgeConfiguration, isRealTime);
			UpdateGaugeHeightObservationTimeToCurrentTimeForBothBanks(isRealTime);
			AdjustStartEdgeVisibility();
			AdjustLeftRightBankVisibilities();

			StartEdge.PropertyChanged += (sender, args) =>
			{
				AdjustLeftRightBankVisibilities();
				UpdateGaugeHeightObservationTimeToCurrentTimeForBothBanks(isRealTime);
			};
			ApplyToAll.PropertyChanged += (sender, args) => AdjustStartEdgeVisibility();
		}
	}
}
