using System;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Core;
using TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading;

namespace TalteVan.UI.Views.Utilities.PressureSensor
{
    /// <summary>
    /// The pressure sensor steps the data-collection screens share: the air calibration, a
    /// calibration only when one is due, and a depth reading handed to an input field.
    /// </summary>
    public static class PressureSensorOperations
    {
        public static void CalibratePressureSensor(bool isAutomaticallyTriggered)
        {
            CalibratePressureSensor(isAutomaticallyTriggered, null);
        }

        /// <summary>
        /// Runs <paramref name="continueAction"/> at once when no calibration is due, else after
        /// the calibration is done or skipped; a cancelled calibration stops there.
        /// </summary>
        public static void CalibratePressureSensorIfRequired(bool isAutomaticallyTriggered, Action continueAction)
        {
            if (FrameworkSettings.IsAirPressureCalibrationRequired())
                CalibratePressureSensor(isAutomaticallyTriggered, continueAction);
            else
                continueAction();
        }

        /// <summary>
        /// Takes a total-depth or instrument-depth reading; with no <paramref name="depthAction"/>
        /// the reading view shows the depth itself.
        /// </summary>
        public static void GetDepthFromPressureSensor(bool totalDepth, bool autoStart, Action<double> depthAction)
        {
            CalibratePressureSensorIfRequired(true, () => AppContext.Navigator.PushPopupView(new PressureSensorInstantReadingView(
                totalDepth ? InstantReadingType.TotalDepth : InstantReadingType.InstrumentDepth, false, autoStart,
                depthAction == null ? (Action<PressureSensorMeasurementDetails>)null : result =>
                {
                    if (result != null)
                        depthAction(totalDepth ? result.ComputedTotalDepth : result.ComputedProbeDepth);
                })));
        }

        /// <summary>
        /// The best GPS estimate over the open file's stations, or null without a file or fix.
        /// </summary>
        public static GpsRecord GetSiteLocationForRealtimePressureToDepthConversion()
        {
            var dataFile = AppContext.DataCollectionModel.DataFile;
            return dataFile == null ? null : new GpsAveraging(dataFile.Stations.Select(s => s.Gps)).GetBestEstimate();
        }

        private static void CalibratePressureSensor(bool isAutomaticallyTriggered, Action continueAction)
        {
            AppContext.Navigator.PushPopupView(new PressureSensorInstantReadingView(InstantReadingType.Calibration, isAutomaticallyTriggered, false, result =>
            {
                if (result == null)
                    return;
                // A skipped calibration has a NaN pressure and keeps the last reading.
                if (!double.IsNaN(result.Pressure))
                {
                    FrameworkSettings.LastAirPressureReading = new PressureReading(result.Time, result.Pressure);
                    AppSettings.Save();
                }
                if (continueAction != null)
                    continueAction();
            }));
        }
    }
}
