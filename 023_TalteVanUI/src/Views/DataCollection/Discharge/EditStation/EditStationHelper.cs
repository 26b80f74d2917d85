using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.UI.Core;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
    /// <summary>Helper methods for EditStationView, EditStationViewModel and EditStationPresenter.</summary>
    public static class EditStationHelper
    {
        /// <summary>Determines what types a particular station can be depending on its position and the other stations in a DischargeMeasurement.</summary>
        public static IList<StationType> GetAvailableStationTypes(Station station)
        {
            var stations = AppContext.DataCollectionModel.DataFile.Stations;
            // With no stations yet, only a bank may be chosen.
            if (!stations.Any())
                return new[] { StationType.LeftBank, StationType.RightBank };
            var firstStation = stations.First();
            var lastStation = stations.Last();
            if (station.Id == firstStation.Id)
            {
                // Once another station exists and the last one is a bank, the first station's type
                // is locked to what it already is.
                if (firstStation != lastStation && lastStation.StationType.IsBank())
                    return new[] { firstStation.StationType };
                return new[] { StationType.LeftBank, StationType.RightBank };
            }
            // A non-first station may never take the first station's type. It also may not take
            // the last station's bank type unless it is that last station.
            var disallowedStationTypes = new List<StationType> { firstStation.StationType };
            if (lastStation.StationType.IsBank() && station.Id != lastStation.Id)
                disallowedStationTypes.Add(lastStation.StationType);
            return GlobalUtilities.EnumGetValues<StationType>().Where(st => !disallowedStationTypes.Contains(st)).ToArray();
        }

        /// <summary>Determines variables and relationships that are equivalent to using no equation.</summary>
        public static double GetDefaultCorrectionFactor(DischargeEquation equation, StationType stationType, VelocityMethod velocityMethod)
        {
            // NaN means no correction factor equals using no equation. Banks and islands with an
            // equation always get NaN.
            if (stationType.IsBankOrIsland() && equation != DischargeEquation.None)
                return double.NaN;
            if (velocityMethod == VelocityMethod.EightyPercent)
                return double.NaN;
            if (stationType == StationType.Ice)
            {
                // Unmeasured stations get 0.88 or 0.92 for these two methods. Every other
                // combination not ruled out above gets 1.
                if (velocityMethod == VelocityMethod.FiveTenths)
                    return 0.88;
                if (velocityMethod == VelocityMethod.SixTenths)
                    return 0.92;
            }
            return 1;
        }
    }
}
