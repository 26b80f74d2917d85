/*
 * Runs the SmartQC checks for a data file and merges their results as QualityControlWarnings bit
 * flags. Point checks are split into a pre set and a post set. Station checks are also split: pre
 * checks compare location and effective depth with the other stations, and post checks test
 * station discharge. PostSection drives a full recompute: for each station it resets the flags,
 * reruns the station and point checks, and folds every point's flags into its station. Checks that
 * need thresholds build SmartQCUserSettings from the file configuration.
 */
using System;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Configuration;

namespace TalteVan.Framework.QualityControl
{
    /// <summary>
    /// Coordinates SmartQC logic.  Indivual checks are in other more specific classes.
    /// </summary>
    public class SmartQCCalculations
    {
        /// <summary>
        /// Combines the post-point checks by OR-ing each returned flag set, so one point can carry
        /// several warnings at once; the velocity angle check runs only in Discharge mode.
        /// </summary>
        public static QualityControlWarnings PostPointMeasurement(DataFile dataFile, PointMeasurement pointMeasurement)
        {
            QualityControlWarnings warning = QualityControlWarnings.None;
            var smartQCUserSettings = new SmartQCUserSettings(dataFile.Configuration);

            warning |= SmartQCVelocitySpikes.CheckForVelocitySpikePercentWarning(smartQCUserSettings, pointMeasurement);
            warning |= SmartQCSnr.CheckForSnrWarning(smartQCUserSettings, pointMeasurement, dataFile);
            if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                warning |= SmartQCVelocityAngle.CheckForLargeVelocityAngleWarning(smartQCUserSettings, pointMeasurement);
            }
            warning |= SmartQCVelocityStandardError.CheckForVelocityStandardErrorWarning(smartQCUserSettings, pointMeasurement, dataFile);
            warning |= SmartQCWadingRodAngle.CheckForLargeWadingRodAngleWarning(smartQCUserSettings, pointMeasurement);
            return warning;
        }

        /// <summary>
        /// Allows post station warnings such as station discharge to be updated
        /// </summary>
        /// <param name="dataFile">The DataFile that is being checked</param>
        /// <param name="isEnded">Whether the dataFile has its calculations finalized</param>
        public static void PostSection(DataFile dataFile, bool isEnded)
        {
            foreach (Station station in dataFile.Stations)
            {
                // Resetting first stops flags from an earlier pass from surviving after the data
                // changes; only the validation-failed flag carries over.
                station.Calculations.Warnings = ClearMostWarnings(station.Calculations.Warnings);
                station.Calculations.Warnings |= PreStation(dataFile, station);

                foreach (PointMeasurement pm in station.PointMeasurements)
                {
                    pm.Calculations.Warnings = ClearMostWarnings(pm.Calculations.Warnings);
                    // Pre-point checks (boundary interference, fractional depth range) and
                    // post-point checks are merged into one flag set per point.
                    pm.Calculations.Warnings |= SmartQCCalculations.PrePointMeasurement(dataFile, pm);
                    pm.Calculations.Warnings |= SmartQCCalculations.PostPointMeasurement(dataFile, pm);
                    if (pm.Calculations.Warnings != QualityControlWarnings.None)
                    {
                        // The station ends up with the union of its own flags and those of all its
                        // points.
                        station.Calculations.Warnings |= pm.Calculations.Warnings;
                    }
                }
                if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
                {
                    // Before the file is ended, the discharge passed is the station's own rated
                    // discharge from PostStation; once ended, dataFile.Calculations.Discharge is
                    // passed instead.
                    if(!isEnded)
                    {
                        station.Calculations.Warnings |= SmartQCCalculations.PostStation(dataFile, station.Id);
                    }
                    else
                    {
                        var smartQCUserSettings = new SmartQCUserSettings(dataFile.Configuration);
                        station.Calculations.Warnings |= SmartQCDischarge.CheckStationDischarge(smartQCUserSettings, dataFile.Calculations.Discharge,
                                                        dataFile.Stations, station.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Returns None outside Discharge mode. First() throws InvalidOperationException when no
        /// station has stationId, so the id must belong to dataFile.Stations.
        /// </summary>
        public static QualityControlWarnings PostStation(DataFile dataFile, Guid stationId)
        {
            QualityControlWarnings notification = QualityControlWarnings.None;
            if(dataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                var smartQCUserSettings = new SmartQCUserSettings(dataFile.Configuration);
                var stationSampleDischarge = Ratings.ComputeRatedDischarge(dataFile.SupplementalData, dataFile.Stations.Where(s => s.Id == stationId).First());
                notification |= SmartQCDischarge.CheckStationDischarge(smartQCUserSettings, stationSampleDischarge, dataFile.Stations, stationId);
            }
            return notification;
        }

        public static QualityControlWarnings PrePointMeasurement(DataFile dataFile, PointMeasurement pointMeasurement)
        {
            QualityControlWarnings warning = QualityControlWarnings.None;
            warning |= SmartQCBoundaryInterference.CheckBoundaryInterference(pointMeasurement);
            warning |= SmartQCFractionalDepth.CheckRange(pointMeasurement);
            return warning;
        }

        public static QualityControlWarnings PreStation(DataFile dataFile, Station station)
        {
            var warning = QualityControlWarnings.None;

            // Station location and depth checks apply only outside General mode.
            if (dataFile.Configuration.DataCollectionMode == TalteVan.Framework.Configuration.DataCollectionMode.General)
            {
                return warning;
            }
            
            // The checks compare the station against all the others, so they are skipped when it
            // is the only station or the first one in the list.
            var tempList = dataFile.Stations.Where(s => s.Id != station.Id).ToList(); // Station list with the selected station filtered out
            if (tempList.Count > 0 && station.Id != dataFile.Stations[0].Id) // Already existing station or an entirely new station
            {
                var transectOrigin = Section.GetTransectOrigin(dataFile.Stations);
                var locationOrigin = Section.GetLocationOrigin(dataFile.Stations, transectOrigin);

                var location = tempList.Select(item => item.Location).ToArray();
                var effectiveDepth = tempList.Select(item => item.GetEffectiveDepth()).ToArray();

                // The count is unchanged only when the station's id is absent from the list. With
                // 4 stored stations, a station not yet stored gives 4 == 4 (new), while a stored
                // one gives 3 != 4.
                var isNewStation = tempList.Count == dataFile.Stations.Count;

                var smartQCUserSettings = new SmartQCUserSettings(dataFile.Configuration);

                warning |= SmartQCPreStation.VerifyStationLocation(locationOrigin, transectOrigin, location, smartQCUserSettings,
                                                                    station.Location, isNewStation);
                warning |= SmartQCPreStation.VerifyStationEffectiveDepth(locationOrigin, transectOrigin, location, effectiveDepth, smartQCUserSettings,
                                                                        station.Location, station.GetEffectiveDepth());
            }
            return warning;
        }

        /// <summary>
        /// Clears most warnings but still calls out failed data file validation issues
        /// </summary>
        private static QualityControlWarnings ClearMostWarnings(QualityControlWarnings warning)
        {
            // Used before each recompute in PostSection; the result is either ValidationFailed
            // alone or None, so every other bit is dropped.
            if (warning.ValidationFailed())
            {
                // Clear the existing bits
                warning = QualityControlWarnings.ValidationFailed;
            }
            else
            {
                warning = QualityControlWarnings.None;
            }
            return warning;
        }
    }
}
