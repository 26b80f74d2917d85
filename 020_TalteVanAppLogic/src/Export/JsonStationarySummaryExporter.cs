using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Globals.Persistence;
using static TalteVan.Units.Measurements;
using TalteVan.Units;

namespace TalteVan.AppLogic.Export
{
    /// <summary>
    /// Builds the summary file a stationary session carries: site information, setup, units, the
    /// discharge totals and one entry per station used, with values in the current display units.
    /// </summary>
    public static class JsonStationarySummaryExporter
    {
        /// <summary>
        /// Extension on the session. Every value is converted to the current display units and
        /// formatted in the current culture, so the same session exports differently after a unit
        /// or culture change.
        /// </summary>
        public static PropertyBag GenerateExport(this StationaryDataSessionModel session)
        {
            var exportPropertyBag = new PropertyBag();
            var setup = session.StationarySetup;
            // Only stations with UseStation set are exported, in the order of session.Stations.
            // This list drives the station count, the totals and the station entries.
            var usedStations = session.Stations.Where(s => s.UseStation).ToList();
            // The session totals are read from the results of the last used station. This is null
            // when no station is used.
            var lastUsed = usedStations.LastOrDefault()?.CalculationsResultsData.StationMeasurementResults;

            var siteInformation = new PropertyBag();
            siteInformation.SetString("Site Name", setup.SiteInformation.SiteName);
            siteInformation.SetString("Station Number", setup.SiteInformation.StationNumber);
            siteInformation.SetString("Location", setup.SiteInformation.Location);
            siteInformation.SetString("Party", setup.SiteInformation.Operator);
            siteInformation.SetString("Measurement Number", setup.SiteInformation.MeasurementNumber);
            siteInformation.SetString("Comments", setup.SiteInformation.Comments);
            exportPropertyBag.SetPropertyBag("Site Information", siteInformation);

            var systemInformation = new PropertyBag();
            systemInformation.SetString("System Type", setup.SystemInformation.InstrumentFullName);
            systemInformation.SetString("Serial Number", setup.SystemInformation.SerialNumber);
            systemInformation.SetString("Firmware Version", setup.SystemInformation.InstrumentVersionText);
            exportPropertyBag.SetPropertyBag("System Information", systemInformation);

            var systemSetup = new PropertyBag();
            systemSetup.SetString("Salinity", Salinity.ConvertToDisplayUnitAndFormat(setup.SystemConfiguration.Salinity));
            systemSetup.SetString("Tagline Azimuth", Angle.ConvertToDisplayUnitAndFormat(setup.SystemConfiguration.TaglineAzimuth));
            systemSetup.SetString("Depth Reference", setup.SystemConfiguration.DepthReference.Translate());
            systemSetup.SetString("Track Reference", setup.SystemConfiguration.TrackReference.Translate());
            exportPropertyBag.SetPropertyBag("System Setup", systemSetup);

            var units = new PropertyBag();
            units.SetString("Distance", Distance.DisplayUnit.Abbreviation);
            units.SetString("Depth", Depth.DisplayUnit.Abbreviation);
            units.SetString("Velocity", WaterSpeed.DisplayUnit.Abbreviation);
            units.SetString("Area", Area.DisplayUnit.Abbreviation);
            units.SetString("Discharge", Discharge.DisplayUnit.Abbreviation);
            // This entry holds the display time zone name, not a unit abbreviation like the other
            // entries.
            units.SetString("Time", session.DisplayTimeZoneName);
            exportPropertyBag.SetPropertyBag("Units", units);

            var results = new PropertyBag();
            results.SetString("Number Of Stations", usedStations.Count.ToString(CultureInfo.CurrentCulture));
            // With no used station both totals are empty strings rather than zero, and the station
            // count is "0".
            results.SetString("Total Area", lastUsed == null ? "" : Area.ConvertToDisplayUnitAndFormat(lastUsed.TotalArea));
            results.SetString("Total Q", lastUsed == null ? "" : Discharge.ConvertToDisplayUnitAndFormat(lastUsed.TotalDischarge));
            exportPropertyBag.SetPropertyBag("Discharge Results", results);

            // There is one entry per used station, in the same order as usedStations. An empty
            // list is still written under "Stations".
            var stations = new Collection<PropertyBag>();
            foreach (var station in usedStations)
            {
                var stationResults = station.CalculationsResultsData.StationMeasurementResults;
                var stationBag = new PropertyBag();
                stationBag.SetString("Station", station.Station.StationNumber.ToString(CultureInfo.CurrentCulture));
                stationBag.SetString("Station Type", station.Station.StationType.Translate());
                stationBag.SetString("Location", Distance.ConvertToDisplayUnitAndFormat(station.Station.Location));
                stationBag.SetString("Depth", Depth.ConvertToDisplayUnitAndFormat(stationResults.StationDepth));
                stationBag.SetString("Width", Distance.ConvertToDisplayUnitAndFormat(stationResults.StationWidth));
                stationBag.SetString("Mean Velocity", WaterSpeed.ConvertToDisplayUnitAndFormat(stationResults.StationMeanSpeed));
                stationBag.SetString("Discharge", Discharge.ConvertToDisplayUnitAndFormat(stationResults.StationDischarge));
                stations.Add(stationBag);
            }
            exportPropertyBag.SetPropertyBagList("Stations", stations);

            return exportPropertyBag;
        }
    }
}
